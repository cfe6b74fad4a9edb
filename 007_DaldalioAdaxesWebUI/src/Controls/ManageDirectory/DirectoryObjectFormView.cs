/*
 * Server control for editing or creating a directory object: a panel of form sections, each
 * holding PropertyEditor rows, above a footer with Save and Cancel buttons and a
 * FormSubmitComponent. A DirectoryObjectFormViewPresenter, created with this control as its view,
 * is started in OnLoad and works through the IDirectoryObjectFormView members, which walk every
 * form section's editors to gather property names, values and masks or to bind editor data.
 * TargetObjectContext must be set before OnLoad, or the control hides itself and the presenter
 * never runs. A Save click bubbles up from the button and raises the Save event. At render time a
 * client component gets aliases, the value edit context and the submit component through a script
 * descriptor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Directory;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.ValueProcessors;

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Controls/ManageDirectory/DirectoryObjectFormControl.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.DirectoryObjectFormControl")]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[ParseChildren(true)]
	public class DirectoryObjectFormView : ScriptControlBase, IDirectoryObjectFormView, IViewBase
	{
		#region Constants

		/// <summary>
		/// CSS class of the footer panel that holds the two buttons and the submit component.
		/// </summary>
		private const string footerCssClass = "footer";

		#endregion

		#region Fields
		private SectionContainerPanel sectionPanel;
		private DirectoryObjectSectionCollection sections;
		private DirectoryObjectFormViewPresenter presenter;
		private DirectoryObjectContext targetObjectContext;

		/// <summary>
		/// Created on first read of Aliases, with case-insensitive keys.
		/// </summary>
		private IDictionary<string, string> aliases;

		private Button saveButton;
		private Button cancelButton;
		private FormSubmitComponent formSubmitComponent;

		/// <summary>
		/// Created lazily from TargetObjectContext; see the ValueEditContext property.
		/// </summary>
		private ValueEditContext valueEditContext;

		#endregion

		#region Events

		// EventHandlerList keys
		private static readonly object saveKey = new object();

		/// <summary>Raised when the "Save" button is clicked.</summary>
		public event EventHandler Save
		{
			add
			{
				Events.AddHandler(saveKey, value);
			}
			remove
			{
				Events.RemoveHandler(saveKey, value);
			}
		}

		#endregion

		#region IViewBase and IDirectoryObjectFormView implementation

		public bool IsPostBack
		{
			get
			{
				// Comes from the hosting page, so it holds even when the page does not implement
				// IViewBase.
				return this.Page.IsPostBack;
			}
		}

		public ExecutionContext ExecutionContext
		{
			get
			{
				// Forwarded to the page; throws NotSupportedException when the page does not
				// implement IViewBase.
				return PageAsViewBase.ExecutionContext;
			}
		}


		public void DisplayResult(BatchOperationResult result)
		{
			PageAsViewBase.DisplayResult(result);
		}

		public void DisplayResult(OperationResult result)
		{
			PageAsViewBase.DisplayResult(result);
		}

		public DirectoryObjectContext TargetObjectContext
		{
			get
			{
				return targetObjectContext;
			}
			set
			{
				// The context may not be reset to null once given.
				if (value == null) throw new ArgumentNullException("value");

				targetObjectContext = value;

				// The buttons and submit component exist only after CreateChildControls, so they
				// must be built before their texts are set.
				EnsureChildControls();

				// A bound snapshot means an existing object, so the button reads Save and the
				// loading panel Saving; otherwise the object is new and they read Create and
				// Creating.
				if (targetObjectContext.Snapshot.IsObjectBound)
				{
					saveButton.Text = Resources.Strings.Save;

					formSubmitComponent.LoadingPanelSubmitText = Resources.Strings.Saving;
				}
				else
				{
					saveButton.Text = Resources.Strings.Create;

					formSubmitComponent.LoadingPanelSubmitText = Resources.Strings.Creating;
				}
			}
		}

		public ICollection<string> PropertyNames
		{
			get
			{
				// Used as a case-insensitive set; the bool values are never read, so names such as
				// "mail" and "Mail" collapse into one key.
				Dictionary<string, bool> result = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
				DirectoryObjectFormViewSection section;
				// Sections of other types are skipped; only form sections have editors.
				foreach (DirectoryObjectSection currentSection in Sections)
				{
					section = currentSection as DirectoryObjectFormViewSection;
					if (section != null)
					{
						foreach (PropertyEditor editor in section.Editors)
						{
							editor.AddRequredPropertyNames(result);
						}
					}
				}

				return result.Keys;
			}
		}

		public IDictionary<string, string> Aliases
		{
			get
			{
				if (aliases == null)
				{
					aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				}
				return aliases;
			}
		}

		public void BindPropertyEditors(IDictionary<string, PropertyEditorInfo> data)
		{
			// Each editor gets the whole dictionary and picks out its own entries.
			if (data == null) throw new ArgumentNullException("data");

			DirectoryObjectFormViewSection section;
			foreach (DirectoryObjectSection currentSection in Sections)
			{
				section = currentSection as DirectoryObjectFormViewSection;
				if (section != null)
				{
					foreach (PropertyEditor editor in section.Editors)
					{
						editor.DataBind(data);
					}
				}
			}

			// After binding, Save is enabled only when at least one editor has editable controls,
			// so an all read-only form cannot be submitted.
			saveButton.Enabled = ContainsEditableControl;
		}

		public IDictionary<string, object[]> PropertyValues
		{
			get
			{
				// Only editors with editable controls add values, so read-only properties are left
				// out of what is written; keys are case-insensitive.
				Dictionary<string, object[]> values = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

				DirectoryObjectFormViewSection section;
				foreach (DirectoryObjectSection currentSection in Sections)
				{
					section = currentSection as DirectoryObjectFormViewSection;
					if (section != null)
					{
						foreach (PropertyEditor editor in section.Editors)
						{
							if (editor.ContainsEditableControls)
							{
								editor.AddValues(values);   
							}
						}
					}
				}

				return values;
			}
		}

		public IDictionary<string, int> PropertyMasks
		{
			get
			{
				// Unlike PropertyValues, every editor is asked for masks, editable or not.
				Dictionary<string, int> masks = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

				DirectoryObjectFormViewSection section;
				foreach (DirectoryObjectSection currentSection in Sections)
				{
					section = currentSection as DirectoryObjectFormViewSection;
					if (section != null)
					{
						foreach (PropertyEditor editor in section.Editors)
						{
							editor.AddMasks(masks);
						}
					}
				}

				return masks;
			}
		}

		#endregion

		#region Public properties

		[DefaultValue("")]
		public string CancelButtonCssClass
		{
			get
			{
				// Reading or writing a child control's property first forces the child controls to
				// be built, so these accessors work at any point of the page life cycle.
				EnsureChildControls();
				return cancelButton.CssClass;
			}
			set
			{
				EnsureChildControls();
				cancelButton.CssClass = value;
			}
		}

		[DefaultValue("")]
		[UrlProperty]
		public string CancelUrl
		{
			get
			{
				EnsureChildControls();
				return formSubmitComponent.CancelButtonUrl;
			}
			set
			{
				EnsureChildControls();
				formSubmitComponent.CancelButtonUrl = value;
			}
		}

		[DefaultValue(false)]
		public bool GenerateValuesOnLoad
		{
			get
			{
				// Stored in view state with false when unset; BuildScriptDescriptor sends it to
				// the client only on the first request.
				return ViewStateAccessor.GetValue<bool>("GenerateValuesOnLoad", false);
			}
			set
			{
				ViewStateAccessor.SetValue<bool>("GenerateValuesOnLoad", value);
			}
		}

		[DefaultValue("")]
		public string LoadingPanelCssClass
		{
			get
			{
				EnsureChildControls();
				return formSubmitComponent.LoadingPanelCssClass;
			}
			set
			{
				EnsureChildControls();
				formSubmitComponent.LoadingPanelCssClass = value;
			}
		}

		[DefaultValue("")]
		public string LoadingIconUrl
		{
			get
			{
				EnsureChildControls();
				return formSubmitComponent.LoadingIconUrl;
			}
			set
			{
				EnsureChildControls();
				formSubmitComponent.LoadingIconUrl = value;
			}
		}

		[DefaultValue(typeof(Unit), "")]
		public Unit PropertyPatternsIconHeight
		{
			get
			{
				// The icon and tooltip settings below live in view state and fall back to
				// Unit.Empty, an empty string or 0 when never set.
				return ViewStateAccessor.GetValue<Unit>("PropertyPatternsIconHeight", Unit.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<Unit>("PropertyPatternsIconHeight", value);
			}
		}

		[DefaultValue(typeof(Unit), "")]
		public Unit PropertyPatternsIconWidth
		{
			get
			{
				return ViewStateAccessor.GetValue<Unit>("PropertyPatternsIconWidth", Unit.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<Unit>("PropertyPatternsIconWidth", value);
			}
		}

		[UrlProperty]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("propertyPatternsIconUrl")]
		[DefaultValue("")]
		public string PropertyPatternsIconUrl
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("PropertyPatternsIconUrl", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PropertyPatternsIconUrl", value);
			}
		}

		[UrlProperty]
		[RequiredProperty]
		[ClientProperty]
		[ClientPropertyName("propertyPatternsConflictIconUrl")]
		[DefaultValue("")]
		public string PropertyPatternsConflictIconUrl
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("PropertyPatternsConflictIconUrl", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PropertyPatternsConflictIconUrl", value);
			}
		}

		[ClientProperty]
		[ClientPropertyName("propertyPatternsDisabledIconUrl")]
		[DefaultValue("")]
		[RequiredProperty]
		[UrlProperty]
		public string PropertyPatternsDisabledIconUrl
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("PropertyPatternsDisabledIconUrl", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PropertyPatternsDisabledIconUrl", value);
			}
		}

		[DefaultValue("")]
		public string PropertyPatternsToolTipCssClass
		{
			get
			{
				return ViewStateAccessor.GetValue<string>("PropertyPatternsToolTipCssClass", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<string>("PropertyPatternsToolTipCssClass", value);
			}
		}

		[DefaultValue(typeof(Unit), "")]
		public Unit PropertyPatternsToolTipWidth
		{
			get
			{
				return ViewStateAccessor.GetValue<Unit>("PropertyPatternsToolTipWidth", Unit.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue<Unit>("PropertyPatternsToolTipWidth", value);
			}
		}

		[DefaultValue(0)]
		public int PropertyPatternsToolTipStringMaxLength
		{
			get
			{
				return ViewStateAccessor.GetValue<int>("PropertyPatternsToolTipStringMaxLength", 0);
			}
			set
			{
				ViewStateAccessor.SetValue<int>("PropertyPatternsToolTipStringMaxLength", value);
			}
		}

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

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public DirectoryObjectSectionCollection Sections
		{
			get
			{
				// The collection is bound to sectionPanel, which exists only after
				// CreateChildControls, so that is forced first.
				if (sections == null)
				{
					EnsureChildControls();
					sections = new DirectoryObjectSectionCollection(sectionPanel);
				}
				return sections;
			}
		}


		[DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("validatorValidationGroup")]
		public string ValidatorValidationGroup
		{
			get
			{
				EnsureChildControls();
				// The validation group is kept on the Save button itself and also exposed to the
				// client as validatorValidationGroup.
				return saveButton.ValidationGroup;
			}
			set
			{
				EnsureChildControls();
				saveButton.ValidationGroup = value;
			}
		}

		#endregion

		#region Non-public properties

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		internal ValueEditContext ValueEditContext
		{
			get
			{
				if (valueEditContext == null)
				{
					// Built once from the context current at first access; a later
					// TargetObjectContext assignment does not replace it.
					valueEditContext = new ValueEditContext(TargetObjectContext);
				}
				return valueEditContext;
			}
		}

		private bool ContainsEditableControl
		{
			get
			{
				// Returns true at the first editor with editable controls; with no sections or no
				// editors the result is false.
				foreach (DirectoryObjectFormViewSection section in Sections)
				{
					foreach (PropertyEditor editor in section.Editors)
					{
						if (editor.ContainsEditableControls)
						{
							return true;
						}
					}
				}

				return false;
			}
		}

		private IViewBase PageAsViewBase
		{
			get
			{
				// Hosting pages must implement IViewBase for ExecutionContext and DisplayResult to
				// work.
				IViewBase result = this.Page as IViewBase;
				if (result == null)
				{
					throw new NotSupportedException();
				}
				return result;
			}
		}

		private DirectoryObjectFormViewPresenter Presenter
		{
			get
			{
				if (presenter == null)
				{
					// The presenter gets this control as its view and is kept for the rest of the
					// request.
					presenter = new DirectoryObjectFormViewPresenter(this);
				}
				return presenter;
			}
		}

		#endregion

		#region Public methods

		public void AddPropertiesToLoad(UniqueItemCollection<string> propertiesToLoad)
		{
			Presenter.AddPropertiesToLoad(propertiesToLoad);
		}

		#endregion

		#region Overridden Control methods

		/// <summary>
		/// Returning true stops the Save click from bubbling further; events from any other source
		/// go to the base handling.
		/// </summary>
		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			// A button's event is bubbled. If it's "Save", call OnSave.
			if (saveButton == source)
			{
				OnSave(EventArgs.Empty);
				return true;
			}

			return base.OnBubbleEvent(source, args);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Enable client-side script for Value Processors
			ValueProcessorFactory.GetCurrent(Page, true).EnableClientSide = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// if no target object on Form, do not do anything, this Web Part actually doesn’t make sense without target object
			if (TargetObjectContext == null)
			{
				Visible = false;
				return;
			}

			// Runs only when a target object is set; the presenter then works through this
			// control's view members.
			Presenter.Load();
		}

		protected virtual void OnSave(EventArgs args)
		{
			// Handlers are kept in the Events list under saveKey; when none is attached the click
			// does nothing.
			EventHandler handler = Events[saveKey] as EventHandler;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		/// <summary>
		/// Builds the section panel, then the footer with Save, Cancel and the submit component;
		/// the short IDs give stable client IDs under this control.
		/// </summary>
		protected override void CreateChildControls()
		{
			sectionPanel = new SectionContainerPanel();
			Controls.Add(sectionPanel);

			Panel footer = new Panel();
			footer.CssClass = footerCssClass;
			Controls.Add(footer);

			saveButton = new Button();
			saveButton.ID = "SButton";
			footer.Controls.Add(saveButton);

			cancelButton = new Button();
			cancelButton.ID = "CBtn";
			cancelButton.Text = Resources.Strings.Cancel;
			footer.Controls.Add(cancelButton);

			formSubmitComponent = new FormSubmitComponent();
			formSubmitComponent.ShowLoadingPanel = true;
			// The submit component is given both buttons and this control as the form parent; its
			// submit text is set later by TargetObjectContext.
			formSubmitComponent.SubmitButton = saveButton;
			formSubmitComponent.CancelButton = cancelButton;
			formSubmitComponent.FormParentElement = this;
			formSubmitComponent.LoadingPanelHorizontalPosition = HorizontalPosition.Center;
			formSubmitComponent.LoadingPanelVerticalOffset = 1;
			formSubmitComponent.LoadingPanelVerticalPosition = VerticalPosition.Top;
			formSubmitComponent.LoadingPanelCancelText = Resources.Strings.Loading;
			footer.Controls.Add(formSubmitComponent);
		}

		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			base.BuildScriptDescriptor(descriptor);

			// Aliases are sent only when at least one exists.
			if (Aliases.Count > 0)
			{
				descriptor.AddProperty("aliases", Aliases);
			}
			// True only on the first request with GenerateValuesOnLoad set; on postbacks it is
			// always false.
			descriptor.AddProperty("generateValuesOnLoad", GenerateValuesOnLoad && !Page.IsPostBack);
			descriptor.AddProperty("valueEditContext", ValueEditContext);
			// Passed as a component reference by client ID so the client component can reach the
			// submit component's client object.
			descriptor.AddComponentProperty("formSubmitComponent", formSubmitComponent.ClientID);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (!DesignMode)
			{
				// Without a ScriptManager on the page no descriptors are registered and the client
				// component is not created; the markup still renders.
				ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
				if (scriptManager != null)
				{
					scriptManager.RegisterScriptDescriptors(this);
				}
			}

			base.Render(writer);
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Panel whose child collection accepts only DirectoryObjectFormViewSection controls.
		/// </summary>
		private class SectionContainerPanel : Panel
		{
			protected override ControlCollection CreateControlCollection()
			{
				return new SectionControlCollection(this);
			}
		}

		private class SectionControlCollection : ControlCollection
		{
			public SectionControlCollection(Control owner)
				: base(owner)
			{
			}

			public override void Add(Control child)
			{
				// Add and AddAt both reject any other control type with an ArgumentException
				// naming DirectoryObjectFormViewSection.
				if (!(child is DirectoryObjectFormViewSection))
				{
					string message = ExceptionHelper.FormatMessage(Resources.Strings.ErrorParameterMustBeTypeTemplate, typeof(DirectoryObjectFormViewSection).FullName);
					throw new ArgumentException(message, "child");
				}

				base.Add(child);
			}

			public override void AddAt(int index, Control child)
			{
				if (!(child is DirectoryObjectFormViewSection))
				{
					string message = ExceptionHelper.FormatMessage(Resources.Strings.ErrorParameterMustBeTypeTemplate, typeof(DirectoryObjectFormViewSection).FullName);
					throw new ArgumentException(message, "child");
				}

				base.AddAt(index, child);
			}
		}

		#endregion
	}
}
