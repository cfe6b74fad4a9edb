/*
 * A text box for choosing a directory object, whose search settings live in view state and are
 * sent to the client-side component under the names given in the ClientPropertyName attributes.
 * BuildScriptDescriptor tells the client which extra properties to fetch for a chosen object:
 * objectGuid always, plus DisplayNameProperty when it is set. BuildDisplayValue then reads that
 * same property from the chosen object to label it, falling back to the full name. Both overrides
 * therefore depend on the one DisplayNameProperty value.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;

using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	[ClientScriptComponentType("Daldalio.Adaxes.SelectDirectoryObjectTextBox")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/SelectDirectoryObjectTextBox.js")]
	public class SelectDirectoryObjectTextBox : SelectObjectTextBoxBase
	{
		#region Props

		[ClientProperty]
		[ClientPropertyName("ldapFilter")]
		public string LdapFilter
		{
			get
			{
				return ViewStateAccessor.GetValue("ldapFilter", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("ldapFilter", value);
			}
		}

		[RequiredProperty]
		[DefaultValue("")]
		[UrlProperty]
		[ClientProperty]
		[ClientPropertyName("dialogPage")]
		public string DialogPage
		{
			get
			{
				return ViewStateAccessor.GetValue("DialogPage", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("DialogPage", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("domain")]
		[DefaultValue("")]
		public string Domain
		{
			get
			{
				return ViewStateAccessor.GetValue("Domain", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("Domain", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("searchOnlyInDomainForest")]
		[DefaultValue(false)]
		public bool SearchOnlyInDomainForest
		{
			get
			{
				return ViewStateAccessor.GetValue("SearchOnlyInDomainForest", false);
			}
			set
			{
				ViewStateAccessor.SetValue("SearchOnlyInDomainForest", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("objectTypes")]
		[TypeConverter(typeof(StringArrayConverter))]
		public string[] ObjectTypes
		{
			get
			{
				return ViewStateAccessor.GetArrayValue<string>("ObjectTypes");
			}
			set
			{
				ViewStateAccessor.SetArrayValue<string>("ObjectTypes", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("displayNameProperty")]
		public string DisplayNameProperty
		{
			get
			{
				return ViewStateAccessor.GetValue("DisplayNameProperty", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("DisplayNameProperty", value);
			}
		}

		#endregion Props

		#region Overridden from SelectObjectTextBoxBase

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException("descriptor");

			// The base properties are added first, and this override only appends the
			// additionalProperties entry after them.
			base.BuildScriptDescriptor(descriptor);

			// The list is a comma-joined string. With DisplayNameProperty "displayName" it becomes
			// "objectGuid,displayName", and with it empty it is just "objectGuid".
			StringBuilder additionalPropertiesBuilder = new StringBuilder();
			additionalPropertiesBuilder.Append("objectGuid");
			if (!string.IsNullOrEmpty(DisplayNameProperty))
			{
				additionalPropertiesBuilder.Append(',');
				additionalPropertiesBuilder.Append(DisplayNameProperty);
			}
			descriptor.AddProperty("additionalProperties", additionalPropertiesBuilder.ToString());
		}

		protected override string BuildDisplayValue(DirectoryObjectReference directoryObjectReference)
		{
			if (directoryObjectReference == null)
				throw new ArgumentNullException("directoryObjectReference");

			string displayValue = null;

			// An empty or unset DisplayNameProperty, or an object whose value for it is null or
			// empty, falls through to FullName below, so a blank label is returned only when
			// FullName itself is blank.
			if (!string.IsNullOrEmpty(DisplayNameProperty))
			{
				displayValue = directoryObjectReference.GetPropertyValue<string>(DisplayNameProperty);
			}

			if (string.IsNullOrEmpty(displayValue))
			{
				displayValue = directoryObjectReference.FullName;
			}

			return displayValue;
		}
		#endregion Overridden from SelectObjectTextBoxBase
	}
}
