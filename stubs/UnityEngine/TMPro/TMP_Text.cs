// Stand-in for TMPro.TMP_Text, TextMeshPro and TextMeshProUGUI: text, colour, font, materials, size and spacing held as the component's state; no glyphs are laid out.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected float m_lineSpacing;
        private Material m_fontMaterial;

        public virtual string text
        {
            get { return m_text; }
            set { if (m_text == value) return; m_text = value; SetVerticesDirty(); }
        }

        public void SetText(string text) { this.text = text; }

        /// <summary>A new font brings its own material.</summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value) return;
                m_fontAsset = value;
                m_sharedMaterial = value != null ? value.material : null;
                SetMaterialDirty();
                SetVerticesDirty();
            }
        }

        /// <summary>This text's own copy of its material ("&lt;name&gt; (Instance)"), made on first read; setting one uses it as given.</summary>
        public virtual Material fontMaterial
        {
            get
            {
                var shared = m_sharedMaterial != null ? m_sharedMaterial : (m_fontAsset != null ? m_fontAsset.material : null);
                if (shared == null) return null;
                if (m_fontMaterial == null || !ReferenceEquals(m_fontMaterial, shared))
                {
                    m_fontMaterial = new Material(shared) { name = shared.name + " (Instance)" };
                    m_sharedMaterial = m_fontMaterial;
                    SetMaterialDirty();
                }
                return m_fontMaterial;
            }
            set
            {
                if (m_sharedMaterial == value) return;
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        public override Material materialForRendering { get { return m_sharedMaterial != null ? m_sharedMaterial : base.materialForRendering; } }

        /// <summary>With auto-sizing on, the size the text is drawn at, set on each rebuild.</summary>
        public float fontSize
        {
            get { return m_fontSize; }
            set { if (m_fontSize == value) return; m_fontSize = value; SetVerticesDirty(); }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { if (m_fontSizeMax == value) return; m_fontSizeMax = value; SetVerticesDirty(); }
        }

        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            set { if (m_enableAutoSizing == value) return; m_enableAutoSizing = value; SetVerticesDirty(); }
        }

        public float lineSpacing
        {
            get { return m_lineSpacing; }
            set { if (m_lineSpacing == value) return; m_lineSpacing = value; SetVerticesDirty(); }
        }

        // Auto-sizing takes the largest size up to fontSizeMax at which the text fits; without glyph metrics here every text fits,
        // so it is fontSizeMax. The glyph quads themselves are not built.
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            if (m_enableAutoSizing) m_fontSize = m_fontSizeMax;
            vh.Clear();
        }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
