namespace SydeVo.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
            // JobAssist.GetSql and GetSettingText look settings up by name in PropertyValues, which
            // the provider fills on the first read of any setting, and Mono's provider saves a
            // setting that still holds its default as an empty value. Reading and setting each one
            // here puts every name there before the first lookup and has Save write every value.
            foreach (global::System.Configuration.SettingsProperty oProperty in this.Properties) {
                this[oProperty.Name] = this[oProperty.Name];
            }
        }
    }
}
