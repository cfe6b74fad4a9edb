using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that changes password.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class ChangePasswordActionDto : TargetObjectActionDtoBase
	{/// <summary>
	 /// Gets or sets the parameters of the operation, such as password generation template.
	 /// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public ChangePasswordSettingsCustomizationDto ParametersCustomization { get; set; }

		/// <summary>
		/// Gets or sets the customization of the message to be printed in event log.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public CustomMessageCustomizationDto CustomMessageCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON; each subclass returns its own constant, which the legacy converter
		/// uses to pick the concrete type.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.ChangePassword;
	}
}
