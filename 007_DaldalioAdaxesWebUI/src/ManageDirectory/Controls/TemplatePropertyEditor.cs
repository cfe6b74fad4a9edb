namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls {
    using System;
    using System.Collections.Generic;
    using System.Security.Permissions;
    using System.Web;
    using System.Web.UI;
    using Daldalio.Adaxes.Utils;
    using global::Resources;

    /// <summary>
    /// Represents a custom property editor with ability to combine property name and input controls into a single UI block. 
    /// This editor should be used with the <see cref="EditorFieldTemplatePropertyEditorFactory"/>
    /// </summary>
    /// <remarks>
    /// Properties editable within this editor are defined by 
    /// the <see cref="EditorFieldTemplatePropertyEditorFactory.EditableProperties"/> array.
    /// You must acces the appropriate property values through the <see cref="TemplatePropertyEditor.PropertiesInfoDictionary"/>
    /// property. If these standard property names keys like "{PropName}" are not enough you can specify the input control name 
    /// through the "EditorFieldName" key.
    /// </remarks> 
    [ParseChildren(true)]
    [PersistChildren(false)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class TemplatePropertyEditor : PropertyEditor
    {
        /// <summary>
        /// Keys for the Events handler list; any unique object works, so each event gets its own
        /// static instance and handlers are shared by key, not by event name.
        /// </summary>
        private static readonly object retrieveModificationsKey = new object();
        private static readonly object checkEditableControlsPresenceKey = new object();
        private ITemplate propertyNameTemplate;
        private ITemplate inputControlsTemplate;
        private Dictionary<string, Web.ManageDirectory.PropertyInfo> propertiesInfoDictionary;

        /// <summary>
        /// Occurs when the editor checks the presence of the embedded input controls.
        /// </summary>
        public event EventHandler<CheckEditableControlsPresenceEventArgs> CheckEditableControlsPresence
        {
            add { Events.AddHandler(checkEditableControlsPresenceKey, value); }
            remove { Events.RemoveHandler(checkEditableControlsPresenceKey, value); }
        }
        /// <summary>
        /// Occurs when the editor is beginning to retrieve the changes introduced by input control embedded into it.
        /// </summary>
        public event EventHandler<RetrieveModificationsEventArgs> RetrieveModifications
        {
            add { Events.AddHandler(retrieveModificationsKey, value); }
            remove { Events.RemoveHandler(retrieveModificationsKey, value); }
        }

        /// <summary>
        /// Returns a full list of properties for which a direct attribute is required within this editor.
        /// </summary>
        /// <value>The affected property names.</value>
        protected override IList<string> AffectedPropertyNames
        {
            // The editor asks the factory for exactly the properties listed in RequiredProperties,
            // so these two lists must stay the same.
            get { return RequiredProperties; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance of the editor has embedded any modificators.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if this instance contains modificators; otherwise, <see langword="false"/>.
        /// </value>
        protected override bool ContainsEditableControls
        {
            get
            {
                // The editor has no input controls of its own; whatever the template placed in it
                // reports its presence through the event, and with no handler the answer is false.
                CheckEditableControlsPresenceEventArgs args = new CheckEditableControlsPresenceEventArgs();
                OnCheckEditableControlsPresence(args);
                return args.ContainsEditableControls;
            }
        }
        /// <summary>
        /// Gets the dictionary of properties information passed to the <see cref="TemplatePropertyEditor"/>
        /// </summary>
        public IDictionary<string, Web.ManageDirectory.PropertyInfo> PropertiesInfoDictionary
        {
            get { return propertiesInfoDictionary; }
        }

        /// <summary>
        /// Gets the required properties names to be passed to the editor by the editor factory.
        /// </summary>
        /// <value>The list of the properties names.</value>
        [System.ComponentModel.TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter))]
        public string[] RequiredProperties
        {
            // Kept in view state so the list survives postbacks, where DataBind and
            // GetModifications read it again.
            get { return ViewStateAccessor.GetArrayValue<string>("RequiredProperties"); }
            set { ViewStateAccessor.SetArrayValue<string>("RequiredProperties", value); }
        }
        /// <summary>
        /// Gets or sets the property name template.
        /// </summary>
        /// <value>The property name template instance.</value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate PropertyNameTemplate
        {
            get { return propertyNameTemplate; }
            set { propertyNameTemplate = value; }
        }
        /// <summary>
        /// Gets or sets the input controls template.
        /// </summary>
        /// <value>The input controls template instance.</value>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate InputControlsTemplate
        {
            get { return inputControlsTemplate; }
            set { inputControlsTemplate = value; }
        }

        /// <summary>
        /// Sets the input control name set for this editor by the <see cref="EditorFieldTemplatePropertyEditorFactory"/>.
        /// To be used by the <see cref="EditorFieldTemplatePropertyEditorFactory"/> , not by the page developer.
        /// </summary>
        /// <param name="value">The input field name.</param>
        public void SetEditorFieldName(string value) {
            // Stored in view state next to RequiredProperties so template code can read the input
            // control name on later requests.
            ViewStateAccessor.SetValue<string>("EditorFieldName", value);
        }

        /// <summary>
        /// Raises the <see cref="E:CheckEditableControlsPresence"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnCheckEditableControlsPresence(CheckEditableControlsPresenceEventArgs args) {
            EventHandler<CheckEditableControlsPresenceEventArgs> handler = Events[checkEditableControlsPresenceKey] 
                as EventHandler<CheckEditableControlsPresenceEventArgs>;
            if (handler != null) {
                handler(this, args);
            }
        }
        /// <summary>
        /// Raises the <see cref="E:RetrieveModifications"/> event.
        /// </summary>
        /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnRetrieveModifications(RetrieveModificationsEventArgs args) {
            EventHandler<RetrieveModificationsEventArgs> handler = Events[retrieveModificationsKey] 
                as EventHandler<RetrieveModificationsEventArgs>;
            if (handler != null) {
                handler(this, args);
            }
        }
        /// <summary>
        /// Binds the editor's UI to the dictionary of source property values.
        /// </summary>
        /// <param name="data">The data to bind to.</param>
        protected override void DataBind(
            IDictionary<string, Web.ManageDirectory.PropertyInfo> data)
        {
            // A null dictionary is rejected here rather than failing later inside the loop.
            if (data == null) {
                throw new ArgumentNullException("data");
            }
            // Lookups from template bindings ignore case, so "{Mail}" and "{mail}" find the same
            // entry.
            propertiesInfoDictionary = new
                Dictionary<string, Web.ManageDirectory.PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            Web.ManageDirectory.PropertyInfo value;
            // Every required property must have been fetched; one missing name stops the whole
            // bind with an InvalidOperationException, not a partial dictionary.
            foreach (string name in RequiredProperties) {
                if (!data.TryGetValue(name, out value)) {
                    string message = ExceptionHelper.FormatMessage(
                    Strings.ErrorInfoPropertyNotFetchedTemplate, name);
                    throw new InvalidOperationException(message);
                }
                // Add throws on a name listed twice in RequiredProperties, including names that
                // differ only in case, because of the comparer.
                propertiesInfoDictionary.Add(name, value);
            }

            // The base DataBind runs only after the dictionary is filled, so template expressions
            // can read PropertiesInfoDictionary.
            DataBind();
        }
        /// <summary>
        /// When overridden in derived classes returns the modifications introduced by the editor's child controls.
        /// </summary>
        /// <returns>The modifications made by the editor's child controls.</returns>
        protected override Web.ManageDirectory.PropertyModification[] GetModifications() {
            // Handlers fill args.Modifications; with no handler the result is an empty array, not
            // null.
            RetrieveModificationsEventArgs args = new RetrieveModificationsEventArgs();
            OnRetrieveModifications(args);
            Web.ManageDirectory.PropertyModification[] result =
                new Web.ManageDirectory.PropertyModification[args.Modifications.Count];
            // Copied into a fixed array so the caller does not hold the event args' list.
            args.Modifications.CopyTo(result, 0);
            return result;
        }

        /// <summary>
        /// Populates the the editor's "property values" cell.
        /// </summary>
        protected override void PopulatePropertyValuesCell() {
            // With no input template the values cell stays empty.
            if (InputControlsTemplate != null) {
                InputControlsTemplate.InstantiateIn(PropertyValuesCell);
            }
        }

        /// <summary>
        /// Populates the cell within the editor's template that contains
        /// the layed-out editor's caption, description and other labels.
        /// </summary>
        protected override void PopulatePropertyNameCell() {
            // With no name template the standard caption and description layout from the base
            // class is used.
            if (PropertyNameTemplate == null) {
                base.PopulatePropertyNameCell();
                return;
            }

            PropertyNameTemplate.InstantiateIn(PropertyNameCell);
        }
    }
}
