using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions
{
	/// <summary>
	/// Represents settings of an action that modifies object attributes.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	[AdaxesVersion(nameof(AdaxesVersions.Adaxes20151))]
	public class ModifyObjectActionDto : TargetObjectActionDtoBase
	{
		/// <summary>
		/// Gets or sets the type of object the modify operation should be performed for.
		/// </summary>
		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// Gets or sets customization of the form used in modify operation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		[AdaxesVersion(nameof(AdaxesVersions.Adaxes20163))]
		public FormCustomizationDto FormCustomization { get; set; }

		/// <summary>
		/// Left out of the JSON. ObjectType has no EmitDefaultValue = false, so it is written even
		/// when null.
		/// </summary>
		[JsonIgnore]
		public override ActionType Type => ActionType.Modify;
	}
}
