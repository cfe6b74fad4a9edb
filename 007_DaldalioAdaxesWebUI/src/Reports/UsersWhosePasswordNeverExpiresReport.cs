/*
 * Lists user accounts whose userAccountControl has the password-never-expires flag set. The report
 * has no options, and InitDirectoryGridView sets one static filter.
 */
using System;
using System.Text;
using System.Web.UI;

using Interop = Daldalio.Adaxes.Interop;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Resources;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersWhosePasswordNeverExpiresReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWhosePasswordNeverExpiresDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersWhosePasswordNeverExpires;
            }
        }

        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null) throw new ArgumentNullException("gridView");

            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            // Uses a bitwise-AND match against the ADS_UF_DONT_EXPIRE_PASSWD flag, so an account
            // matches whatever other flags it carries.
            sb.Append(FilterBuilder.CreateBitAndMatch("userAccountControl", (int)Interop.Adsi.PersistentObjects.ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD));
            sb.Append(")");
            gridView.SearchFilter = sb.ToString();
        }

        /// <summary>
        /// Returns null because the report takes no parameters.
        /// </summary>
        protected override Control CreateOptionsControl()
        {
            return null;
        }
    }
}
