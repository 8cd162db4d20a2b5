// Stands in for Unity's renderers, TextMesh, legacy ParticleSystem settings and CanvasRenderer: they keep their values and draw nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Color startColor = Color.white, endColor = Color.white;
		public float startWidth = 1f, endWidth = 1f;
		Vector3[] positions = new Vector3[0];

		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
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

	/// <summary>Alpha is kept apart from the graphic's color, as in Unity.</summary>
	public class CanvasRenderer : Component
	{
		float alpha = 1f;

		public void SetAlpha(float value) { alpha = value; }
		public float GetAlpha() { return alpha; }
	}
}
