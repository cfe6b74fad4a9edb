/*
 * Edits a group-type search condition in a dialog-backed text box, with client-side behaviour in
 * the referenced script. The stored Value string is parsed into a GroupTypeComparisonValue on each
 * read. Each write stores the value's ToString result. DisplayValue turns the parsed scope bits
 * and group type into a comma-separated summary for the text box.
 */
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.UI.Controls.Search
{
  /// <summary>
  /// Defines the control that is used to edit group type comparison value.
  /// </summary>
  [ClientScriptComponentType("Daldalio.Adaxes.GroupTypeSearchEditorControl")]
  [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/Search/GroupTypeSearchEditorControl.js")]
  [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
  [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
  public class GroupTypeSearchEditor : DialogWithControlTextBox
  {
    /// <summary>
    /// Gets or sets the comparison value.
    /// </summary>
    /// <value>The comparison value.</value>
    public GroupTypeComparisonValue ComparisonValue
    {
      get
      {
        GroupTypeComparisonValue result;
        // The success flag is ignored, so for an unparsable Value callers get whatever TryParse
        // leaves in result.
        GroupTypeComparisonValue.TryParse(Value, out result);
        return result;
      }
      set
      {
        Value = value.ToString();
      }
    }

    /// <summary>
    /// Gets the value that should be displayed in the text box.
    /// </summary>
    /// <value>The display value.</value>
    protected override string DisplayValue
    {
      get
      {
        // An empty Value shows nothing and is never parsed.
        if (string.IsNullOrEmpty(Value))
        {
          return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        GroupTypeComparisonValue groupType = ComparisonValue;

        // Scope bits are listed in a fixed order: 4 as Local, 2 as Global, 8 as Universal. For
        // example, scope 6 with type Both gives "Local,Global,Security,Distribution".
        if ((groupType.GroupScope & 4) != 0)
        {
          sb.Append(ClientStrings.Local);
          sb.Append(',');
        }
        if ((groupType.GroupScope & 2) != 0)
        {
          sb.Append(ClientStrings.Global);
          sb.Append(',');
        }
        if ((groupType.GroupScope & 8) != 0)
        {
          sb.Append(ClientStrings.Universal);
          sb.Append(',');
        }
        // A GroupType other than these three cases adds no text.
        switch (groupType.GroupType)
        {
          case SearchGroupTypes.Security:
            sb.Append(ClientStrings.Security);
            sb.Append(',');
            break;
          case SearchGroupTypes.Distribution:
            sb.Append(ClientStrings.Distribution);
            sb.Append(',');
            break;
          case SearchGroupTypes.Both:
            sb.Append(ClientStrings.Security);
            sb.Append(',');
            sb.Append(ClientStrings.Distribution);
            sb.Append(',');
            break;
        }

        if (sb.Length == 0)
        {
          return string.Empty;
        }

        // Every part ends with a comma, so the last character is dropped. The length check above
        // handles the case where nothing was appended.
        return sb.ToString(0, sb.Length - 1);
      }
    }
  }
}
