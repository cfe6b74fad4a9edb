/*
 * Pairs a directory object reference with a scope value from the interop enum. Both values are
 * stored as given, with no null check, and are exposed read-only.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    public class ActiveDirectoryObjectItem
    {
        #region Properties

        private readonly DirectoryObjectReference objectReference;
        private readonly ADM_WEBUI_ADOBJECTSCOPE_ENUM scope;

        #endregion
        public ActiveDirectoryObjectItem(DirectoryObjectReference objectReference, ADM_WEBUI_ADOBJECTSCOPE_ENUM scope)
        {
            this.objectReference = objectReference;
            this.scope = scope;
        }

        public DirectoryObjectReference ObjectReference => objectReference;

        public ADM_WEBUI_ADOBJECTSCOPE_ENUM Scope => scope;
    }
}
