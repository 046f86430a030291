// Stand-in for I2 Localization's Localize component: puts the translation of its term into the text of its object (TextMeshPro or UI Text) when enabled, when the term is set and when the language changes.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        private string mTerm = string.Empty;

        private void OnEnable() { OnLocalize(); }

        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary)) mTerm = primary;
            OnLocalize();
        }

        // An inactive object is localized when it is enabled; a term with no translation leaves the text as it is.
        internal void OnLocalize()
        {
            if (!isActiveAndEnabled || string.IsNullOrEmpty(mTerm)) return;
            var translation = ScriptLocalization.Get(mTerm);
            if (translation == null) return;
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = translation;
            var text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = translation;
        }
    }
}
