/*
 * Pairs a grid view component with an operation display mode; XmlSerializer ignores both enum
 * properties and writes them as numeric attributes through int proxy properties.
 */
using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	[Serializable]
	public class AdmWebUIOperationVisibilityGridViewCustomization : IAdmWebUIOperationVisibilityGridViewCustomization
	{
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor; it leaves both enums at their
		/// zero value.
		/// </summary>
		public AdmWebUIOperationVisibilityGridViewCustomization()
		{
		}

		public AdmWebUIOperationVisibilityGridViewCustomization(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent,
			ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode)
		{
			this.gridViewComponent = gridViewComponent;
			this.displayMode = displayMode;
		}


		ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent;
		[XmlIgnore]
		public ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent
		{
			get { return gridViewComponent; }
			set { gridViewComponent = value; }
		}

		ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM displayMode;
		[XmlIgnore]
		public ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM DisplayMode
		{
			get { return displayMode; }
			set { displayMode = value; }
		}

		/// <summary>
		/// Casts any int back without checking that it is a defined member, so unknown numbers
		/// round-trip unchanged.
		/// </summary>
		[XmlAttribute("gridViewComponent")]
		public int GridViewComponentInternal
		{
			get { return (int)gridViewComponent; }
			set { gridViewComponent = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)value; }
		}

		/// <summary>
		/// Works the same way for displayMode; both proxies write to the same fields the enum
		/// properties use.
		/// </summary>
		[XmlAttribute("displayMode")]
		public int DisplayModeInternal
		{
			get { return (int)displayMode; }
			set { displayMode = (ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM)value; }
		}
	}
}
