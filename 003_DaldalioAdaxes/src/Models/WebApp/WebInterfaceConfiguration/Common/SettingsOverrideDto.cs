using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	/// <summary>
	/// Represents a base for settings overriding.
	/// </summary>
	/// <typeparam name="T">A type of overriden settings.</typeparam>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public abstract class SettingsOverrideDto<T>
	{
		/// <summary>
		/// Gets or sets a value indicating whether the default settings should be overriden with the customized ones.
		/// </summary>
		[DataMember]
		public bool OverrideDefaults { get; set; }

		/// <summary>
		/// Gets or sets the settings to override the defaults with when <see cref="OverrideDefaults"/> is true.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public T CustomizedValue { get; set; }
	}
}
