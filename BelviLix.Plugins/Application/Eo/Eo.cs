using System.Configuration;

namespace BelviLix.Plugins.Application.Eo
{
    public static class Eo
    {
        /// <summary>
        /// The browser control's licence key, from the plugin's settings (appSettings "EoLicense").
        /// No key ships with the code.
        /// </summary>
        public static string GetEoLicense()
        {
            return ConfigurationManager.AppSettings["EoLicense"] ?? string.Empty;
        }
    }
}
