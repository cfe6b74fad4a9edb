/*
 * Edits a bit-flag search condition in a text box backed by a dialog. The condition is kept in the
 * base control's Value string and read back through BitComparisonValue. It is shown as a list of
 * flag names, each marked as required to be set or required to be clear. The map from flag to name
 * comes from the constructor. It drives the display text on the server and is sent to the
 * client-side component with its keys turned into strings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Web.UI;
using System;
using Daldalio.Adaxes.Web.Search;
using Daldalio.Adaxes.Web.UI.ClientSide;
using Daldalio.Adaxes.Web.UI.Common;

namespace Daldalio.Adaxes.Web.UI.Search.Controls
{
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/Search/FlagSearchEditor.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.FlagSearchEditor")]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class FlagSearchEditor : Common.Controls.DialogWithControlTextBox
    {
        /// <summary>
        /// Keys are flag bit masks and values are their display names. The editor owns this copy,
        /// so later changes to the caller's dictionary do not reach it.
        /// </summary>
        readonly Dictionary<int, string> flagDescriptions;

        public FlagSearchEditor()
        {
            flagDescriptions = new Dictionary<int, string>();
        }

        /// <summary>
        /// Throws on null; the given entries are copied into a new dictionary, not referenced.
        /// </summary>
        public FlagSearchEditor(IDictionary<int, string> flagDescriptions)
        {
            if (flagDescriptions == null)
            {
                throw new ArgumentNullException("flagDescriptions");
            }
            this.flagDescriptions = new Dictionary<int, string>(flagDescriptions);
        }

        public BitComparisonValue ComparisonValue
        {
            set
            {
                Value = value.ToString();
            }
            get
            {
                BitComparisonValue bitCompValue;
                // Text that does not parse, including an empty Value, yields a default
                // BitComparisonValue instead of an exception, so DisplayValue can always read
                // SetFlags and ResetFlags.
                if (!BitComparisonValue.TryParse(Value, out bitCompValue))
                {
                    bitCompValue = new BitComparisonValue();
                }
                return bitCompValue;
            }
        }

        [Common.ClientPropertyName("dialogDescription")]
        [System.ComponentModel.Localizable(true)]
        [Common.ClientProperty]
        [System.ComponentModel.DefaultValue("")]
        public string DialogDescription
        {
            get
            {
                return ViewStateAccessor.GetValue("DialogDescription", string.Empty);
            }
            set
            {
                ViewStateAccessor.SetValue("DialogDescription", value);
            }
        }

        /// <summary>
        /// Returns the editor's own dictionary, so entries added through it are used by both
        /// DisplayValue and BuildScriptDescriptor.
        /// </summary>
        public IDictionary<int, string> FlagDescriptions
        {
            get { return flagDescriptions; }
        }

        protected override string DisplayValue
        {
            get
            {
                const string Separator = ", ";
                StringBuilder buf = new StringBuilder();

                BitComparisonValue bitCompValue = ComparisonValue;

                // A flag present in both SetFlags and ResetFlags is shown as Yes, because the set
                // test comes first; a flag in neither is left out. Example: with SetFlags 2,
                // ResetFlags 1 and names {1: A, 2: B}, the parts are "A:" plus ClientStrings.No
                // and "B:" plus ClientStrings.Yes, joined by ", " in the dictionary's enumeration
                // order.
                foreach (KeyValuePair<int, string> item in FlagDescriptions)
                {
                    if ((bitCompValue.SetFlags & item.Key) != 0)
                    {
                        buf.Append(item.Value);
                        buf.Append(':');
                        buf.Append(ClientStrings.Yes);
                        buf.Append(Separator);
                    }
                    else if ((bitCompValue.ResetFlags & item.Key) != 0)
                    {
                        buf.Append(item.Value);
                        buf.Append(':');
                        buf.Append(ClientStrings.No);
                        buf.Append(Separator);
                    }
                }
                if (buf.Length == 0)
                {
                    return string.Empty;
                }
                // Cuts off the trailing ", " left by the last appended flag.
                return buf.ToString(0, buf.Length - Separator.Length);
            }
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }
            base.BuildScriptDescriptor(descriptor);
            Dictionary<string, string> flagDescr =
                new Dictionary<string, string>(FlagDescriptions.Count);
            foreach (KeyValuePair<int, string> kvp in flagDescriptions)
            {
                // Keys are written with invariant formatting so the client gets plain decimal text
                // whatever the page culture; for example, 4096 becomes "4096".
                flagDescr.Add(kvp.Key.ToString(NumberFormatInfo.InvariantInfo), kvp.Value);
            }
            descriptor.AddProperty("flagDescriptions", flagDescr);
        }
    }
}
