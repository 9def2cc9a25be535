/*
 * Tests LocalizationManager against the language files copied to the build folder: looking up
 * texts by file and key, and falling back to the en-US folder when the UI culture has none.
 */
using System;
using System.Globalization;
using System.IO;
using ModuleInstallPL;
using Xunit;

namespace ModuleInstall.Tests
{
    public class LocalizationManagerTests
    {
        [Fact]
        public void ReadsTheTextsOfTheShippedFiles()
        {
            LocalizationManager acc = new LocalizationManager();

            Assert.Equal("Module Install", acc.ReadResourceValue("startup_content.xml", "ApplicationName"));
            // An unknown key gives an empty string rather than an exception.
            Assert.Equal("", acc.ReadResourceValue("startup_content.xml", "IDS_NO_SUCH_TEXT"));
            string contents = acc.ReadResourceValue2("inboxcd_content.xml", "IDS_MAIN_CONTENTS");
            // ReadResourceValue2 must turn the escaped backslash-n sequences into real line
            // breaks.
            Assert.Contains("\n", contents);
            Assert.DoesNotContain("\\n", contents);
        }

        [Fact]
        public void TakesEnUsForACultureWithNoFolder()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            // Set before construction, because langPath is chosen when the manager is created.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            try
            {
                LocalizationManager acc = new LocalizationManager();

                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang", "en-US"), acc.langPath);
            }
            finally
            {
                // Restores the culture so that other tests on this thread are unaffected.
                CultureInfo.CurrentUICulture = culture;
            }
        }
    }
}
