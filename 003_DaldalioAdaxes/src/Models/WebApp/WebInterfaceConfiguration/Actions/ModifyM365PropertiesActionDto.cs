using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that modifies Microsoft 365 properties.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20193))]
	public class ModifyM365PropertiesActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets parameters of the Microsoft 365 properties management operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20193))]
		public M365PropertiesSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; the value is fixed, so the type read back always matches this
		/// class.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.EditMicrosoft365Properties;
	}
}
