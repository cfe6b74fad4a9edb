/*
 * Search scope that carries one business unit key, fixed at construction and exposed read-only,
 * with TypeName "BusinessUnitMembers".
 */
using System;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
    public class BusinessUnitMembersDirectorySearchScope : DirectorySearchScope
    {
        public const string TypeName = "BusinessUnitMembers";

        private DirectoryObjectKey businessUnit;

        public BusinessUnitMembersDirectorySearchScope(DirectoryObjectKey businessUnit)
        {
            // A null key throws ArgumentNullException, so BusinessUnit is never null once
            // constructed.
            if (businessUnit == null)
            {
                throw new ArgumentNullException("businessUnit");
            }

            this.businessUnit = businessUnit;
        }

        public DirectoryObjectKey BusinessUnit
        {
            get { return businessUnit; }
        }
    }
}
