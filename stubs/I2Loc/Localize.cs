// Stand-in for the I2 Localization package (namespace I2.Loc): the Localize component.
// Written from the scene's use of it: static labels carrying a term, relabeled by
// LocalizationManager.LocalizeAll when the language changes (src/ScreenSettings.cs).
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    /// <summary>
    /// Puts its term's translation into the Text on the same object when it is enabled, at Start
    /// (so a term set right after AddComponent still shows) and on LocalizeAll. An empty Term leaves
    /// the text as it is.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        public string Term;

        private string shownTerm;
        private string shownLanguage;

        private void OnEnable()
        {
            OnLocalize(false);
        }

        private void Start()
        {
            OnLocalize(false);
        }

        internal void OnLocalize(bool force)
        {
            if (string.IsNullOrEmpty(Term)) return;
            string language = LocalizationManager.CurrentLanguage;
            if (!force && Term == shownTerm && language == shownLanguage) return;

            Text label = GetComponent<Text>();
            if (label == null) return;
            label.text = LocalizationManager.GetTranslation(Term);
            shownTerm = Term;
            shownLanguage = language;
        }
    }
}
