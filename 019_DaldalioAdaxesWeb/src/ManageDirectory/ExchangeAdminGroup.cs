/*
 * Captures an Exchange administrative group's ADsPath and full display name once at construction,
 * so later reads of Path and DisplayName do not touch the underlying object.
 */
using System;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
    public class ExchangeAdminGroup
    {
        private string path;
        private string displayName;


        public ExchangeAdminGroup(IAdmExchangeAdministrativeGroup admObject)
        {
            // A null object is rejected before any property is read.
            if (admObject == null)
            {
                throw new ArgumentNullException("admObject");
            }

            this.path = admObject.ADsPath;
            this.displayName = admObject.BuildFullDisplayName();
        }


        public string Path
        {
            get { return this.path; }
        }

        public string DisplayName
        {
            get { return this.displayName; }
        }
    }
}
