using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Actions.CustomizeOperation;
using Daldalio.Adaxes.Management.WebInterface.Common;

namespace Daldalio.Adaxes.Management.WebInterface.Actions
{
	/// <summary>
	/// Represents the abstract action that can be applied to a target object and container using a form.
	/// </summary>
	public abstract class TargetObjectContainerFormAction : TargetObjectContainerAction
	{
		/// <summary>
		/// Kept non-null so it can be added to the children without a check.
		/// </summary>
		private FormCustomization formCustomization = new FormCustomization();

		protected TargetObjectContainerFormAction()
		{
		}

		protected TargetObjectContainerFormAction(Guid id, string displayName, string description, string confirmation, bool enabled)
			: base(id, displayName, description, confirmation, enabled)
		{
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
		[XmlElement("formCustomization", Namespace = AdaxesXml.NamespaceUri)]
		public FormCustomization FormCustomizationInternal
		{
			get { return formCustomization; }
			set { formCustomization = value ?? new FormCustomization(); }
		}

		/// <summary>
		/// Adds the form customization after the object and container selections from the base
		/// classes.
		/// </summary>
		protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);
			children.Add(formCustomization);
		}
	}
}
