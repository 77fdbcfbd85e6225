// Stand-in for Unity's renderers, sprites, meshes and 2D URP lights (only what the game calls): records, nothing draws.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public SpriteMaskInteraction maskInteraction { get; set; }
	}

	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

	// A blank sprite a host can make (new Sprite { name = ... }).
	public class Sprite : Object { }

	public class SpriteMask : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic, CustomAxis }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
	public class Light2D : Behaviour
	{
		public float intensity { get; set; } = 1f;
	}

	public class PixelPerfectCamera : Behaviour
	{
		public bool pixelSnapping { get; set; }
	}
}
