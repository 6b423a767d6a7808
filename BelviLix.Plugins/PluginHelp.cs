using System.Diagnostics;
using Microsoft.Win32;

namespace BelviLix.Plugins
{
    /// <summary>
    /// Opens the plugin's online user guide in the user's language, read from the plugin's
    /// registry subkey. English is used when no language is set.
    /// </summary>
    public class PluginHelp
    {
        private const string UserGuideBaseUrl = "http://userguide.belvilix.example/";
        private const string DefaultLanguage = "en";
        private readonly string helpId;
        private readonly string registrySubKey;

        public PluginHelp(string helpId_, string registrySubKey_)
        {
            helpId = helpId_;
            registrySubKey = registrySubKey_;
        }

        public void Open()
        {
            Process.Start(UserGuideBaseUrl + GetLanguage() + "/" + helpId);
        }

        private string GetLanguage()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\" + registrySubKey))
            {
                string language = key?.GetValue("Language") as string;
                return string.IsNullOrEmpty(language) ? DefaultLanguage : language;
            }
        }
    }
}
