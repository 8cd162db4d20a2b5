// Stands in for UnityEngine.UI: graphics, layout and scrolling keep their values and draw nothing; buttons and toggles raise their events.
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases() { }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : MonoBehaviour
	{
		static Material defaultMaterial;

		/// <summary>
		/// A plain field here, so setting it does nothing more; Unity's Graphic.color setter also
		/// marks the graphic for redraw.
		/// </summary>
		public Color color = Color.white;
		[SerializeField] Material m_Material;

		/// <summary>A shared default material when none is set, as Unity's graphics have.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("UI/Default"));
				return defaultMaterial;
			}
			set { m_Material = value; }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	[System.Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger = "Normal";
		public string pressedTrigger = "Pressed";
	}

	public class Selectable : MonoBehaviour
	{
		/// <summary>
		/// A plain field here, so changing it updates nothing else; Unity's property also changes
		/// the selectable's visual state.
		/// </summary>
		public bool interactable = true;
		public AnimationTriggers animationTriggers = new AnimationTriggers();
	}

	/// <summary>Nothing clicks it: the host and tests call onClick.Invoke().</summary>
	public class Button : Selectable
	{
		[System.Serializable] public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		/// <summary>Setting a different value raises onValueChanged.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content;
		public float horizontalNormalizedPosition;
	}

	public class LayoutElement : MonoBehaviour
	{
		public float preferredWidth = -1f;
	}

	public class ContentSizeFitter : MonoBehaviour { }

	public class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float matchWidthOrHeight;
	}

	public abstract class LayoutGroup : MonoBehaviour { }

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup { }
}
