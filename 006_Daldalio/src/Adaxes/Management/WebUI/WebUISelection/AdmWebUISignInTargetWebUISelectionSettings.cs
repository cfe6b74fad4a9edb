/*
 * Holds the root settings for choosing a target Web interface at sign-in: a selection type plus
 * manual and automatic selection settings. Both selection objects are created with the instance
 * and never become null, because their XML setters replace null with a new default; the interface
 * properties expose them read-only. The selection type is stored as an enum and written to XML as
 * an integer attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.WebUISelection
{
	/// <exclude />
	[XmlRoot("targetWebUISelectionSettings", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUISignInTargetWebUISelectionSettings :
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUISignInTargetWebUISelectionSettings
	{
		private ADM_WEBUI_SELECTIONTYPE_ENUM selectionType;

		/// <exclude />
		[XmlIgnore]
		public ADM_WEBUI_SELECTIONTYPE_ENUM SelectionType
		{
			get { return this.selectionType; }
			set { this.selectionType = value; }
		}

		/// <exclude />
		[XmlElement("manualSelection", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUISignInTargetWebUIManualSelection ManualSelectionInternal
		{
			get { return this.manualSelection; }
			// Null is replaced with a new default, keeping ManualSelection non-null.
			set { this.manualSelection = value ?? new AdmWebUISignInTargetWebUIManualSelection();}
		}

		private AdmWebUISignInTargetWebUIManualSelection manualSelection = new AdmWebUISignInTargetWebUIManualSelection();

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUISignInTargetWebUIManualSelection ManualSelection
		{
			get { return this.manualSelection; }
		}

		/// <exclude />
		[XmlElement("autoSelection", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUISignInTargetWebUIAutoSelection AutoSelectionInternal
		{
			get { return this.autoSelection; }
			set { this.autoSelection = value ?? new AdmWebUISignInTargetWebUIAutoSelection(); }
		}

		private AdmWebUISignInTargetWebUIAutoSelection autoSelection = new AdmWebUISignInTargetWebUIAutoSelection();

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUISignInTargetWebUIAutoSelection AutoSelection
		{
			get { return this.autoSelection; }
		}

		/// <exclude />
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			// Both selection objects are registered as children, auto before manual, after the
			// base class's children.
			children.Add(autoSelection);
			children.Add(manualSelection);
		}

		#region COM

		/// <exclude />
		[XmlAttribute("selectionType")]
		public int SelectionTypeInternal
		{
			get { return (int)selectionType; }
			// The cast accepts any integer without checking it against the enum's members.
			set { selectionType = (ADM_WEBUI_SELECTIONTYPE_ENUM)value; }
		}

		#endregion
	}
}
