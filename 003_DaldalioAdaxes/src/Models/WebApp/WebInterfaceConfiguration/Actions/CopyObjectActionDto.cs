using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for copying directory objects.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class CopyObjectActionDto : TargetObjectContainerActionDtoBase
	{
		/// <summary>
		/// Gets or sets customization of the form used in copy operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public FormCustomizationDto FormCustomization { get; set; }

		/// <summary>
		/// Gets or sets the name of object type to be copied.
		/// </summary>
		/// <remarks>
		/// Target form view is defined by <see cref="TargetObjectActionDtoBase.ViewType"/> property.
		/// </remarks>
		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object should be shown to the end user
		/// after the object copy is created.
		/// </summary>
		/// <remarks>
		/// If this value is true, the end user is returned to the
		/// container they have copied from.
		/// </remarks>
		[DataMember]
		public bool ShowObjectAfterCreation { get; set; }

		/// <summary>
		/// Gets or sets the copy operation settings.
		/// </summary>
		[DataMember]
		public CopyObjectSettingsDto CopyObjectSettings { get; set; }

		/// <summary>
		/// Adaxes version: 6.2 or greater
		/// Gets or sets the settings of the summary.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20152))]
		public SummarySettingsCustomizationDto Summary { get; set; }

		/// <summary>
		/// Left out of the JSON; CopyObjectSettings has no EmitDefaultValue = false, so it is
		/// always written, even when null.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.Copy;
	}
}
