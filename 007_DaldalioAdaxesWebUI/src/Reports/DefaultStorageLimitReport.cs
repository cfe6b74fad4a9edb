/*
 * Report with no options that lists user objects carrying mailNickname and msExchHomeServerName
 * terms whose mDBUseDefaults equals TRUE, by giving the directory grid view a single LDAP AND
 * filter.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;


namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class DefaultStorageLimitReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.DefaultStorageLimitDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.DefaultStorageLimit;
            }
        }

        /// <summary>
        /// There are no options, so the options-specific text is the plain description.
        /// </summary>
        protected override string OptionsSpecificDescription
        {
            get
            {
                return Description;
            }
        }

        protected override void InitDirectoryGridView(IDirectoryGridView gridView)
        {
            if (gridView == null)
            {
                throw new ArgumentNullException("gridView");
            }

            // Unlike the recipient-size and sending-size reports, the last term is a positive
            // equality match on mDBUseDefaults with TRUE rather than a negated * term.
            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            sb.Append(FilterBuilder.Create("mailNickname", "*", true));
            sb.Append(FilterBuilder.Create("msExchHomeServerName", "*", true));
            sb.Append(
                FilterBuilder.Create("mDBUseDefaults", "TRUE")
                );
            sb.Append(")");

            gridView.SearchFilter = sb.ToString();
        }

        /// <summary>
        /// No options control is built for this report.
        /// </summary>
        protected override System.Web.UI.Control CreateOptionsControl()
        {
            return null;
        }
    }
}
