// Stand-in of the Unity engine's player loop and runtime services: PlayerLoop (the one call the host
// makes per frame), Time, Application, QualitySettings, Screen, Random, Debug (the renderer's debug
// lines draw nothing), PlayerPrefs (kept in a file) and Input (set by the host for each frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal class Coroutine
		{
			public IEnumerator routine;
			public float resumeTime;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		private static List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly HashSet<Component> started = new HashSet<Component>();
		private static bool awake = false;
		private static bool quitting = false;

		public static bool isRunning { get { return !quitting; } }

		// Empties the scene and puts the engine back as it is at launch.
		public static void Reset()
		{
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			started.Clear();
			awake = false;
			quitting = false;
			Time.Reset();
			Input.Reset();
			Application.targetFrameRate = -1;
			Application.quitRequested = false;
		}

		internal static void Register(Component component)
		{
			components.Add(component);
			if (awake)
			{
				Send(component, "Awake");
			}
		}

		private static void Send(Component component, string message)
		{
			MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (method != null)
			{
				method.Invoke(component, null);
			}
		}

		internal static void StepCoroutine(Coroutine coroutine)
		{
			if (coroutine.routine.MoveNext())
			{
				WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
				// Any yielded value other than WaitForSeconds resumes the routine on the next
				// frame, whereas Unity waits for a yielded coroutine to finish or for the end of
				// the frame.
				coroutine.resumeTime = Time.time + (wait != null ? wait.seconds : 0f);
				coroutines.Add(coroutine);
			}
		}

		// One frame: Awake on the first, then Start and Update, coroutines and physics.
		public static void Frame()
		{
			if (quitting)
			{
				return;
			}
			if (!awake)
			{
				awake = true;
				foreach (Component component in components.ToArray())
				{
					Send(component, "Awake");
				}
			}
			Time.Advance();
			Input.Advance();
			foreach (Component component in components.ToArray())
			{
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && behaviour.isActiveAndEnabled)
				{
					if (started.Add(component))
					{
						Send(component, "Start");
					}
					Send(component, "Update");
				}
			}
			List<Coroutine> waiting = coroutines;
			coroutines = new List<Coroutine>();
			// Routines keep running after their object is disabled or removed, unlike in Unity,
			// which stops them then.
			foreach (Coroutine coroutine in waiting)
			{
				if (Time.time >= coroutine.resumeTime)
				{
					StepCoroutine(coroutine);
				}
				else
				{
					coroutines.Add(coroutine);
				}
			}
			// Physics runs once per frame over that frame's scaled time, where Unity steps it on a
			// fixed timestep; FixedUpdate and LateUpdate are never sent.
			Physics.Simulate(Time.deltaTime);
			if (Application.quitRequested)
			{
				quitting = true;
				foreach (Component component in components.ToArray())
				{
					Send(component, "OnApplicationQuit");
				}
			}
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		internal static float unscaledTime;

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = 0f;
			time = 0f;
			unscaledTime = 0f;
		}

		internal static void Advance()
		{
			// Each frame lasts one over the target rate, or a sixtieth of a second when none is
			// set, whatever real time passes. A target of 30 gives a deltaTime of about 0.033 at a
			// timeScale of 1; Unity measures the real elapsed time instead.
			float frame = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
			unscaledTime += frame;
			deltaTime = frame * timeScale;
			time += deltaTime;
		}
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		internal static bool quitRequested = false;

		// The loop ends after this frame, and every component hears OnApplicationQuit.
		public static void Quit()
		{
			quitRequested = true;
		}
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Nothing reads this setting, while in Unity a nonzero value ties frames to the display
		/// and makes it ignore targetFrameRate.
		/// </summary>
		public static int vSyncCount = 1;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		public static float Range(float min, float max)
		{
			// NextDouble stays below 1, so max itself is never returned, whereas Unity's float
			// Range can return it.
			return min + (float)generator.NextDouble() * (max - min);
		}

		// The maximum is left out, as in Unity.
		public static int Range(int min, int max)
		{
			return max > min ? generator.Next(min, max) : min;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}

		public static void DrawRay(Vector3 start, Vector3 direction, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}
	}

	// Kept as "key=value" lines in one file, written on every change.
	public static class PlayerPrefs
	{
		private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in", "PlayerPrefs.txt");
		private static Dictionary<string, string> values = null;

		public static string path
		{
			get { return file; }
			set
			{
				file = value;
				values = null;
			}
		}

		private static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						int split = line.IndexOf('=');
						values[line.Substring(0, split)] = line.Substring(split + 1);
					}
				}
			}
			return values;
		}

		private static void Set(string key, string value)
		{
			Values()[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values)
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(file, lines);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Values().TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key, float defaultValue)
		{
			string value;
			return Values().TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}

	public static class Input
	{
		private static Vector3 nextPosition;
		private static bool nextButton;
		private static float nextScroll;
		private static List<KeyCode> nextKeys = new List<KeyCode>();
		private static List<KeyCode> keys = new List<KeyCode>();
		private static Vector3 lastPosition;
		private static bool button;
		private static bool lastButton;

		public static Vector3 mousePosition { get; private set; }
		public static Vector2 mouseScrollDelta { get; private set; }

		// The host's side: where the pointer is in the next frame and whether button 0 is held.
		public static void SetPointer(float x, float y, bool held)
		{
			nextPosition = new Vector3(x, y, 0);
			nextButton = held;
		}

		public static void Scroll(float delta)
		{
			nextScroll += delta;
		}

		public static void PressKey(KeyCode key)
		{
			nextKeys.Add(key);
		}

		internal static void Reset()
		{
			nextPosition = lastPosition = Vector3.zero;
			mousePosition = Vector3.zero;
			nextButton = button = lastButton = false;
			nextScroll = 0;
			nextKeys.Clear();
			keys.Clear();
		}

		internal static void Advance()
		{
			lastPosition = mousePosition;
			lastButton = button;
			mousePosition = nextPosition;
			button = nextButton;
			mouseScrollDelta = new Vector2(0, nextScroll);
			nextScroll = 0;
			keys = nextKeys;
			nextKeys = new List<KeyCode>();
		}

		public static bool GetMouseButtonDown(int index)
		{
			return index == 0 && button && !lastButton;
		}

		public static bool GetMouseButton(int index)
		{
			return index == 0 && button;
		}

		public static bool GetMouseButtonUp(int index)
		{
			return index == 0 && !button && lastButton;
		}

		// "Fire1" is button 0.
		public static bool GetButtonDown(string buttonName)
		{
			return buttonName == "Fire1" && GetMouseButtonDown(0);
		}

		public static bool GetButton(string buttonName)
		{
			return buttonName == "Fire1" && GetMouseButton(0);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return buttonName == "Fire1" && GetMouseButtonUp(0);
		}

		// The pointer's movement this frame in pixels, times Unity's default sensitivity of 0.1.
		public static float GetAxis(string axisName)
		{
			Vector3 delta = mousePosition - lastPosition;
			return axisName == "Mouse X" ? delta.x * 0.1f : (axisName == "Mouse Y" ? delta.y * 0.1f : 0f);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key);
		}
	}
}
