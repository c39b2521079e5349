// Stand-in for Unity's UI: the widgets only hold their values; nothing is drawn or laid out.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;

        public bool blocksRaycasts { get; set; } = true;

        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }

    public class Dropdown : Behaviour
    {
        public int value { get; set; }
    }

    // The value stays within 0..maxValue.
    public class Slider : Behaviour
    {
        float current;
        float max = 1;

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        public float value
        {
            get => current;
            set => current = Mathf.Clamp(value, 0, max);
        }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    public class ContentSizeFitter : Behaviour { }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; }
    }

    public class CanvasScaler : Behaviour { }
}
