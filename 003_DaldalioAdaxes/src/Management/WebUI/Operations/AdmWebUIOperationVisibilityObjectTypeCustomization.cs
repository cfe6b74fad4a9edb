/*
 * Pairs an object type name with an operation display mode for XmlSerializer: the name is a string
 * attribute and the mode an int attribute written through DisplayModeInternal.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	[Serializable]
	public class AdmWebUIOperationVisibilityObjectTypeCustomization : IAdmWebUIOperationVisibilityObjectTypeCustomization
	{
		/// <summary>
		/// Needed by XmlSerializer; it leaves objectType null and displayMode at zero.
		/// </summary>
		public AdmWebUIOperationVisibilityObjectTypeCustomization()
		{
		}

		public AdmWebUIOperationVisibilityObjectTypeCustomization(string objectType,
			ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode)
		{
			this.objectType = objectType;
			this.displayMode = displayMode;
		}

		string objectType;
		[XmlAttribute("objectType")]
		public string ObjectType
		{
			get { return objectType; }
			set { objectType = value; }
		}

		ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;
		[XmlIgnore]
		public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode
		{
			get { return displayMode; }
			set { displayMode = value; }
		}

		/// <summary>
		/// Any int is cast back unchecked, so undefined numbers round-trip as they are.
		/// </summary>
		[XmlAttribute("displayMode")]
		public int DisplayModeInternal
		{
			get { return (int)displayMode; }
			set { displayMode = (ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM)value; }
		}
	}
}
