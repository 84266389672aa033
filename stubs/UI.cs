// Stands in for Unity's uGUI: Canvas, CanvasGroup, CanvasRenderer and UnityEngine.UI's Graphic, Image,
// RawImage, Selectable, Button, Slider and CanvasScaler.
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        public float alpha { get => m_Alpha; set => m_Alpha = value; }
    }

    public class CanvasRenderer : Component
    {
        /// <summary>The mesh last given to SetMesh; a text rebuild clears it.</summary>
        internal Mesh mesh;
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] bool m_PreserveAspect;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Unity's Slider clamps to its minValue and maxValue, 0 and 1 by default, and raises
        /// onValueChanged; this stub has a fixed 0-to-1 range and no event.
        /// </summary>
        [SerializeField] float m_Value;
        /// <summary>Clamped to the slider's range, 0 to 1.</summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);
        public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
    }
}
