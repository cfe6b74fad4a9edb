/*
 * Edits a group scope and group type search condition through a text box backed by a dialog. The
 * condition is kept in the base Value string as GroupTypeComparisonValue text. It is rendered as a
 * comma-joined list of localized scope and type names.
 */
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.ClientSide;

namespace Daldalio.Adaxes.Web.UI.Search.Controls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Search/GroupTypeSearchEditor.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.GroupTypeSearchEditor")]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class GroupTypeSearchEditor : Common.Controls.DialogWithControlTextBox
    {
        public GroupTypeComparisonValue ComparisonValue
        {
            set
            {
                Value = value.ToString();
            }
            get
            {
                GroupTypeComparisonValue g;
                // Text that cannot be parsed falls back to a default GroupTypeComparisonValue
                // instead of throwing.
                if (!GroupTypeComparisonValue.TryParse(Value, out g))
                {
                    g = new GroupTypeComparisonValue();
                }
                return g;
            }
        }

        protected override string DisplayValue
        {
            get
            {
                // An empty Value returns before any parsing, so a blank condition never shows
                // names taken from a default value.
                if (string.IsNullOrEmpty(Value))
                {
                    return string.Empty;
                }

                const char listSeparator = ',';
                StringBuilder buf = new StringBuilder();
                GroupTypeComparisonValue g = ComparisonValue;
                SearchGroupScopes scope = g.GroupScope;
                // Each scope is tested as an independent flag, in the fixed order Local, Global,
                // Universal, and the group type follows them. Example: scope Local|Universal with
                // type Security gives the Local, Universal and Security strings joined by "," with
                // no spaces.
                if ((scope & SearchGroupScopes.Local) != 0)
                {
                    buf.Append(ClientStrings.Local);
                    buf.Append(listSeparator);
                }
                if ((scope & SearchGroupScopes.Global) != 0)
                {
                    buf.Append(ClientStrings.Global);
                    buf.Append(listSeparator);
                }
                if ((scope & SearchGroupScopes.Universal) != 0)
                {
                    buf.Append(ClientStrings.Universal);
                    buf.Append(listSeparator);
                }
                switch (g.GroupType)
                {
                    case SearchGroupTypes.Security:
                        buf.Append(ClientStrings.Security);
                        buf.Append(listSeparator);
                        break;

                    case SearchGroupTypes.Distribution:
                        buf.Append(ClientStrings.Distribution);
                        buf.Append(listSeparator);
                        break;

                    // Both lists both names; any other group type adds nothing.
                    case SearchGroupTypes.Both:
                        buf.Append(ClientStrings.Security);
                        buf.Append(listSeparator);
                        buf.Append(ClientStrings.Distribution);
                        buf.Append(listSeparator);
                        break;
                }
                if (buf.Length == 0)
                {
                    return string.Empty;
                }
                // Drops the single trailing comma; buf is not empty here, so at least one
                // separator exists.
                return buf.ToString(0, buf.Length - 1);
            }
        }
    }
}
