/*
 * Models a reset-password action as an XML-serializable object that carries two customization
 * parts, one for parameters and one for a custom message. Callers reach each part through a
 * read-only property typed as an interface. XmlSerializer reaches it through a concrete-typed
 * property whose setter replaces null with a new default, so neither part is ever null.
 * AddChildContainers reports both parts after the base's own children.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions
{
	[XmlRoot("resetPassword", Namespace = "http://daldalio.example/adaxes")]
	public class AdmWebUIResetPasswordAction : AdmWebUITargetObjectAction, IAdmWebUIResetPasswordAction, IAdmWebUIAction
	{
		[XmlIgnore]
		public IAdmWebUIResetPasswordSettingsCustomization ParametersCustomization => parametersCustomization;

		[XmlIgnore]
		public IAdmWebUICustomMessageCustomization CustomMessageCustomization => customMessageCustomization;

		[XmlIgnore]
		public override ADM_WEBUI_ACTION_TYPE_ENUM ActionType => ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_RESET_PASSWORD;

		/// <summary>
		/// XmlSerializer reads and writes this property. A missing element leaves the field's
		/// initial default, and an explicit null is swapped for a new default part.
		/// </summary>
		[XmlElement("parametersCustomization", Namespace = "http://daldalio.example/adaxes")]
		public AdmWebUIResetPasswordSettingsCustomization ParametersCustomizationInternal
		{
			get
			{
				return parametersCustomization;
			}
			set
			{
				parametersCustomization = value ?? new AdmWebUIResetPasswordSettingsCustomization();
			}
		}

		private AdmWebUIResetPasswordSettingsCustomization parametersCustomization = new AdmWebUIResetPasswordSettingsCustomization();

		[XmlElement("customMessageCustomization", Namespace = "http://daldalio.example/adaxes")]
		public AdmWebUICustomMessageCustomization CustomMessageCustomizationInternal
		{
			get
			{
				return customMessageCustomization;
			}
			set
			{
				customMessageCustomization = value ?? new AdmWebUICustomMessageCustomization();
			}
		}

		private AdmWebUICustomMessageCustomization customMessageCustomization = new AdmWebUICustomMessageCustomization();

		public AdmWebUIResetPasswordAction()
		{
		}

		public AdmWebUIResetPasswordAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		/// <summary>
		/// A null list is rejected before anything is added. The resulting order is the base's
		/// children, then the parameters part, then the custom message part.
		/// </summary>
		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			base.AddChildContainers(children);
			children.Add((AdmWebUIConfigurationSettingsContainer)parametersCustomization);
			children.Add((AdmWebUIConfigurationSettingsContainer)customMessageCustomization);
		}
	}
}
