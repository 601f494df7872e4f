// Stand-in for TextMeshPro (TMPro): text components that hold what the scripts set and read; nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>The common text holder; colour and rect come from the UI graphic.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }
    }

    /// <summary>A text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>A text in the world, drawn by a mesh renderer on the same object.</summary>
    public class TextMeshPro : TMP_Text
    {
        /// <summary>The object's renderer (a MeshRenderer is added when the object has none).</summary>
        public Renderer renderer
        {
            get
            {
                Renderer r = GetComponent<Renderer>();
                return r != null ? r : gameObject.AddComponent<MeshRenderer>();
            }
        }

        public int sortingOrder
        {
            get { return renderer.sortingOrder; }
            set { renderer.sortingOrder = value; }
        }
    }
}
