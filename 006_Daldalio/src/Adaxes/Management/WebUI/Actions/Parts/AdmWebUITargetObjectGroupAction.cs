using System;
using System.Xml.Serialization;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Specifies settings used to update the
	/// <see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetObjectGroupAction"/>
	/// object's properties.
	/// </summary>
	/// <remarks><para>
	/// See <seealso cref="AdmWebUITaskAction"/> for a description of the Ads Path syntax.
	/// Reserved Ads Paths declared in <see cref="AdmWebUIAction"/> are available for use
	/// in this element.
	/// </para><para>
	/// This element contains these child elements:
	/// </para><list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item><description>
	///  <see cref="AdmWebUITargetGroupSelection"/>
	/// </description><description>
	///  Specifies settings used to update the
	/// 	<see cref="Interop.Adsi.Management.WebUI.Actions.AdmWebUITargetGroupSelection"/>
	/// 	object's properties.
	/// </description></item>
	/// </list></remarks>
	public abstract class AdmWebUITargetObjectGroupAction : AdmWebUITargetObjectAction
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectGroupAction"/>
		/// class.
		/// </summary>
		protected AdmWebUITargetObjectGroupAction()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUITargetObjectGroupAction"/>
		/// class with the specified values.
		/// </summary>
		/// <param name="id">The GUID of the action.</param>
		/// <param name="displayName">The display name of the action.</param>
		/// <param name="description">A detailed description of the action.</param>
		/// <param name="confirmation">A confirmation alert that is displayed in the web UI.</param>
		/// <param name="enabled">
		///  Indicates whether the action can be applied to any of the objects and containers
		///  in the directory tree (if this setting is <c>true</c>) or to objects of a specific
		///  class only (if this setting is <c>false</c>).
		/// </param>
		/// <exception cref="ArgumentException">
		/// <para>
		/// <paramref name="id"/> equals <see cref="System.Guid.Empty"/>.
		/// </para>-or-<para>
		/// <paramref name="displayName"/> is <see langword="null"/>.
		/// </para>-or-<para>
		/// <paramref name="displayName"/> is an empty string ("").
		/// </para>
		/// </exception>
		protected AdmWebUITargetObjectGroupAction(
			Guid id,
			string displayName,
			string description,
			string confirmation,
			bool enabled
			)
			: base(id, displayName, description, confirmation, enabled)
		{}

		#endregion

		#region Serializable members

		/// <summary>
		/// Appends the group selection after the base object selection; the order follows the
		/// inheritance chain.
		/// </summary>
		protected override void AddChildContainers(System.Collections.Generic.IList<AdmWebUIConfigurationSettingsContainer> children)
		{
			if (children == null) throw new System.ArgumentNullException("children");

			base.AddChildContainers(children);

			children.Add(targetGroupSelection);
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Actions.IAdmWebUITargetGroupSelection TargetGroupSelection
		{
			get { return this.targetGroupSelection; }
		}

		[XmlElement("targetGroupSelection", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUITargetGroupSelection TargetGroupSelectionInternal
		{
			get { return this.targetGroupSelection; }
			// Null is replaced with a default selection, so the group selection always exists as a
			// child container.
			set { this.targetGroupSelection = value ?? new AdmWebUITargetGroupSelection(); }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private AdmWebUITargetGroupSelection targetGroupSelection
			= new AdmWebUITargetGroupSelection();

		#endregion
	}
}
