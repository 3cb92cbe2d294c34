namespace BraroRen.TypograFix.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator"+
        "", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<h1>Introduction</h1>
<p>TypograFix is an HTML re-processing script. It is used in order to prettify
HTML that is intended to be published. It can be used standalone, or
adapted to another application (e.g., BlogEngine.net). This is a demonstration
of some of TypograFix's capabilities.</p>")]
        public string EntryText {
            get {
                return ((string)(this["EntryText"]));
            }
            set {
                this["EntryText"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::BraroRen.TypograFix.Common.ConversionOptions ConversionOptions {
            get {
                return ((global::BraroRen.TypograFix.Common.ConversionOptions)(this["ConversionOptions"]));
            }
            set {
                this["ConversionOptions"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string StoredEntries2 {
            get {
                return ((string)(this["StoredEntries2"]));
            }
            set {
                this["StoredEntries2"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::BraroRen.TypograFix.Common.PrintOptions PrintOptions {
            get {
                return ((global::BraroRen.TypograFix.Common.PrintOptions)(this["PrintOptions"]));
            }
            set {
                this["PrintOptions"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OptionPresets {
            get {
                return ((string)(this["OptionPresets"]));
            }
            set {
                this["OptionPresets"] = value;
            }
        }
    }
}
