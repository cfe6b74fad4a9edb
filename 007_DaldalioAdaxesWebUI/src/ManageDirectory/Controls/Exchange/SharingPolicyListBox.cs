/*
 * List box of Exchange sharing policies filled through the "LoadSharingPolicy" callback. It
 * appends Domains, Sharing enabled and Default columns after whatever columns the base list box
 * defines.
 */
using System.Security;

using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using ListBoxColumn = Daldalio.Adaxes.Web.Common.Controls.ListBoxColumn;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class SharingPolicyListBox : ExchangeConfigObjectListBox
    {
        private const string SharingEnabledColumnName = "sharingEnabled";
        private const string DomainsColumnName = "domains";
        private const string DefaultColumnName = "default";

        protected override string CallbackOperationName
        {
            get
            {
                return "LoadSharingPolicy";
            }
        }
        /// <summary>
        /// Fixed size of 330 by 150, narrower than PolicyListBox's 530.
        /// </summary>
        public SharingPolicyListBox()
            : base()
        {
            Width = 330;
            Height = 150;
        }

        /// <summary>
        /// base.AddColumns runs first, so the three columns follow the base columns in the order
        /// Domains, Sharing enabled, Default. Their keys are the constants "domains",
        /// "sharingEnabled" and "default".
        /// </summary>
        protected override void AddColumns()
        {
            base.AddColumns();

            //add "Domains" column
            ListBoxColumn domainsColumn = new ListBoxColumn(DomainsColumnName,
                                                    global::Resources.ManageDirectoryStrings.Domains, 1);

            Columns.Add(domainsColumn);
            //add "Sharing enabled" column

            ListBoxColumn sharingEnabledColumn = new ListBoxColumn(SharingEnabledColumnName,
                                                    global::Resources.ManageDirectoryStrings.SharingEnabled, 1);
            Columns.Add(sharingEnabledColumn);
            //add "Default" column
            ListBoxColumn defaultColumn = new ListBoxColumn(DefaultColumnName,
                                                    global::Resources.ManageDirectoryStrings.Default, 1);
            Columns.Add(defaultColumn);

        }
    }
}
