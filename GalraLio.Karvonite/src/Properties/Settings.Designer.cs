using System.CodeDom.Compiler;

namespace GalraLio.Karvonite.Properties {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase {
        static Settings defaultInstance = (Settings)((System.Configuration.ApplicationSettingsBase)(System.Configuration.SettingsBase.Synchronized(new Settings())));
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
