/*
 * Holds Web Interface action settings: an action collection, an action-group collection and an
 * optional approvals-and-requests settings object. The interface properties are ignored by XML
 * serialization, and the Internal properties carry the same data to and from XML, with actions
 * round-tripped through holder arrays. Both collections are also added to the child-container
 * list.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;

namespace Daldalio.Adaxes.Management.WebUI
{
	/// <summary>
	/// Represents user item actions in the Web Interface.
	/// </summary>
	[XmlRoot("actionsSettings", Namespace = "http://daldalio.com/adaxes")]
	public class AdmWebUIActionsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIActionsSettings
	{
		/// <summary>
		/// Gets the actions collection.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IAdmWebUIActionCollection Actions
		{
			get { return actions; }
		}

		/// <summary>
		/// Gets the groups collection.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IAdmWebUIActionGroupCollection Groups
		{
			get { return groups; }
		}

		/// <summary>
		/// Gets or sets the My Approvals & Requests settings.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IAdmWebUIMyApprovalsRequestsSettings MyApprovalsRequestsSettings
		{
			// When nothing is stored, a new default object is returned without being kept, so
			// changes made to it are lost unless it is assigned back.
			get { return myApprovalsRequestsSettings ?? new AdmWebUIMyApprovalsRequestsSettings(); }
			// Any other implementation of the interface makes this cast throw
			// InvalidCastException, while null passes through.
			set { myApprovalsRequestsSettings = (AdmWebUIMyApprovalsRequestsSettings)value; }
		}

		protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}
			
			base.AddChildContainers(children);
			children.Add(actions);
			children.Add(groups);
		}

		private AdmWebUIActionCollection actions = new AdmWebUIActionCollection();
		private AdmWebUIActionGroupCollection groups = new AdmWebUIActionGroupCollection();
		private AdmWebUIMyApprovalsRequestsSettings myApprovalsRequestsSettings;
		private const string ns = "http://daldalio.com/adaxes";

		[XmlArray("actions", Namespace="http://daldalio.com/adaxes")]
		[XmlArrayItem("add")]
		public AdmWebUIActionHolder[] ActionsInternal
		{
			get { return actions.ToActionHolders(); }
			// Deserialization restores into the existing collection rather than replacing it.
			set { actions.RestoreFromActionHolders(value); }
		}

		[XmlArray("groups", Namespace="http://daldalio.com/adaxes")]
		[XmlArrayItem("add", Type=typeof(AdmWebUIActionGroup))]
		public AdmWebUIActionGroupCollection GroupsInternal
		{
			get { return groups; }
			set
			{
				// A null from the serializer is replaced by an empty collection, so Groups and
				// AddChildContainers never see null.
				groups = value ?? new AdmWebUIActionGroupCollection();
			}
		}
		
		[XmlElement("myApprovalsRequestsSettings", Namespace="http://daldalio.com/adaxes")]
		public AdmWebUIMyApprovalsRequestsSettings MyApprovalsRequestsSettingsInternal
		{
			get { return myApprovalsRequestsSettings; }
			set { myApprovalsRequestsSettings = value; }
		}
	}
}
