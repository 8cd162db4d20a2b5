// Stands in for Unity's renderers, TextMesh, legacy ParticleSystem settings and CanvasRenderer: they keep their values and draw nothing.
namespace UnityEngine
{
	/// <summary>
	/// Components only keep their fields, and LineRenderer and CanvasRenderer setters discard their
	/// arguments, unlike Unity.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
		public void SetVertexCount(int count) { }
		public void SetPosition(int index, Vector3 position) { }
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float value) { }
	}
}
