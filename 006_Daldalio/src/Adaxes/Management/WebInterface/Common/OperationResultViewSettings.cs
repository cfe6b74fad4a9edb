using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Settings of the view shown after an operation runs.
	/// </summary>
	public class OperationResultViewSettings
	{
		/// <summary>
		/// Does operation result view use custom text.
		/// </summary>
		[XmlAttribute("custom")]
		public bool Custom { get; set; }

		private ConfigurableText successText;
		/// <summary>
		/// Gets operation execution success text.
		/// </summary>
		[XmlElement("successText")]
		public ConfigurableText SuccessText
		{
			get
			{
				// Created lazily, so the null-conditional calls in ToDto always get a value.
				return successText ?? (successText = new ConfigurableText());
			}
			set
			{
				successText = value;
			}
		}

		private ConfigurableText approvalRequiredText;
		/// <summary>
		/// Gets operation execution success text to display in case the operation can be executed only after it is approved.
		/// </summary>
		[XmlElement("approvalRequiredText")]
		public ConfigurableText ApprovalRequiredText
		{
			get { return approvalRequiredText ?? (approvalRequiredText = new ConfigurableText()); }
			set { approvalRequiredText = value; }
		}

		public OperationResultViewSettingsDto ToDto()
		{
			return new OperationResultViewSettingsDto
					{
						Custom = Custom,
						SuccessText = SuccessText?.ToDto(),
						ApprovalRequiredText = ApprovalRequiredText?.ToDto(),
					};
		}

		public void FromDto(OperationResultViewSettingsDto dto)
		{
			Custom = dto.Custom;
			// A null text in the DTO keeps the current text rather than clearing it.
			if (dto.SuccessText != null)
			{
				SuccessText.FromDto(dto.SuccessText);
			}
			if (dto.ApprovalRequiredText != null)
			{
				ApprovalRequiredText.FromDto(dto.ApprovalRequiredText);
			}
		}
	}
}
