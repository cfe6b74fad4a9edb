#nullable disable
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Represents settings of Membership Type settings. 
	/// </summary>
	public class MembershipTypeSettings
	{
		#region Constructor

		/// <summary>
		/// <seealso cref="MembershipTypeSettings"></seealso>
		/// </summary>
		public MembershipTypeSettings()
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="MembershipTypeSettings"/> class.
		/// </summary>
		/// <param name="isVisible">Determines whether Membership Type combobox should be visible (true) or not (false)</param>
		/// <param name="isReadOnly">Determines whether Membership Type combobox should be read-only (true) or not (false)</param>
		/// <param name="defaultValue">Sets default value for Membership Type combobox</param>
		public MembershipTypeSettings(bool isVisible, bool isReadOnly, ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue)
		{
			// With the parameterless constructor, both flags default to false and defaultValue is
			// the enum's zero value.
			this.isVisible = isVisible;
			this.isReadOnly = isReadOnly;
			this.defaultValue = defaultValue;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Determines whether Membership Type combobox should be visible (true) or not (false)
		/// </summary>
		[XmlAttribute("isVisible")]
		public bool IsVisible
		{
			get { return this.isVisible; }
			set { this.isVisible = value; }
		}

		/// <summary>
		/// Determines whether Membership Type combobox should be read-only (true) or not (false)
		/// </summary>
		[XmlAttribute("isReadOnly")]
		public bool IsReadOnly
		{
			get { return this.isReadOnly; }
			set { this.isReadOnly = value; }
		}

		/// <summary>
		/// Sets default value for Membership Type combobox
		/// </summary>
		[XmlIgnore]
		public ADM_GROUPMEMBERSHIPTYPE_ENUM DefaultValue
		{
			// Not serialized directly; the XML holds the number through DefaultValueInternal.
			get { return this.defaultValue; }
			set { this.defaultValue = value; }
		}

		/// <summary>
		/// Sets default value for Membership Type combobox
		/// </summary>
		[XmlAttribute("defaultValue")]
		public int DefaultValueInternal
		{
			// Stored in XML as the enum's underlying integer, so renumbering enum members would
			// change how existing files are read.
			get
			{
				return (int) this.defaultValue;
			}
			set
			{
				// The cast does no range check, so an integer with no named member is kept as it
				// is.
				this.defaultValue = (ADM_GROUPMEMBERSHIPTYPE_ENUM) value;
			}
		}
		#region WebInterfaceConfiguration type in TypeScript

		public MembershipTypeSettingsDto ToDto()
		{
			return new MembershipTypeSettingsDto()
			{
				Visible = IsVisible,
				ReadOnly = IsReadOnly,
				DefaultValue = DefaultValue
			};
		}

		/// <summary>
		/// Every field is overwritten from the DTO; there is no partial update.
		/// </summary>
		public void FromDto(MembershipTypeSettingsDto dto)
		{
			IsReadOnly = dto.ReadOnly;
			IsVisible = dto.Visible;
			DefaultValue = dto.DefaultValue;
		}

		#endregion WebInterfaceConfiguration type in TypeScript

		#endregion Properties

		#region Fields

		private bool isVisible;
		private bool isReadOnly;
		private ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue;

		#endregion Fields
	}
}
