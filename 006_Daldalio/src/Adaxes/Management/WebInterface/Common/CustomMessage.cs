/*
 * Holds an on/off flag and text for a custom message, serialized as the XML attributes "enabled"
 * and "text". It copies both values to and from a CustomMessageDto.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	public class CustomMessage
	{
		private bool enabled;
		private string text;

		#region Properties

		[XmlAttribute("enabled")]
		public bool Enabled
		{
			get => enabled;
			set => enabled = value;
		}

		[XmlAttribute("text")]
		public string Text
		{
			get => text;
			set => text = value;
		}
		#endregion

		public CustomMessageDto ToDto()
		{
			return new CustomMessageDto
			{
				Enabled = this.Enabled,
				Text = this.Text
			};
		}

		/// <summary>
		/// Overwrites both fields; passing a null dto throws NullReferenceException.
		/// </summary>
		public void FromDto(CustomMessageDto dto)
		{
			this.Enabled = dto.Enabled;
			this.Text = dto.Text;
		}
	}
}
