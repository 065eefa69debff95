// Stand-in for the Lean Localization plug-in (Lean.Localization): the current language and the phrases
// that the scene gives it.
using System.Collections.Generic;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        public static string CurrentLanguage;
        public static Dictionary<string, string> Phrases = new Dictionary<string, string>();

        /// <summary>The phrase's text in the current language, or null when none is known.</summary>
        public static string GetTranslationText(string name)
        {
            return name != null && Phrases.TryGetValue(name, out string text) ? text : null;
        }
    }
}
