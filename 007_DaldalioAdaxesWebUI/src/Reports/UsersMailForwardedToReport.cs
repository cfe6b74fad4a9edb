/*
 * Lists user accounts whose altRecipient points at one chosen user, or at anyone when no user is
 * chosen. CreateOptionsControl builds a caption and a user picker and stores both in fields. The
 * User property reads the picker after EnsureOptionsControlCreated. InitDirectoryGridView turns
 * the choice into an LDAP filter, SaveState and LoadState persist it as a single string, and
 * Dispose releases the two controls.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Resources;
using Daldalio.Adaxes.Web.Utils;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.Reports
{
    public class UsersMailForwardedToReport : Report
    {
        /// <summary>
        /// Both are created by CreateOptionsControl and released in Dispose.
        /// </summary>
        private Label captionLabel;
        private DNEditor userDNEditor;

        protected override string Description
        {
            get
            {
                return ReportsEmbeddedStrings.UsersMailForwardedToDescription;
            }
        }

        /// <summary>
        /// Holds the selected user DN, empty when none is picked, and creates the options controls
        /// on first use.
        /// </summary>
        protected string User
        {
            get
            {
                EnsureOptionsControlCreated();

                return userDNEditor.Value;
            }
        }

        protected override string Name
        {
            get
            {
                return ReportsEmbeddedStrings.UsersMailForwardedTo;
            }
        }

        /// <summary>
        /// With a user chosen, the template gets that user's full name, looked up from the parsed
        /// DN. With no user, a fixed "any" text is returned.
        /// </summary>
        protected override string OptionsSpecificDescription
        {
            get
            {
                var user = User;
                if (!string.IsNullOrEmpty(user))
                {
                    var userDN = new DN(user);
                    return String.Format(System.Globalization.CultureInfo.CurrentCulture,
                        ReportsEmbeddedStrings.UsersMailForwardedToDescriptionTemplate, AdsiHelper.GetObjectFullName(userDN));
                }

                return ReportsEmbeddedStrings.UsersMailForwardedToAnyDescriptionTemplate;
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
            // An empty choice becomes "*", a presence match on altRecipient that lists every user
            // with forwarding set. Otherwise the clause matches the chosen DN.
            var user = User;
            sb.Append(FilterBuilder.Create("altRecipient", string.IsNullOrEmpty(user) ? "*" : user, true));
            sb.Append(")");
            gridView.SearchFilter = sb.ToString();
        }

        protected override Control CreateOptionsControl()
        {
            Panel result = new Panel();
            result.Controls.Add(new LiteralControl("<center>"));

            Table table = new Table();
            result.Controls.Add(table);

            TableRow row = new TableRow();
            table.Rows.Add(row);

            TableCell captionCell = new TableCell();
            row.Cells.Add(captionCell);

            captionLabel = new Label();
            captionCell.Controls.Add(captionLabel);
            // The appended non-breaking space separates the caption from the picker.
            captionLabel.Text = ReportsEmbeddedStrings.UserMailForwardedTo + "&nbsp;";

            TableCell valueCell = new TableCell();
            valueCell.Width = new Unit(350, UnitType.Pixel);
            row.Cells.Add(valueCell);

            userDNEditor = new DNEditor();
            valueCell.Controls.Add(userDNEditor);
            userDNEditor.ID = "UserDNEditor";
            userDNEditor.Width = new Unit(250, UnitType.Pixel);
            userDNEditor.CssClass = "dialogTextBox";
            userDNEditor.DialogPage = "~/SelectObject.aspx";
            // Restricts the picker to user objects in the domain forest.
            userDNEditor.ObjectTypes = new string[] { "user" };
            userDNEditor.SearchOnlyInDomainForest = true;

            result.Controls.Add(new LiteralControl("</center>"));

            return result;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!Disposed)
                {
                    if (disposing && captionLabel != null)
                    {
                        // The fields are set only by CreateOptionsControl; if it never ran, they
                        // are null and nothing is disposed.
                        captionLabel.Dispose();
                        captionLabel = null;
                        userDNEditor.Dispose();
                        userDNEditor = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Maps the "*" written by SaveState back to an empty picker, and takes any other string as
        /// the DN. A null state throws.
        /// </summary>
        protected override void LoadState(string state)
        {
            if (state == null) throw new ArgumentNullException("state");

            userDNEditor.Value = state.Equals("*", StringComparison.Ordinal) ? string.Empty : state;
        }

        /// <summary>
        /// An empty picker is saved as "*", and LoadState turns that back into an empty value, so
        /// the round trip ends where it started.
        /// </summary>
        protected override string SaveState()
        {
            if (!string.IsNullOrEmpty(userDNEditor.Value))
                return userDNEditor.Value;

            return "*";
        }
    }
}
