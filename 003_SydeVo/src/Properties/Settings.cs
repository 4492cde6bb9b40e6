namespace SydeVo.Properties {
    
    internal sealed partial class Settings {
        
        public Settings() {
            // JobAssist.GetSql and GetSettingText look settings up by name in PropertyValues, which
            // the provider fills on the first read of any setting. One read here puts every name
            // there before the first lookup.
            object oLanguage = this["Language"];
        }
    }
}
