using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYTATOR
{
    /// <summary>
    /// Languages of the interface; the first one is the default, in which the texts are written.
    /// </summary>
    public enum Language
    {
        English,
        French
    }

    public static class LanguageExtension
    {
        public static string ToLanguageName(this Language language)
        {
            return language.ToString();
        }
    }

    /// <summary>
    /// Translation of the interface texts. Each language other than the default has a file
    /// Resources/I18n/&lt;language name&gt;.txt of "source=translation" lines; a text without a
    /// translation is shown as written.
    /// </summary>
    public static class I18n
    {
        private static Language? s_CurrentLocale;
        private static Dictionary<string, string> s_Translations;

        /// <summary>
        /// The language of UserSession until set.
        /// </summary>
        public static Language CurrentLocale
        {
            get
            {
                if (s_CurrentLocale == null)
                {
                    string name = UserSession.Instance.Language;
                    s_CurrentLocale = Enum.GetValues(typeof(Language)).Cast<Language>().FirstOrDefault(language => language.ToLanguageName() == name);
                }
                return s_CurrentLocale.Value;
            }
            set
            {
                s_CurrentLocale = value;
                s_Translations = null;
            }
        }

        /// <summary>
        /// The text in the current language, formatted with args when there are any.
        /// </summary>
        public static string Tr(string text, params object[] args)
        {
            if (s_Translations == null)
            {
                s_Translations = LoadTranslations(CurrentLocale);
            }
            if (text != null && s_Translations.TryGetValue(text, out string translation))
            {
                text = translation;
            }
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }

        /// <summary>
        /// Each run starts in the language of UserSession.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetLocale()
        {
            s_CurrentLocale = null;
            s_Translations = null;
        }

        private static Dictionary<string, string> LoadTranslations(Language language)
        {
            var translations = new Dictionary<string, string>();
            TextAsset file = Resources.Load<TextAsset>("I18n/" + language.ToLanguageName());
            if (file != null)
            {
                foreach (string line in file.text.Split('\n'))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        translations[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
                    }
                }
            }
            return translations;
        }
    }
}
