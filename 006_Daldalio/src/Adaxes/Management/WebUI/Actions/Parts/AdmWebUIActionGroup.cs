using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
    /// <summary>
    /// Represents
    /// an action group used in action compositions
    /// (WebUI.Actions.Parts.AdmWebUICompositeAction).
    /// </summary>
    /// <remarks>
    /// <para>
    /// An action group is an ordered collection
    /// (<see cref="Actions"/>)
    /// of <see cref="AdmWebUIAction">actions</see>
    /// that can be included in an
    /// <see cref="AdmWebUICompositeAction">action composition</see>.
    /// </para>
    /// <para>
    /// In addition, each action group can be marked
    /// as <see cref="Enabled">enabled</see> or not.
    /// It can also have a <see cref="DisplayName">display name</see>
    /// that will override the action name
    /// in the <a href="help/web_login/welcome.htm">Web Interface</a>.
    /// </para>
    /// <para>
    /// Note that action groups can be included
    /// only in action compositions,
    /// not in <see cref="AdmWebUIActionCollection">action collections</see>.
    /// </para>
    /// <para>
    /// For the overview of the action configuration system,
    /// see <a href="help/using_web_interface/action_config/action_config.htm">this topic</a>.
    /// </para>
    /// </remarks>
    public class AdmWebUIActionGroup :
        AdmWebUIConfigurationSettingsContainer,
        Interop.Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup
    {
        // Properties

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup.Enabled" />
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            // Getter.
            get { return enabled; }

            // Setter.
            set { enabled = value; }
        }
        private bool enabled;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup.DisplayName" />
        [XmlAttribute("displayName")]
        public string DisplayName
        {
            // Getter.
            get
            {
                return displayName;
            }

            // Setter.
            set
            {
                displayName = value;
            }
        }
        private string displayName;

        /// <inheritdoc cref="Interop.Adsi.Management.WebUI.Actions.IAdmWebUIActionGroup.Actions" />
        [XmlIgnore]
        public Interop.Adsi.Management.WebUI.Actions.IAdmWebUIActionCollection Actions
        {
            get { return actions; }
        }

        // Methods

        /// <summary>
        /// Adds child containers
        /// to the provided collection.
        /// </summary>
        /// <param name="children">
        /// The collection to be filled with child containers.
        /// </param>
        /// <remarks>
        /// This method adds the <see cref="Actions"/>
        /// to the provided collection.
        /// </remarks>
        protected override void AddChildContainers(IList<AdmWebUIConfigurationSettingsContainer> children)
        {
            // Rejecting null here means the base class and the actions collection are never asked
            // to fill a missing list.
            if (children == null)
            {
                throw new ArgumentNullException("children");
            }

            // The base containers go into the list before the actions collection, so a walk over
            // the children meets them first.
            base.AddChildContainers(children);

            // The actions collection is always a child, even when it is empty, so
            // post-deserialization work reaches every action in the group.
            children.Add(actions);
        }

        /// <summary>
        /// Data property used for serialization purpose only.
        /// </summary>
        /// <remarks>
        /// <note type="implementnotes">
        /// For serialization and deserialization purposes
        /// only. Not intended for direct use.
        /// </note>
        /// </remarks>
        [XmlArray("actions", Namespace = "http://daldalio.com/adaxes")]
        [XmlArrayItem("add")]
        public AdmWebUIActionHolder[] ActionsInternal
        {
            // Getter.
            get
            {
                // Each call builds a new holder array from the live collection, so editing the
                // returned array does not change the group.
                return actions.ToActionHolders();
            }

            // Setter.
            set
            {
                // Deserialization replaces the whole collection with the restored holders instead
                // of appending to the existing actions.
                actions.RestoreFromActionHolders(value);
            }
        }

        /// Internal storage for the
        /// actions collection.
        AdmWebUIActionCollection actions = new AdmWebUIActionCollection();
    }
}
