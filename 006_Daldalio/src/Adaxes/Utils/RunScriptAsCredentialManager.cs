/*
 * Single instance of the GUID-keyed credential manager. It keeps its credentials under the
 * RunScriptActionCredentialManager storage name and its GUIDs in adm-LocalDataStorageId on objects
 * beneath the ConfigurationRoot well-known container.
 */
using System;

using Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Utils {
    internal class RunScriptAsCredentialManager : DirectoryPropertyDependentCredentialManager {
        private static RunScriptAsCredentialManager instance = new RunScriptAsCredentialManager();

        private const String name = "RunScriptActionCredentialManager";

        /// <summary>
        /// Private, so Instance is the only object of this type. It still needs Startup before use.
        /// </summary>
        private RunScriptAsCredentialManager() {
        }

        protected override String Name {
            get { return name; }
        }

        protected override Adsi.AdsPath BaseContainerPath {
            get { return BackendInfo.Current.GetWellKnownContainerPath("ConfigurationRoot"); }
        }
        protected override String PropertyName {
            get { return "adm-LocalDataStorageId"; }
        }

        public static RunScriptAsCredentialManager Instance {
            get { return RunScriptAsCredentialManager.instance; }
        }
    }
}
