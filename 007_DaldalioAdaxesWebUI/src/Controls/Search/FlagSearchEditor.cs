using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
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
  /// Defines the control that is used to edit bit-field comparison value.
  /// </summary>
  [ClientScriptComponentType("Daldalio.Adaxes.FlagSearchEditorControl")]
  [ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/Search/FlagSearchEditorControl.js")]
  [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
  [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
  public class FlagSearchEditor : DialogWithControlTextBox
  {
    private readonly Dictionary<int, string> flagDescriptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="FlagSearchEditor"/> class.
    /// </summary>
    public FlagSearchEditor()
    {
      flagDescriptions = new Dictionary<int, string>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FlagSearchEditor"/> class.
    /// </summary>
    /// <param name="flagDescriptions">The flag descriptions.</param>
    public FlagSearchEditor(IDictionary<int, string> flagDescriptions)
    {
      if (flagDescriptions == null)
      {
        throw new ArgumentNullException("flagDescriptions");
      }
      // The dictionary is copied, so later changes to the caller's dictionary do not reach this
      // editor.
      this.flagDescriptions = new Dictionary<int, string>(flagDescriptions);
    }

    /// <summary>
    /// Gets or sets the comparison value.
    /// </summary>
    /// <value>The comparison value.</value>
    public BitComparisonValue ComparisonValue
    {
      get
      {
        BitComparisonValue result;
        // If Value cannot be parsed, TryParse's result is returned, so the getter never throws.
        BitComparisonValue.TryParse(Value, out result);
        return result;
      }
      set
      {
        Value = value.ToString();
      }
    }

    /// <summary>
    /// Text that describe the dialog page and instructs the user what to do.
    /// </summary>
    [ClientProperty]
    [ClientPropertyName("dialogDescription")]
    [Localizable(true)]
    [DefaultValue("")]
    public string DialogDescription
    {
      get
      {
        return ViewStateAccessor.GetValue<string>("DialogDescription", string.Empty);
      }
      set
      {
        ViewStateAccessor.SetValue<string>("DialogDescription", value);
      }
    }

    /// <summary>
    /// Gets the flag names.
    /// </summary>
    /// <value>The flag names.</value>
    public IDictionary<int, string> FlagDescriptions
    {
      get
      {
        return flagDescriptions;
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
        StringBuilder sb = new StringBuilder();

        BitComparisonValue comparisonValue = ComparisonValue;
        // A flag found in SetFlags is shown as Yes; it is tested for No only if it is not in
        // SetFlags. A flag that is in neither is left out.
        foreach (KeyValuePair<int, string> pair in FlagDescriptions)
        {
          if ((comparisonValue.SetFlags & pair.Key) != 0)
          {
            sb.Append(pair.Value);
            sb.Append(':');
            sb.Append(ClientStrings.Yes);
            sb.Append(", ");
          }
          else if ((comparisonValue.ResetFlags & pair.Key) != 0)
          {
            sb.Append(pair.Value);
            sb.Append(':');
            sb.Append(ClientStrings.No);
            sb.Append(", ");
          }
        }

        if (sb.Length == 0)
        {
          return String.Empty;
        }

        // Removes the final ", " separator; for example "Disabled:Yes, Locked:No, " becomes
        // "Disabled:Yes, Locked:No".
        return sb.ToString(0, sb.Length - ", ".Length);
      }
    }


    /// <exclude />
    protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
    {
      if (descriptor == null)
      {
        throw new ArgumentNullException("descriptor");
      }

      base.BuildScriptDescriptor(descriptor);

      Dictionary<string, string> flagDescriptionsForClient = new Dictionary<string, string>(FlagDescriptions.Count);
      foreach (KeyValuePair<int, string> pair in flagDescriptions)
      {
        // The keys are sent as invariant-culture strings so the client script always receives
        // plain digits, whatever the server culture.
        flagDescriptionsForClient.Add(pair.Key.ToString(CultureInfo.InvariantCulture), pair.Value);
      }
      descriptor.AddProperty("flagDescriptions", flagDescriptionsForClient);
    }
  }
}
