/*
 * Shows each allowed value of a DN property as a readable name in the editor's drop-down. The
 * editor gives every value slot a nested panel, and that panel relabels the list items built by
 * the base class. An item whose value does not parse as a DN keeps the text it already had.
 */
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
  /// <summary>
  /// Represents an editor for DN properties as a set of text boxes.
  /// </summary>
  public class DNPropertyEditor : SmartPropertyEditor
  {
    /// <summary>
    /// Each value slot gets the DN-aware panel, so every drop-down this editor shows is relabelled.
    /// </summary>
    internal override ValueEditorPanel CreateValueEditorPanel(int index)
    {
      return new DNEditorValueEditorPanel(index, this);
    }

    private class DNEditorValueEditorPanel : ValueEditorPanel
    {
      public DNEditorValueEditorPanel(int index, SmartPropertyEditor parentEditor)
        : base(index, parentEditor)
      {
      }

      protected override DropDownList CreateValueRangeControl(IAdmValueRangeConstraint rangeConstraint)
      {
        var result = base.CreateValueRangeControl(rangeConstraint);

        foreach (ListItem item in result.Items)
        {
          if (!string.IsNullOrEmpty(item.Value))
          {
            try
            {
              // Empty values are skipped because they cannot be parsed. If parsing throws
              // InvalidDNException, the item is left as the base class built it.
              item.Text = AdsiHelper.GetObjectFullName(new DN(item.Value));
            }
            catch (InvalidDNException)
            {
            }
          }
        }

        return result;
      }
    }
  }
}
