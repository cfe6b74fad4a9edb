/*
 * Holds the settings for choosing the target web interface automatically at sign-in and maps them
 * to and from XML. The two enum settings are written as integer attributes through the Internal
 * properties, the error message as its own attribute, and the rules as a "rules" array of "add"
 * elements. The public enum properties and Rules are hidden from XML and read the same fields. The
 * rules collection is also reported as a child container after the base class's children.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.WebUISelection
{
	/// <summary>
	/// Settings of the automatic choice of the target Web interface at sign-in by rules. The XML
	/// form is the one the Web interface configuration writes (WebInterfaceSelectionSettingsAuto).
	/// </summary>
	[XmlRoot("targetWebUIAutoSelection", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUISignInTargetWebUIAutoSelection :
		AdmWebUIConfigurationSettingsContainer,
		IAdmWebUISignInTargetWebUIAutoSelection
	{
		private ADM_WEBUI_AUTOSELECTIONTYPE_ENUM autoSelectionType;
		private ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM whenAutoSelectionFails;
		private string autoSelectionErrorMessage;
		/// <summary>
		/// Starts as an empty collection, so Rules has a value before any XML is read; the
		/// RulesInternal setter may later replace this instance.
		/// </summary>
		private AdmWebUISignInTargetWebUISelectionRulesCollection rules = new AdmWebUISignInTargetWebUISelectionRulesCollection();

		/// <exclude />
		[XmlIgnore]
		public ADM_WEBUI_AUTOSELECTIONTYPE_ENUM AutoSelectionType
		{
			get { return this.autoSelectionType; }
			set { this.autoSelectionType = value; }
		}

		/// <exclude />
		[XmlIgnore]
		public IAdmWebUISignInTargetWebUISelectionRulesCollection Rules
		{
			// Returns the same object that RulesInternal serializes, so changes made through the
			// interface are what gets written out.
			get { return this.rules; }
		}

		/// <exclude />
		[XmlIgnore]
		public ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM WhenAutoSelectionFails
		{
			get { return this.whenAutoSelectionFails; }
			set { this.whenAutoSelectionFails = value; }
		}

		/// <exclude />
		[XmlAttribute("autoSelectionErrorMessage")]
		public string AutoSelectionErrorMessage
		{
			get { return this.autoSelectionErrorMessage; }
			set { this.autoSelectionErrorMessage = value; }
		}

		/// <exclude />
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			// The base children come first and the rules collection is added after them.
			base.AddChildContainers(children);

			children.Add(this.rules);
		}

		#region COM

		/// <exclude />
		[XmlArray("rules", Namespace = AdaxesXml.NamespaceUri)]
		[XmlArrayItem("add", Type = typeof(AdmWebUISignInTargetWebUISelectionRule))]
		public AdmWebUISignInTargetWebUISelectionRulesCollection RulesInternal
		{
			get { return this.rules; }
			// A missing rules element becomes an empty collection, so Rules is never null.
			set { this.rules = value ?? new AdmWebUISignInTargetWebUISelectionRulesCollection(); }
		}

		/// <exclude />
		[XmlAttribute("autoSelectionType")]
		public int AutoSelectionTypeInternal
		{
			// The attribute stores the enum as its underlying number, and the setter casts that
			// number straight back to the enum.
			get { return (int)this.autoSelectionType; }
			set { this.autoSelectionType = (ADM_WEBUI_AUTOSELECTIONTYPE_ENUM)value; }
		}

		/// <exclude />
		[XmlAttribute("whenAutoSelectionFails")]
		public int WhenAutoSelectionFailsInternal
		{
			get { return (int)this.whenAutoSelectionFails; }
			set { this.whenAutoSelectionFails = (ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM)value; }
		}

		#endregion
	}
}
