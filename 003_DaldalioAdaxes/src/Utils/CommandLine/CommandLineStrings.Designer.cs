namespace Daldalio.Adaxes.Utils.CommandLine {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    ///   The texts of the command line usage and errors (their .resx is not in the tree).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CommandLineStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommandLineStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Utils.CommandLine.CommandLineStrings", typeof(CommandLineStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CommandLineUsageInfoTemplate.
        /// </summary>
        internal static string CommandLineUsageInfoTemplate {
            get {
                return ResourceManager.GetString("CommandLineUsageInfoTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CommandNotSpecified.
        /// </summary>
        internal static string CommandNotSpecified {
            get {
                return ResourceManager.GetString("CommandNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CommandTemplate.
        /// </summary>
        internal static string CommandTemplate {
            get {
                return ResourceManager.GetString("CommandTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CommandsDescriptionTemplate.
        /// </summary>
        internal static string CommandsDescriptionTemplate {
            get {
                return ResourceManager.GetString("CommandsDescriptionTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OneCommandCanBeSpecified.
        /// </summary>
        internal static string OneCommandCanBeSpecified {
            get {
                return ResourceManager.GetString("OneCommandCanBeSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptionsDescriptionTemplate.
        /// </summary>
        internal static string OptionsDescriptionTemplate {
            get {
                return ResourceManager.GetString("OptionsDescriptionTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OptionsTemplate.
        /// </summary>
        internal static string OptionsTemplate {
            get {
                return ResourceManager.GetString("OptionsTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RequiredArgNotSpecifiedCommandTemplate.
        /// </summary>
        internal static string RequiredArgNotSpecifiedCommandTemplate {
            get {
                return ResourceManager.GetString("RequiredArgNotSpecifiedCommandTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RequiredArgNotSpecifiedOptionTemplate.
        /// </summary>
        internal static string RequiredArgNotSpecifiedOptionTemplate {
            get {
                return ResourceManager.GetString("RequiredArgNotSpecifiedOptionTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RequiredOptionNotSpecifiedTemplate.
        /// </summary>
        internal static string RequiredOptionNotSpecifiedTemplate {
            get {
                return ResourceManager.GetString("RequiredOptionNotSpecifiedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UnknownCommandTemplate.
        /// </summary>
        internal static string UnknownCommandTemplate {
            get {
                return ResourceManager.GetString("UnknownCommandTemplate", resourceCulture);
            }
        }
    }
}
