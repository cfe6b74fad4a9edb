using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.UI;
using Resources;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.ValueProcessors;
using Daldalio.Adaxes.Web.Utils;
using Panel = System.Web.UI.WebControls.Panel;
using Image = System.Web.UI.WebControls.Image;
using HyperLink = System.Web.UI.WebControls.HyperLink;
using UpdatePanel = Daldalio.Adaxes.Web.UI.Common.Controls.UpdatePanel;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    /// <summary>
    ///   This form view allows to edit properties for a directory object.
    /// </summary>
    [
        ParseChildren(true),
        ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/DirectoryObjectFormView.js"),
        RequiredScript(typeof(CueTextExtender))
    ]
    [ClientScriptComponentType("Daldalio.Adaxes.DirectoryObjectFormView")]
    public partial class DirectoryObjectFormView
        : ViewScriptControlBase, INamingContainer, DirectoryObjectFormViewPresenter._IDirectoryObjectFormView
    {
        #region Constants

        ///<summary>
        ///Specifies the default CSS class name.
        ///</summary>
        private const string defaultCssClass = "directoryObjectForm";

        /// <summary>
        /// Specifies the CSS class of the navigation links panel.
        /// </summary>
        private const string navigationLinksPanelCssClass = "directoryObjectForm-navLinks";

        /// <summary>
        /// Specifies the CSS class of the panel with trigger of the collapsible 
        /// extender for the hidden by default sections.
        /// </summary>
        private const string specifyMoreTriggerPanelCssClass = "directoryObjectForm-specifyMoreTrigger";

        /// <summary>
        /// Specifies the CSS class of the panel that contains the hidden by default sections.
        /// </summary>
        private const string hiddenByDefaultSectionsPanelCssClass = "directoryObjectForm-hiddenByDefaultSections";

        /// <summary>
        /// Specifies the CSS class of the panel that contains editors for properties that may impact to 
        /// values of other properties.
        /// </summary>
        private const string invisiblePropertiesPanelCssClass = "directoryObjectForm-invisibleProps";
        #endregion

        #region Fields

        /// <summary>
        /// Both keys are plain object instances, so each event's handlers in the Events list are
        /// matched by reference only and cannot collide with keys that other controls use.
        /// </summary>
        private static readonly object saveKey = new object();
        private static readonly object cancelledKey = new object();

        private BoundDirectoryObjectInfo targetObject;
        private ReadOnlyCollection<DirectoryObjectInfo> targetObjects;
        private DirectoryObjectSectionCollection alwaysVisibleSections;
        private DirectoryObjectSectionCollection hiddenByDefaultSections;
        private UpdatePanel sectionsUpdatePanel;
        private LoadingPanel updateSectionsLoadingPanel;
        private Panel navigationLinksPanel;
        private DirectoryObjectSectionNavigationMenu navigationMenu;
        private SectionContainerPanel alwaysVisibleSectionsPanel;
        private SectionContainerPanel hiddenByDefaultSectionsPanel;
        private Panel specifyMoreContainerPanel;
        private CollapsiblePanelExtender specifyMoreCollapsibleExtender;
        private Panel footerPanel;
        private Button saveButton;
        private Button cancelButton;
        private FormSubmitComponent formSubmitComponent;

        private ValueEditContext valueEditContext;
        private InvisiblePropertyEditorsPanel invisiblePropertiesPanel;

        /// <summary>
        /// Keys ignore case because directory attribute names are not case-sensitive, so
        /// "userAccountControl" and "useraccountcontrol" count as one entry.
        /// </summary>
        private readonly Dictionary<string, object> initialModifications
            = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> ignoreValueGenerationProperties
            = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, PropertySchemaInfo> customPropertyDefinitions
            = new Dictionary<string, PropertySchemaInfo>(StringComparer.OrdinalIgnoreCase);
        #endregion

        #region Properties

        #region Server Side Properties

        /// <inheritdoc/>
        public BoundDirectoryObjectInfo TargetObject
        {
            // The bound object is resolved lazily from the target list. Binding happens only on
            // first read, and the result is cached in targetObject.
            get
            {
                // An explicitly set targetObject always wins over targetObjects. With an empty or
                // null list, the getter returns null and binds nothing.
                if (targetObject == null && targetObjects != null && targetObjects.Count > 0)
                {
                    COMException comException = null;
                    IHttpContext httpContext = HttpContextImpl.GetCurrent(Context);
                    // The loop tries each object in order and stops at the first one that is
                    // already bound or that binds without error. The objects after it are never
                    // touched.
                    for (int i = 0; i < targetObjects.Count; i++)
                    {
                        DirectoryObjectInfo dObj = targetObjects[i];
                        BoundDirectoryObjectInfo bdObj = dObj as BoundDirectoryObjectInfo;
                        if (bdObj != null)
                        {
                            targetObject = bdObj;
                            comException = null;
                            break;
                        }

                        try
                        {
                            // Binding goes to the directory through the current HTTP context with
                            // default authentication, so it can fail per object with a
                            // COMException.
                            IAdmTop admObj = AdmObjectFactory.GetObject<IAdmTop>
                                (dObj.Path, httpContext, default(ADS_AUTHENTICATION_ENUM));

                            targetObject = new BoundDirectoryObjectInfo(admObj);

                            // Clearing the stored error here means a later success discards errors
                            // from earlier objects. The getter throws only when no object could be
                            // bound.
                            comException = null;
                        }
                        catch (COMException e)
                        {
                            // Only the first failure is kept. If every object fails, the caller
                            // sees the error from the first object, not the last.
                            if (comException == null)
                            {
                                comException = e;
                            }
                            continue;
                        }

                        break;
                    }

                    if (comException != null)
                    {
                        // When this throws, targetObject stays null. The next read retries binding
                        // from the start instead of returning a cached failure.
                        throw comException;
                    }
                }

                return targetObject;
            }
            set
            {
                // Null is rejected so that a set value always bypasses the lazy binding in the
                // getter.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                targetObject = value;
            }
        }

        /// <summary>
        /// Gets the sections that are always displayed in the form.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DirectoryObjectSectionCollection AlwaysVisibleSections
        {
            get
            {
                // The section collections are created in CreateChildControls, so reading them
                // before the child controls exist would return null.
                EnsureChildControls();
                return alwaysVisibleSections;
            }
        }

        /// <summary>
        /// Gets the sections that are collapsed by default.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public DirectoryObjectSectionCollection HiddenByDefaultSections
        {
            get
            {
                EnsureChildControls();
                return hiddenByDefaultSections;
            }
        }
        #endregion

        /// <inheritdoc/>
        public event EventHandler<DirectoryObjectFormViewSaveEventArgs> Save
        {
            add { Events.AddHandler(saveKey, value); }
            remove { Events.RemoveHandler(saveKey, value); }
        }

        /// <inheritdoc/>
        public event EventHandler Cancelled
        {
            add { Events.AddHandler(cancelledKey, value); }
            remove { Events.RemoveHandler(cancelledKey, value); }
        }

        /// <summary>
        /// Gets or sets the path to a web page that will be redirected to 
        /// if the cancel button is clicked.
        /// </summary>
        [DefaultValue("")]
        [UrlProperty]
        public string CancelUrl
        {
            get
            {
                EnsureChildControls();
                // The cancel URL lives on the submit component rather than in this control, so it
                // is lost if the child controls are recreated before it is set again.
                return formSubmitComponent.CancelButtonUrl;
            }
            set
            {
                EnsureChildControls();
                formSubmitComponent.CancelButtonUrl = value;
            }
        }

        /// <summary>
        /// Gets the control initial modifications to the target directory object.
        /// </summary>
        public IDictionary<string, object> InitialModifications
        {
            get { return initialModifications; }
        }

        /// <inheritdoc/>
        public ReadOnlyCollection<DirectoryObjectInfo> TargetObjects
        {
            // With no list set, a single-item list is built from targetObject, or an empty list if
            // there is none. It is cached, so a targetObject assigned later will not show up here.
            get
            {
                if (targetObjects == null)
                {
                    if (targetObject != null)
                    {
                        // Any later SetTargetObjects call replaces this cached list.
                        targetObjects = new ReadOnlyCollection<DirectoryObjectInfo>
                            (new DirectoryObjectInfo[] { targetObject });
                    }
                    else
                    {
                        targetObjects = new ReadOnlyCollection<DirectoryObjectInfo>(new DirectoryObjectInfo[0]);
                    }
                }

                return targetObjects;
            }
        }

        /// <inheritdoc/>
        public bool SkipAccessControlChecks
        {
            // The setting is kept in view state so it survives postbacks. It is false unless set.
            get { return ViewStateAccessor.GetValue("SkipAccessControlChecks", false); }
            set { ViewStateAccessor.SetValue("SkipAccessControlChecks", value); }
        }

        #region IDirectoryObjectFormView Members

        bool IDirectoryObjectFormView.GenerateValuesOnLoad
        {
            get { return GenerateValuesOnLoad; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether property values of the rendered form should
        /// be automatically generated on server side when the page is initially loaded.
        /// <see cref="GenerateValuesOnLoad"/> must be set to false to use this functionality.
        /// </summary>
        /// <remarks>
        /// The default value is <see langword="false"/>.
        /// </remarks>
        [DefaultValue(false)]
        public bool GenerateValuesOnServerSide
        {
            get { return ViewStateAccessor.GetValue("GenerateValuesOnServerSide", false); }
            set { ViewStateAccessor.SetValue("GenerateValuesOnServerSide", value); }
        }

        IDirectoryObjectSectionCollection IDirectoryObjectFormView.AlwaysVisibleSections
        {
            get { return AlwaysVisibleSections; }
        }

        IDirectoryObjectSectionCollection IDirectoryObjectFormView.HiddenByDefaultSections
        {
            get { return HiddenByDefaultSections; }
        }

        IButton IDirectoryObjectFormView.SaveButton
        {
            get { return saveButton; }
        }

        /// <summary>
        ///   Adds the list of required properties.
        /// </summary>
        /// <param name="requiredProperties">Hashset of required properties.</param>
        public void AddRequiredProperties(HashSet<string> requiredProperties)
        {
            ((DirectoryObjectFormViewPresenter)Presenter).AddRequiredProperties(requiredProperties);
        }

        /// <remarks/>
        void IDirectoryObjectFormView.Configure(DirectoryObjectFormViewElement configurationElement)
        {
            Configure(configurationElement);
        }

        /// <summary>
        /// Reloads the displayed object data.
        /// </summary>
        public void ReloadData()
        {
            ((DirectoryObjectFormViewPresenter)Presenter).ReloadData();
        }

        /// <inheritdoc/>
        public IDictionary<string, PropertyModification> GetModifications()
        {
            return ((DirectoryObjectFormViewPresenter)Presenter).GetModifications();
        }

        string IDirectoryObjectFormView.CollapsedText
        {
            get
            {
                EnsureChildControls();
                return specifyMoreCollapsibleExtender.CollapsedText;
            }
            set
            {
                EnsureChildControls();
                specifyMoreCollapsibleExtender.CollapsedText = value;
            }
        }

        string IDirectoryObjectFormView.ExpandedText
        {
            get
            {
                EnsureChildControls();
                return specifyMoreCollapsibleExtender.ExpandedText;
            }
            set
            {
                EnsureChildControls();
                specifyMoreCollapsibleExtender.ExpandedText = value;
            }
        }


        /// <summary>
        /// Gets collection properties for that values should not be automatically generated on server side 
        /// when the page is initially loaded or after end user has submitted a form.
        /// </summary>
        public HashSet<string> IgnoreValueGenerationProperties
        {
            get { return ignoreValueGenerationProperties; }
        }

        /// <summary>
        /// Gets collection of custom property schema information for properties
        /// that values are not editable in the current form view.
        /// </summary>
        public IDictionary<string, PropertySchemaInfo> CustomPropertyDefinitions
        {
            get { return customPropertyDefinitions; }
        }
        #endregion

        #region IDirectoryObjectFormViewPresenter._IDirectoryObjectFormView members

        /// <summary>
        /// Enables or disables automatic generation of empty values that must be automatically generated.
        /// </summary>
        /// <remarks>
        /// This property shoul be used by the presenter only!
        /// </remarks>
        bool DirectoryObjectFormViewPresenter._IDirectoryObjectFormView.ValueAutoGenerationEnabled
        {
            get { return ValueAutoGenerationEnabled; }
            set { ValueAutoGenerationEnabled = value; }
        }

        /// <summary>
        /// Gets collection of editors for invisible properties.
        /// </summary>
        IInvisiblePropertyEditorCollection DirectoryObjectFormViewPresenter._IDirectoryObjectFormView.InvisiblePropertyEditors
        {
            get { return InvisiblePropertyEditors; }
        }

        void DirectoryObjectFormViewPresenter._IDirectoryObjectFormView.OnSave(DirectoryObjectFormViewSaveEventArgs args)
        {
            OnSave(args);
        }
        #endregion

        #region Client Side Properties
        /// <summary>
        /// Specifies the CSS class of the cancel button.
        /// </summary>
        [DefaultValue("")]
        public string CancelButtonCssClass
        {
            get
            {
                EnsureChildControls();
                return cancelButton.CssClass;
            }
            set
            {
                EnsureChildControls();
                cancelButton.CssClass = value;
            }
        }

        /// <summary>
        /// Gets or sets the contents of the confirmation message that will be shown 
        /// when the save button has been clicked.
        /// </summary>
        [Localizable(true)]
        public string Confirmation
        {
            get
            {
                EnsureChildControls();
                return saveButton.Confirmation;
            }
            set
            {
                EnsureChildControls();
                saveButton.Confirmation = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the navigation links to section 
        /// should be displayed.
        /// </summary>
        /// <remarks>
        /// The default value is <see langword="false"/>.
        /// </remarks>
        [DefaultValue(false)]
        public bool DisplayNavigationLinks
        {
            get
            {
                EnsureChildControls();
                return navigationLinksPanel.Visible;
            }
            set
            {
                EnsureChildControls();
                navigationLinksPanel.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether property values of the rendered form should
        /// be automatically generated on client side when the page is initially loaded.
        /// </summary>
        /// <remarks>
        /// The default value is <see langword="false"/>.
        /// </remarks>
        [DefaultValue(false)]
        public bool GenerateValuesOnLoad
        {
            get { return ViewStateAccessor.GetValue<bool>("GenerateValuesOnLoad", false); }
            set { ViewStateAccessor.SetValue<bool>("GenerateValuesOnLoad", value); }
        }

        /// <summary>
        /// Specifies the CSS class of the “Save” button.
        /// </summary>
        [DefaultValue("")]
        public string SaveButtonCssClass
        {
            get
            {
                EnsureChildControls();
                return saveButton.CssClass;
            }
            set
            {
                EnsureChildControls();
                saveButton.CssClass = value;
            }
        }

        /// <summary>
        /// Specifies whether the “Save” button is enabled.
        /// </summary>
        [DefaultValue(true)]
        public bool SaveButtonEnabled
        {
            get
            {
                EnsureChildControls();
                return saveButton.Enabled;
            }
            set
            {
                EnsureChildControls();
                saveButton.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the text shown within the Save button.
        /// </summary>
        [Localizable(true)]
        [DefaultValue("")]
        public string SaveButtonText
        {
            get
            {
                EnsureChildControls();
                return saveButton.Text;
            }
            set
            {
                EnsureChildControls();
                saveButton.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the text to display on the API loading panel within the FormSubmitComponent when the Save button is pressed.
        /// </summary>
        [Localizable(true)]
        [DefaultValue("")]
        public string FormSubmitComponentLoadingPanelSubmitText
        {
            get
            {
                EnsureChildControls();
                return formSubmitComponent.LoadingPanelSubmitText;
            }
            set
            {
                EnsureChildControls();
                formSubmitComponent.LoadingPanelSubmitText = value;
            }
        }

        /// <summary>
        /// Specifies the name of the validation group that the Save button belongs to.
        /// </summary>
        /// <remarks>
        /// If ValidatorValidationGroup is set to a non-empty string, Save button validation will 
        /// only occur on Validators with a matching ValidationGroup.
        /// </remarks>
        [DefaultValue("")]
        [ClientPropertyName("validatorValidationGroup")]
        [ClientProperty]
        public string ValidatorValidationGroup
        {
            get
            {
                EnsureChildControls();
                return saveButton.ValidationGroup;
            }
            set
            {
                EnsureChildControls();
                saveButton.ValidationGroup = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the footer is visible.
        /// </summary>
        [DefaultValue(true)]
        public bool DisplayFooter
        {
            get
            {
                EnsureChildControls();
                return footerPanel.Visible;
            }
            set
            {
                EnsureChildControls();
                footerPanel.Visible = value;
            }
        }
        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets or sets value indicating whether automatic value generation must be enabled.
        /// The property also resets automatic generation status on the client-side.
        /// </summary>
        public bool ValueAutoGenerationEnabled
        {
            // Generation is on by default. The value is kept in view state, so a presenter's
            // change persists across postbacks and is sent to the client in BuildScriptDescriptor.
            get { return ViewStateAccessor.GetValue("ValueAutoGenerationEnabled", true); }

            // private setter so external code interested in value generation status must call
            // DirectoryObjectFormViewPresenter._IDirectoryObjectFormView.ValueAutoGenerationEnabled
            private set { ViewStateAccessor.SetValue("ValueAutoGenerationEnabled", value); }
        }

        /// <summary>
        /// Gets collection of editors for invisible properties.
        /// </summary>
        protected IInvisiblePropertyEditorCollection InvisiblePropertyEditors
        {
            get
            {
                EnsureChildControls();

                // The cast holds because InvisiblePropertyEditorsPanel creates its Controls as an
                // InvisiblePropertyEditorCollection.
                return (IInvisiblePropertyEditorCollection)invisiblePropertiesPanel.Controls;
            }
        }

        /// <inheritdoc/>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
        #endregion

        internal ValueEditContext ValueEditContext
        {
            get
            {
                if (valueEditContext == null)
                {
                    // The context is built once from TargetObject, so reading it can trigger
                    // directory binding and throw a COMException. Later changes to the target are
                    // not reflected.
                    valueEditContext = new ValueEditContext(TargetObject);
                }
                return valueEditContext;
            }
        }

        #endregion

        public void Configure(DirectoryObjectFormViewElement configElement)
        {
            // do not apply any customization - configuration element usually is null in very old Adaxes installations
            if (configElement == null)
            {
                return;
            }

            // ensure ASP.NET created server side controls
            EnsureChildControls();

            DirectoryObjectSection section;
            // Sections are added in configuration order. A section's HiddenByDefault flag decides
            // which collection it joins.
            foreach (DirectoryObjectSectionElement se in configElement.Sections)
            {
                section = CreateSection(se);
                // Element types that CreateSection does not recognize are skipped without error.
                if (section != null)
                {
                    if (se.HiddenByDefault)
                    {
                        hiddenByDefaultSections.Add(section);
                    }
                    else
                    {
                        alwaysVisibleSections.Add(section);
                    }

                    // The section is configured after it is added to its collection, so it is
                    // already in the control tree at that point.
                    section.Configure(se, null);
                }
            }


            DisplayNavigationLinks = configElement.DisplaySectionNavigationLinks;
        }

        public ReadOnlyCollection<DirectoryObjectSection> GetAllSections()
        {
            EnsureChildControls();

            // Always-visible sections come first, then hidden ones. The navigation menu relies on
            // this order.
            List<DirectoryObjectSection> sections = new List<DirectoryObjectSection>
                (alwaysVisibleSections.Count + hiddenByDefaultSections.Count);
            foreach (DirectoryObjectSection s in alwaysVisibleSections)
            {
                sections.Add(s);
            }
            foreach (DirectoryObjectSection s in hiddenByDefaultSections)
            {
                sections.Add(s);
            }

            return sections.AsReadOnly();
        }

        /// <summary>
        /// Sets target objects for the control.
        /// </summary>
        /// <param name="directoryObjects">Directory object to display a form for.</param>
        public void SetTargetObjects(IList<DirectoryObjectInfo> directoryObjects)
        {
            if (directoryObjects == null)
            {
                throw new ArgumentNullException("directoryObjects");
            }

            // The list is wrapped, not copied, so later changes to the caller's list show through.
            // Any cached bound object is kept and still takes precedence in TargetObject.
            targetObjects = new ReadOnlyCollection<DirectoryObjectInfo>(directoryObjects);
        }

        #region Protected Methods

        /// <inheritdoc/>
        protected override void CreateChildControls()
        {
            // loading panel shown while the sections are being updated
            updateSectionsLoadingPanel = new LoadingPanel();
            // The loading panel's ID must be set before its extender refers to it through
            // TargetControlID.
            updateSectionsLoadingPanel.ID = "USectionsLoadingPnl";
            Controls.Add(updateSectionsLoadingPanel);
            // The panel starts hidden on the client and is shown only while sections are being
            // updated.
            updateSectionsLoadingPanel.ClientVisible = false;
            updateSectionsLoadingPanel.CssClass = "loadingPanel";

            AlwaysVisibleControlExtender loadingPanelExtender = new AlwaysVisibleControlExtender();
            loadingPanelExtender.ID = "USectionsLoadingPnlEx";
            Controls.Add(loadingPanelExtender);
            loadingPanelExtender.TargetControlID = updateSectionsLoadingPanel.ID;
            loadingPanelExtender.HorizontalPosition = HorizontalPosition.Center;
            loadingPanelExtender.VerticalPosition = VerticalPosition.Top;

            // update panel with all sections
            sectionsUpdatePanel = new UpdatePanel();
            Controls.Add(sectionsUpdatePanel);
            sectionsUpdatePanel.ID = "SectionsUPnl";
            Control sectionsContainer = sectionsUpdatePanel.ContentTemplateContainer;
            // This anchor is the target for in-page links to the top of the form.
            sectionsContainer.Controls.Add(new LiteralControl("<a name=\"top\"></a>"));

            // navigation links
            navigationLinksPanel = new Panel();
            sectionsContainer.Controls.Add(navigationLinksPanel);
            navigationLinksPanel.CssClass = navigationLinksPanelCssClass + " clear";
            // Navigation links are hidden until DisplayNavigationLinks or the configuration turns
            // them on.
            navigationLinksPanel.Visible = false;

            navigationMenu = new DirectoryObjectSectionNavigationMenu();
            navigationLinksPanel.Controls.Add(navigationMenu);

            // always visible sections
            alwaysVisibleSectionsPanel = new SectionContainerPanel();
            sectionsContainer.Controls.Add(alwaysVisibleSectionsPanel);
            // The collection writes straight into the panel, so adding a section to it places the
            // section in the page. The panel accepts only DirectoryObjectSection children.
            alwaysVisibleSections = new DirectoryObjectSectionCollection(alwaysVisibleSectionsPanel);

            // hidden by default sections
            specifyMoreContainerPanel = new Panel();
            sectionsContainer.Controls.Add(specifyMoreContainerPanel);

            Panel triggerPanel = new Panel();
            specifyMoreContainerPanel.Controls.Add(triggerPanel);
            triggerPanel.CssClass = specifyMoreTriggerPanelCssClass;

            Image stateImage = new Image();
            stateImage.ID = "StateImg";
            stateImage.Style[HtmlTextWriterStyle.MarginRight] = "3px";
            triggerPanel.Controls.Add(stateImage);

            HyperLink triggerLink = new HyperLink();
            triggerLink.ID = "TriggerLink";
            triggerLink.NavigateUrl = "javascript:{}";
            triggerLink.CssClass = "link";
            triggerPanel.Controls.Add(triggerLink);

            hiddenByDefaultSectionsPanel = new SectionContainerPanel();
            // The collapsible extender finds its target, image and trigger by these IDs, so they
            // must stay unique within this naming container.
            hiddenByDefaultSectionsPanel.ID = "HiddenByDef";
            specifyMoreContainerPanel.Controls.Add(hiddenByDefaultSectionsPanel);
            hiddenByDefaultSectionsPanel.CssClass = hiddenByDefaultSectionsPanelCssClass;
            hiddenByDefaultSections = new DirectoryObjectSectionCollection(hiddenByDefaultSectionsPanel);

            specifyMoreCollapsibleExtender = new CollapsiblePanelExtender();
            specifyMoreCollapsibleExtender.ID = "SpecifyMoreEx";
            specifyMoreContainerPanel.Controls.Add(specifyMoreCollapsibleExtender);
            specifyMoreCollapsibleExtender.TargetControlID = hiddenByDefaultSectionsPanel.ID;
            specifyMoreCollapsibleExtender.ImageElementID = stateImage.ID;
            specifyMoreCollapsibleExtender.TextLabelID = triggerLink.ID;
            specifyMoreCollapsibleExtender.TriggerElementID = triggerLink.ID;
            // Hidden sections start collapsed. The collapsed and expanded texts are the same, so
            // only the image shows the state.
            specifyMoreCollapsibleExtender.Collapsed = true;
            specifyMoreCollapsibleExtender.CollapsedText = Strings.SpecifyMoreInformation;
            specifyMoreCollapsibleExtender.ExpandedText = Strings.SpecifyMoreInformation;
            specifyMoreCollapsibleExtender.CollapsedImageUrl = CommonImages.BuildImageUrl("specifyinfo.close.png");
            specifyMoreCollapsibleExtender.ExpandedImageUrl = CommonImages.BuildImageUrl("specifyinfo.open.png");

            // editors for properties that are not displayed
            invisiblePropertiesPanel = new InvisiblePropertyEditorsPanel();
            invisiblePropertiesPanel.ID = "InvisibleProps";
            sectionsContainer.Controls.Add(invisiblePropertiesPanel);
            invisiblePropertiesPanel.CssClass = invisiblePropertiesPanelCssClass;
            // The panel is kept in the markup but never shown. Its hidden fields still post back
            // values that client script changes.
            invisiblePropertiesPanel.Style[HtmlTextWriterStyle.Display] = "none";

            // footer with buttons
            footerPanel = new Panel();
            footerPanel.ID = "FooterPnl";
            footerPanel.CssClass = "form-buttons";
            Controls.Add(footerPanel);

            saveButton = new Button();
            saveButton.ID = "SButton";
            // Only validators in the "FormView" group block saving. Cancel skips validation
            // entirely.
            saveButton.ValidationGroup = "FormView";
            footerPanel.Controls.Add(saveButton);
            saveButton.Text = Strings.Save;
            saveButton.CssClass = "button defaultButton";

            cancelButton = new Button();
            cancelButton.ID = "CBtn";
            cancelButton.CausesValidation = false;
            footerPanel.Controls.Add(cancelButton);
            cancelButton.Text = Strings.Cancel;
            cancelButton.CssClass = "button";

            formSubmitComponent = new FormSubmitComponent();
            formSubmitComponent.ID = "FormSubmitComponent";
            formSubmitComponent.ShowLoadingPanel = true;
            // The submit component drives both buttons and shows the loading panel while a submit
            // or cancel is in progress.
            formSubmitComponent.SubmitButton = saveButton;
            formSubmitComponent.CancelButton = cancelButton;
            formSubmitComponent.FormParentElement = this;
            formSubmitComponent.LoadingPanelHorizontalPosition = HorizontalPosition.Center;
            formSubmitComponent.LoadingPanelVerticalOffset = 1;
            formSubmitComponent.LoadingPanelVerticalPosition = VerticalPosition.Top;
            formSubmitComponent.LoadingPanelCancelText = Strings.Loading;
            formSubmitComponent.LoadingPanelSubmitText = Strings.Saving;
            footerPanel.Controls.Add(formSubmitComponent);

            FormButtonsQuickPanelExtender quickPanelExtender = new FormButtonsQuickPanelExtender();
            quickPanelExtender.ID = "quickPanelExtender";
            // The extender finds the footer and the submit component by ID, so both must be added
            // to the same naming container.
            quickPanelExtender.TargetControlID = footerPanel.ID;
            quickPanelExtender.FormSubmitComponentID = formSubmitComponent.ID;
            footerPanel.Controls.Add(quickPanelExtender);

            Controls.Add(new LiteralControl("<a name=\"bottom\"></a>"));
        }

        /// <inheritdoc/>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();

            // Value processors for this page are switched on for client-side use, so editors in
            // the sections can process values in the browser.
            ValueProcessorFactory.GetCurrent(Page, true).EnableClientSide = true;
            // The handler is attached on every request, so that a cancel postback raises the
            // Cancelled event.
            cancelButton.Click += CancelButton_Click;
        }

        /// <inheritdoc/>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The "more" trigger is hidden entirely when there are no collapsed sections.
            if (HiddenByDefaultSections.Count == 0)
            {
                specifyMoreContainerPanel.Visible = false;
            }

            ReadOnlyCollection<DirectoryObjectSection> sections = GetAllSections();
            // The menu gets its sections at prerender, after configuration and any later changes,
            // so it lists the final set.
            navigationMenu.SetSections(sections);
        }

        /// <inheritdoc/>
        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            descriptor.AddProperty("sectionsUpdatePanelId", sectionsUpdatePanel.ClientID);
            descriptor.AddElementProperty("updateSectionsLoadingPanel", updateSectionsLoadingPanel.ClientID);
            // Reading ValueEditContext here can bind the target object. If no target can be bound,
            // rendering fails with a COMException.
            descriptor.AddProperty("valueEditContext", ValueEditContext);
            descriptor.AddProperty("valueAutoGenerationEnabled", ValueAutoGenerationEnabled);
            // The component reference is sent to the client only when the component is visible.
            // Client script must allow for it being absent.
            if (formSubmitComponent.Visible)
            {
                descriptor.AddComponentProperty("formSubmitComponent", formSubmitComponent.ClientID);
            }
        }

        /// <inheritdoc/>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, "form");
            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        /// <inheritdoc/>
        protected override IPresenter CreatePresenter()
        {
            return new DirectoryObjectFormViewPresenter(this);
        }

        /// <summary>
        ///   Occurs when the currently rendered object has been updated in Active Directory.
        /// </summary>
        protected virtual void OnSave(DirectoryObjectFormViewSaveEventArgs args)
        {
            // Scroll restoring is skipped after a save so the page does not jump back to where it
            // was before the postback.
            BaseMasterPage master = Page.Master as BaseMasterPage;
            if (master != null)
            {
                master.SkipScrollRestore = true;
            }

            EventHandler<DirectoryObjectFormViewSaveEventArgs> handler = Events[saveKey]
                                                                             as
                                                                             EventHandler
                                                                                 <
                DirectoryObjectFormViewSaveEventArgs>;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        ///   Occurs when the currently rendered object update has been cancelled.
        /// </summary>
        protected virtual void OnCancelled(EventArgs args)
        {
            EventHandler handler = Events[cancelledKey] as EventHandler;
            if (handler != null)
            {
                handler(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Each known configuration element type maps to one section type. Any other type returns
        /// null, and the caller skips it.
        /// </summary>
        private static DirectoryObjectSection CreateSection(DirectoryObjectSectionElement configElement)
        {
            if (configElement is DirectoryObjectAdditionalPropertiesSectionElement)
            {
                return new DirectoryObjectAdditionalPropertiesSection();
            }
            if (configElement is DirectoryObjectFieldsSectionElement)
            {
                return new DirectoryObjectFormViewPropertiesSection();
            }
            if (configElement is DirectoryObjectMemberOfSectionElement)
            {
                return new DirectoryObjectParentGroupsSection();
            }
            if (configElement is DirectoryObjectMemberSectionElement)
            {
                return new DirectoryObjectMembersSection();
            }
            if (configElement is DirectoryObjectO365SectionElement)
            {
                return new DirectoryObjectO365PropertySection(true);
            }

            return null;
        }

        #region Event Handlers

        /// <summary>
        /// Handles Click event of the Cancel button.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs eventArgs)
        {
            OnCancelled(EventArgs.Empty);
        }
        #endregion
    }
}
