namespace FenteVo.PersistentStorage.PersistentStorageServiceShared {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("FenteVo.PersistentStorage.PersistentStorageServiceShared.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string CanNotInitPs {
            get {
                return ResourceManager.GetString("CanNotInitPs", resourceCulture);
            }
        }

        internal static string PSIsNotPrepared {
            get {
                return ResourceManager.GetString("PSIsNotPrepared", resourceCulture);
            }
        }

        internal static string PsCanNotBeStarted {
            get {
                return ResourceManager.GetString("PsCanNotBeStarted", resourceCulture);
            }
        }

        internal static string ClearingPs {
            get {
                return ResourceManager.GetString("ClearingPs", resourceCulture);
            }
        }

        internal static string SuccessfulClearingPs {
            get {
                return ResourceManager.GetString("SuccessfulClearingPs", resourceCulture);
            }
        }

        internal static string CanNotClearPs {
            get {
                return ResourceManager.GetString("CanNotClearPs", resourceCulture);
            }
        }

        internal static string WrongClearingPath {
            get {
                return ResourceManager.GetString("WrongClearingPath", resourceCulture);
            }
        }
    }
}
