#nullable disable
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Settings for password change - set checkbox "Must change password at next logon"
	/// </summary>
	public class MustChangePasswordOptions
	{
		/// <summary>
		/// Whether checkbox "Must change password at next logon" is visible
		/// </summary>
		[XmlAttribute("isVisible")]
		public bool IsVisible
		{
			// Defaults to false when the attribute is missing from the XML.
			get { return this.isVisible; }
			set { this.isVisible = value; }
		}

		/// <summary>
		/// Whether checkbox "Must change password at next logon" is read-only
		/// </summary>
		[XmlAttribute("isReadOnly")]
		public bool IsReadOnly
		{
			get { return this.isReadOnly; }
			set { this.isReadOnly = value; }
		}

		/// <summary>
		/// Default value for checkbox "Must change password at next logon"
		/// </summary>
		[XmlAttribute("mustChangePasswordAtNextLogonDefaultValue")]
		public bool MustChangePasswordAtNextLogonDefaultValue
		{
			get { return this.mustChangePasswordAtNextLogonDefaultValue; }
			set { this.mustChangePasswordAtNextLogonDefaultValue = value; }
		}

		#region WebInterfaceConfiguration type in TypeScript

		public MustChangePasswordOptionsDto ToDto()
		{
			return new MustChangePasswordOptionsDto()
			{
				Visible = IsVisible,
				ReadOnly = IsReadOnly,
				DefaultValue = MustChangePasswordAtNextLogonDefaultValue
			};
		}

		/// <summary>
		/// Every field is overwritten from the DTO, including with false values.
		/// </summary>
		public void FromDto(MustChangePasswordOptionsDto dto)
		{
			IsVisible = dto.Visible;
			IsReadOnly = dto.ReadOnly;
			MustChangePasswordAtNextLogonDefaultValue = dto.DefaultValue;
		}

		#endregion WebInterfaceConfiguration type in TypeScript

		#region Fields

		private bool isVisible;
		private bool isReadOnly;
		private bool mustChangePasswordAtNextLogonDefaultValue;

		#endregion Fields
	}
}
