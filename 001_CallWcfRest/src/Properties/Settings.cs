/*
 * Exposes two application-scoped string settings, the data and login service addresses, through
 * one synchronized shared instance; each getter looks its value up by key, and
 * ApplicationSettingsBase falls back to the attribute's default address when configuration gives
 * none.
 */
namespace CallWcfRest.Properties
{
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8080/DataService")]
        public string DataUrl
        {
            get { return ((string)(this["DataUrl"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8080/LoginService")]
        public string LoginUrl
        {
            get { return ((string)(this["LoginUrl"])); }
        }
    }
}
