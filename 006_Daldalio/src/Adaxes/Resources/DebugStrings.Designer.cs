namespace Daldalio.Adaxes.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The texts of the service's trace records (TraceRecord, the Entra ID sync tasks, the Exchange
    // Online command executor), laid out as the generated resource classes beside it; like theirs,
    // its .resx is not in the tree.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DebugStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DebugStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Adaxes.Resources.DebugStrings", typeof(DebugStrings).Assembly);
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
        
        internal static string TraceCancelled {
            get {
                return ResourceManager.GetString("TraceCancelled", resourceCulture);
            }
        }
        
        internal static string TraceDurationTemplate {
            get {
                return ResourceManager.GetString("TraceDurationTemplate", resourceCulture);
            }
        }
        
        internal static string TraceFailed {
            get {
                return ResourceManager.GetString("TraceFailed", resourceCulture);
            }
        }
        
        internal static string TraceSucceed {
            get {
                return ResourceManager.GetString("TraceSucceed", resourceCulture);
            }
        }
        
        internal static string TraceTaskTemplate {
            get {
                return ResourceManager.GetString("TraceTaskTemplate", resourceCulture);
            }
        }
        
        internal static string TraceUpdateAccessTokenTemplate {
            get {
                return ResourceManager.GetString("TraceUpdateAccessTokenTemplate", resourceCulture);
            }
        }
        
        internal static string TraceUpdateAzureADCacheTemplate {
            get {
                return ResourceManager.GetString("TraceUpdateAzureADCacheTemplate", resourceCulture);
            }
        }
    }
}
