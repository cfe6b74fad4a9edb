using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that converts mailbox.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class ConvertMailboxActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Adaxes version: 6.1 or greater
		/// Gets or sets the type to convert the mailbox to.
		/// </summary>
		/// <remarks>
		/// If not specified the conversion type must be provided on conversion by end user.
		/// </remarks>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151), UntilVersion = nameof(AdaxesVersions.Adaxes20162))]
		[Obsolete("Use SettingsCustomization property.")]
		public ADM_MAILBOXTYPEFORCONVERSION_ENUM? MailboxType { get; set; }

		/// <summary>
		/// Gets or sets convert mailbox settings.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public ConvertMailboxSettingsCustomizationDto SettingsCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; only SettingsCustomization is read from version 2016.3 on, while
		/// the obsolete MailboxType is kept so configurations up to 2016.2 still round-trip.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.ConvertMailbox;
	}
}
