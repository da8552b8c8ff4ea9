// Stand-in of the Unity engine's scene objects: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and its coroutines, Camera with a perspective projection, Renderer, LineRenderer,
// AudioSource (a stand-in of the sound device: it keeps what it plays), and the named blank
// placeholders Material, Sprite and AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		private string objectName;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		/// <summary>
		/// Only a GameObject is handled here: it is switched off and dropped from the scene lists
		/// at once, along with its components. Unity also destroys a component passed on its own,
		/// waits until the end of the frame to do it, and makes destroyed objects compare equal to
		/// null; this stub does none of those.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject gameObject = obj as GameObject;
			if (gameObject != null)
			{
				gameObject.SetActive(false);
				PlayerLoop.objects.Remove(gameObject);
				PlayerLoop.components.RemoveAll(c => c.gameObject == gameObject);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// There is one scene, and it is never unloaded.
		}

		// Every component of that type on an active object, as an array of that type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Component> found = PlayerLoop.components.FindAll(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
			Array array = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
			{
				array.SetValue(found[i], i);
			}
			return (Object[])array;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private bool active = true;
		public string tag = "Untagged";
		public int layer = 0;
		public readonly Transform transform;

		public GameObject(string name, params Type[] componentTypes)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			bool rect = Array.IndexOf(componentTypes, typeof(RectTransform)) >= 0;
			transform = (Transform)AddComponent(rect ? typeof(RectTransform) : typeof(Transform));
			foreach (Type type in componentTypes)
			{
				if (type != typeof(RectTransform))
				{
					AddComponent(type);
				}
			}
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// Only the flag changes here, while Unity also sends OnEnable or OnDisable to the object's
		/// components and stops their coroutines.
		/// </summary>
		public void SetActive(bool value)
		{
			active = value;
		}

		public static GameObject Find(string name)
		{
			return PlayerLoop.objects.Find(o => o.name == name && o.activeInHierarchy);
		}

		public Component AddComponent(Type type)
		{
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			PlayerLoop.Register(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		// Active objects only, this one first, then its children depth first.
		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				foreach (Component component in components)
				{
					if (component is T)
					{
						found.Add((T)(object)component);
					}
				}
				foreach (Transform child in transform.children)
				{
					found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
				}
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Transform : Component
	{
		private Transform parentTransform = null;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;

		// Setting the parent keeps the world position and rotation, as in Unity.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Both work in the transform's own space, Unity's default.
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}

		public void Translate(Vector3 translation)
		{
			position = position + rotation * translation;
		}
	}

	public class RectTransform : Transform
	{
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		internal bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is dropped; in Unity it is drawn above the field in the Inspector.
		/// </summary>
		public HeaderAttribute(string header)
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// This returns nothing, while Unity's StartCoroutine returns a Coroutine that another
		/// routine can yield on or that StopCoroutine can take.
		/// </summary>
		public void StartCoroutine(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			StartCoroutine((IEnumerator)method.Invoke(this, null));
		}

		// The routine runs at once up to its first yield; a WaitForSeconds resumes it in scaled time.
		public void StartCoroutine(IEnumerator routine)
		{
			PlayerLoop.StepCoroutine(new PlayerLoop.Coroutine { routine = routine });
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		// The first active, enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				Component found = PlayerLoop.components.Find(c => c is Camera && ((Camera)c).isActiveAndEnabled && c.gameObject.tag == "MainCamera");
				return (Camera)found;
			}
		}

		private float FocalLength()
		{
			return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
		}

		// Screen pixels from the bottom left, and the depth in front of the camera as z.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float f = FocalLength() / local.z;
			return new Vector3(Screen.width * 0.5f + local.x * f, Screen.height * 0.5f + local.y * f, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = WorldToScreenPoint(position);
			return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float f = FocalLength();
			Vector3 local = new Vector3((position.x - Screen.width * 0.5f) / f, (position.y - Screen.height * 0.5f) / f, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class Material : Object
	{
		public Material(string name)
		{
			this.name = name;
		}
	}

	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = null;
		// The size of the mesh's box, in the object's own space.
		public Vector3 size = Vector3.one;

		public Bounds bounds { get { return Bounds.OfBox(transform, Vector3.zero, size); } }
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetVertexCount(int count)
		{
			Array.Resize(ref positions, count);
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip = null;
		public bool loop = false;
		public readonly List<AudioClip> oneShots = new List<AudioClip>();
		private bool playing = false;
		private float startTime = 0f;

		public bool isPlaying { get { return playing && Time.unscaledTime >= startTime; } }

		public void Play()
		{
			PlayDelayed(0f);
		}

		// The delay is in real seconds, as the sound device counts them.
		public void PlayDelayed(float delay)
		{
			playing = clip != null;
			startTime = Time.unscaledTime + delay;
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			oneShots.Add(oneShot);
		}

		public void Stop()
		{
			playing = false;
		}
	}
}
