using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Operations
{
	/// <summary>
	/// Represents the custom command operation.
	/// </summary>
	[XmlRoot("custom", Namespace = "http://daldalio.com/adaxes")]
	public class CustomCommandOperation : OperationBase
	{
		private Guid customCommandId;
		private CustomCommandSettings settings;

		/// <summary>
		/// Gets or sets the custom command GUID in string format.
		/// </summary>
		[XmlIgnore]
		public string CustomCommandId
		{
			// An empty format string gives the hyphenated 32-digit form, the same form the Guid
			// constructor reads back.
			get { return customCommandId.ToString(string.Empty, CultureInfo.InvariantCulture); }
			// Throws if the value is null or not a well-formed GUID.
			set { customCommandId = new Guid(value); }
		}

		/// <summary>
		/// Gets or sets the settings of the custom command operation.
		/// </summary>
		[XmlIgnore]
		public CustomCommandSettings Settings
		{
			// Lazily creates default settings, so Settings is never null for callers.
			get { return settings ?? (settings = new CustomCommandSettings()); }
			set { settings = value; }
		}

		[XmlAttribute("customCommandId")]
		public Guid CustomCommandIdInternal
		{
			get { return customCommandId; }
			set { customCommandId = value; }
		}

		[XmlElement("settings", Namespace = "http://daldalio.com/adaxes")]
		public CustomCommandSettings CustomizedValueInternal
		{
			get { return settings; }
			// Null from the XML is replaced with default settings, so a missing element still
			// yields an object.
			set { settings = value ?? new CustomCommandSettings(); }
		}

		public override OperationType OperationType => OperationType.CustomCommand;

		/// <summary>
		/// The option-based overloads do nothing here; converting this operation needs the
		/// command's info, so callers must use the overloads that take it.
		/// </summary>
		public override OperationDtoBase ToDto(WebInterfaceConvertToDtoOptions options)
		{
			return null;
		}

		public override void FromDto(OperationDtoBase dto)
		{
		}

		/// <summary>
		/// Convert custom command operation to dto object.
		/// </summary>
		/// <returns>custom command operation dto.</returns>
		public CustomCommandOperationDto ToDto(AdmCustomCommandInfo customCommandInfo)
		{
			var result = new CustomCommandOperationDto();
			FillDtoCore(result);

			result.CustomCommandId = new Guid(this.CustomCommandId);
			// Settings is never null through its getter, so the first branch always runs.
			result.Settings = Settings != null ? Settings.ToDto(customCommandInfo) : new CustomCommandSettingsDto();
			// Fresh transfer objects never ask for a reset; only the editor sets this flag.
			result.ResetSettingsToDefault = false;

			// Describes the command itself from its info; a missing icon becomes 0.
			result.CustomCommandInfo = new CustomCommandDto(
				new Guid(customCommandInfo.Id),
				customCommandInfo.Name,
				customCommandInfo.DN,
				customCommandInfo.Description,
				customCommandInfo.Icon ?? 0,
				customCommandInfo.Disabled,
				customCommandInfo.Confirmation,
				customCommandInfo.GetObjectTypes(),
				ParameterDtoConverter.FromRawParameters(customCommandInfo.Parameters, true, ServiceContext.Instance)
			);

			return result;
		}

		/// <summary>
		/// Updates custom command operation with data from dto object.
		/// </summary>
		/// <param name="dto">custom command operation dto.</param>
		public void FromDto(CustomCommandOperationDto dto, AdmCustomCommandInfo commandInfo)
		{
			FromDtoCore(dto);

			if (dto.Settings != null)
				Settings.FromDto(dto.Settings, commandInfo);
		}
	}
}
