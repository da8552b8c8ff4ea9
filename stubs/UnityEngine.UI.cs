// Stand-in of Unity's UI components (Image, Text, Toggle, Slider, Button): each keeps the value the
// game sets and the host reads. Drawing is the renderer's part and is left out.
namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite = null;
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Toggle : Behaviour
	{
		public bool isOn = false;
	}

	public class Slider : Behaviour
	{
		public float value = 0f;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;

		// The Image on the button's own object, which it draws with.
		public Image image { get { return GetComponent<Image>(); } }
	}
}

namespace UnityEngine.SceneManagement
{
	// Only here so that the game's using line compiles: the game loads no scene.
	public static class SceneManager
	{
	}
}
