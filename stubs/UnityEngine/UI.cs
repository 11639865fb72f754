// Stand-in for the Unity engine's UI (not the engine itself), with only what the game's scripts call.
namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = string.Empty;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}

	public class CanvasScaler : Component
	{
		public Vector2 referenceResolution = new Vector2(800, 600);
	}
}
