using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents an action settings for creating new objects.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class CreateObjectActionDto : ActionDtoBase
	{
		/// <summary>
		/// Gets or sets the object selection view settings for selecting
		/// the container where object must be created in.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
		public LocationSelectionDto LocationSelection { get; set; }

		/// <summary>
		/// Gets or sets customization of the form used in create operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public FormCustomizationDto FormCustomization { get; set; }

		/// <summary>
		/// Gets or sets the name of object type to be created.
		/// </summary>
		/// <remarks>
		/// Target form view is defined by <see cref="TargetObjectActionDtoBase.ViewType"/> property.
		/// </remarks>
		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object should be shown to the end user after the object is created.
		/// </summary>
		/// <remarks>
		/// If this value is true, the end user is returned to the
		/// container they have created an object in.
		/// </remarks>
		[DataMember]
		public bool ShowObjectAfterCreation { get; set; }

		/// <summary>
		/// Gets or sets the settings of the summary.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public SummarySettingsCustomizationDto Summary { get; set; }

		/// <summary>
		/// Left out of the JSON. Unlike the copy action, this derives directly from ActionDtoBase
		/// and picks its container through LocationSelection.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.Create;
	}
}
