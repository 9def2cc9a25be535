using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ModuleInstallPL
{
    /// <summary>
    /// Reads the texts of the language XML files: one element a text, directly under the root.
    /// </summary>
    public class LocalizationManager
    {
        /// <summary>
        /// Absolute folder of the language files: Lang\&lt;UI culture&gt; beside the program, or
        /// Lang\en-US where that culture has no folder.
        /// </summary>
        public string langPath;

        public LocalizationManager()
        {
            string langRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang");
            string culture = CultureInfo.CurrentUICulture.Name;
            langPath = Path.Combine(langRoot, culture);
            if (culture.Length == 0 || !Directory.Exists(langPath))
            {
                langPath = Path.Combine(langRoot, "en-US");
            }
        }

        /// <summary>
        /// Returns the text of the element named id in the file, or "" where there is none.
        /// </summary>
        public string ReadResourceValue(string xmlFile, string id)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(langPath, xmlFile));
            XmlElement element = doc.DocumentElement[id];
            return element == null ? "" : element.InnerText;
        }

        /// <summary>
        /// Reads a multi-line text, in which each \n stands for a line break.
        /// </summary>
        public string ReadResourceValue2(string xmlFile, string id)
        {
            return ReadResourceValue(xmlFile, id).Replace("\\n", "\n");
        }
    }
}
