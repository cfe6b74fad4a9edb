/*
 * Configures the Exchange configuration object list box for mailbox databases: it hides the
 * header, groups entries by server display name, removes the organization column, loads data
 * through the LoadMailboxDatabases callback operation, and adds its own CSS class after the
 * inherited ones.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class MailboxStorageDatabaseListBox : ExchangeConfigObjectListBox
    {
        private const string DefaultCssClass = "mailboxDBListBox";

        public MailboxStorageDatabaseListBox()
        {
            ShowHeader = false;
            GroupBy = "serverDisplayName";
            Columns.Remove(ExchangeOrganizationColumn);
        }

        protected override string CallbackOperationName
        {
            get { return "LoadMailboxDatabases"; }
        }

        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null) throw new ArgumentNullException("cssClassBuilder");
            base.BuildCssClass(cssClassBuilder);
            Daldalio.Adaxes.Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
        }
    }
}
