/*
 * Models a view-object action stored as a viewObject element. The object type and a wizard flag
 * are attributes, and one view customization part is a child element. The part is exposed to
 * callers through an interface and to XmlSerializer through a concrete-typed property. It is also
 * reported as a child container after the base's own children.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	[XmlRoot("viewObject", Namespace = "http://daldalio.example/adaxes")]
	public class AdmWebUIViewObjectAction : AdmWebUITargetObjectAction, IAdmWebUIViewObjectAction, IAdmWebUIAction
	{
		[XmlIgnore]
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT;

		[XmlAttribute("objectType")]
		public string ObjectType
		{
			get
			{
				return objectType;
			}
			set
			{
				objectType = value;
			}
		}

		private string objectType;

		[XmlIgnore]
		public IAdmWebUIViewCustomization ViewCustomization => viewCustomization;

		[XmlAttribute("isViewInWizard")]
		public bool IsViewInWizard
		{
			get
			{
				return isViewInWizard;
			}
			set
			{
				isViewInWizard = value;
			}
		}

		private bool isViewInWizard;

		[XmlElement("viewCustomization", Namespace = "http://daldalio.example/adaxes")]
		public AdmWebUIViewCustomization ViewCustomizationInternal
		{
			get
			{
				return viewCustomization;
			}
			set
			{
				// A null from the serializer becomes a new default part, which keeps
				// ViewCustomization non-null.
				viewCustomization = value ?? new AdmWebUIViewCustomization();
			}
		}

		private AdmWebUIViewCustomization viewCustomization = new AdmWebUIViewCustomization();

		public AdmWebUIViewObjectAction()
		{
		}

		public AdmWebUIViewObjectAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		/// <summary>
		/// A null list is rejected first. Base children come first, then the view customization.
		/// </summary>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add((AdmWebUIConfigurationSettingsContainer)viewCustomization);
		}
	}
}
