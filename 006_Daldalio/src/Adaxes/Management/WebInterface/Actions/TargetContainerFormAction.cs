/*
 * Serves as the base for form-driven actions that work on a target container, holding a location
 * selection and a form customization beside the fields ActionBase keeps. Each part sits in one
 * field, shown through an XmlIgnore getter and through an Internal property that XmlSerializer
 * uses. The Internal setters turn null into a new default instance. Unlike the target object
 * actions, it derives straight from ActionBase and adds no DTO mapping of its own.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Actions.Utils;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the abstract form action.
	/// </summary>
	public abstract class TargetContainerFormAction : ActionBase
	{
		private LocationSelection targetContainerSelection = new LocationSelection();
		private FormCustomization formCustomization = new FormCustomization();

		protected TargetContainerFormAction()
		{
		}

		protected TargetContainerFormAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
		}

		/// <summary>
		/// Gets the target container selection.
		/// </summary>
		[XmlIgnore]
		public LocationSelection TargetContainerSelection
		{
			get
			{
				return targetContainerSelection;
			}
		}

		/// <summary>
		/// Gets the form customization.
		/// </summary>
		[XmlIgnore]
		public FormCustomization FormCustomization
		{
			get
			{
				return formCustomization;
			}
		}

		/// <summary>
		/// Xml serialization purposes only.
		/// </summary>
		[XmlElement("targetContainerSelection", Namespace = AdaxesXml.NamespaceUri)]
		public LocationSelection TargetContainerSelectionInternal
		{
			get { return targetContainerSelection; }
			set { targetContainerSelection = value ?? new LocationSelection(); }
		}

		/// <summary>
		/// Xml serialization purposes only.
		/// </summary>
		[XmlElement("formCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public FormCustomization FormCustomizationInternal
		{
			get { return formCustomization; }
			set { formCustomization = value ?? new FormCustomization(); }
		}

		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			// After the null check rejects a missing list, the base containers go first, then the
			// container selection and the form customization.
			base.AddChildContainers(children);
			children.Add(targetContainerSelection);
			children.Add(formCustomization);
		}
	}
}
