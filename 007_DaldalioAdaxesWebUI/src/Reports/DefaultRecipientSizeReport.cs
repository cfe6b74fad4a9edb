/*
 * Report with no options that lists user objects carrying mailNickname and msExchHomeServerName
 * terms but no match on an msExchRecipLimit term, by giving the directory grid view a single LDAP
 * AND filter.
 */
using System;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Common.Controls.GridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class DefaultRecipientSizeReport : Report
    {
        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.DefaultRecipientSizeDescription;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.DefaultRecipientSize;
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

            // The AND joins objectCategory person, objectClass user, a bitwise-AND match of
            // sAMAccountType against the constant, the * terms on mailNickname and
            // msExchHomeServerName, and a negated * term on msExchRecipLimit. Only the last term
            // differs from the sending-size and storage-limit reports.
            StringBuilder sb = new StringBuilder();
            sb.Append("(&");
            sb.Append(FilterBuilder.Create("objectCategory", "person"));
            sb.Append(FilterBuilder.Create("objectClass", "user"));
            sb.Append(FilterBuilder.CreateBitAndMatch("sAMAccountType", 805306368));
            sb.Append(FilterBuilder.Create("mailNickname", "*", true));
            sb.Append(FilterBuilder.Create("msExchHomeServerName", "*", true));
            sb.Append(
                FilterBuilder.CreateNegation(
                    FilterBuilder.Create("msExchRecipLimit", "*", true)
                ));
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
