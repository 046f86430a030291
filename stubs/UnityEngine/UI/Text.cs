// Stand-in for UnityEngine.UI.Text: a UI label holding its string; no glyphs are laid out.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }

        // The glyph quads need the font's metrics, which are not here: the label builds no geometry.
        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }
}
