/*
 * Adds to a form section a button that lets the user add editors for more directory properties,
 * and lets those editors be removed again. The nested rollup button gets two property lists for
 * its client component and keeps the chosen property name in client state. When its Add button is
 * clicked with a name chosen, it raises AddProperty for subscribers. The section saves the
 * property names of its current editors in control state and rebuilds those editors on the next
 * request, the first time Editors is read. A DirectoryPropertyEventArgs that bubbles up from a
 * child removes the editor with that property name and raises RemoveEditor.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;

using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Resources;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	using Daldalio.Adaxes.Web.Common;
    using Daldalio.Adaxes.Web.UI.Common;
	using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Web.ManageDirectory;
    using Daldalio.Adaxes.Web.ManageDirectory.Controls;
    using Daldalio.Adaxes.Web.Utils;
	using Daldalio.Adaxes.Web.UI.Common.Controls;
	using Daldalio.Adaxes.Web.UI.ManageDirectory;
    using Daldalio.Adaxes.Utils;

	/// <summary>
	/// This kind of section lets users add properties using windows of the
	/// “AddPropertyRollupButton” type.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal),
		AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public class DirectoryObjectAdditionalPropertiesSection : DirectoryObjectFormViewPropertiesSection, IDirectoryObjectAdditionalPropertiesSection
	{
		/// <summary>
		/// cssClass is added to the section's class list in BuildCssClass, and
		/// addPropertyTableCssClass goes on the literal table that wraps the rollup button.
		/// </summary>
		private const string cssClass = "addPropsSection";
		private const string addPropertyTableCssClass = "addPropsSection-addProperty";

		/// <summary>
		/// Property names restored by LoadControlState. They stay here until the Editors getter
		/// turns them into editors and sets this back to null, so the rebuild happens at most once
		/// per request.
		/// </summary>
		private string[] loadedFieldNames;

		#region Events

		/// <summary>
		/// Key for the handler in the control's Events list. It is static, so every instance uses
		/// the same key within its own list.
		/// </summary>
		private static readonly object removeEditorEventKey = new object();

		/// <summary>
		/// Occurs when user requested removing an editor from the section.
		/// </summary>
		/// <exclude/>
		event EventHandler<DirectoryPropertyEventArgs> IDirectoryObjectAdditionalPropertiesSection.RemoveEditor
		{
			// Forwards to the protected RemoveEditor event, so interface subscribers and derived
			// classes share the same handler list.
			add { RemoveEditor += value; }
			remove { RemoveEditor -= value; }
		}

		/// <summary>
		/// Occurs when user requested removing an editor from the section.
		/// </summary>
		protected event EventHandler<DirectoryPropertyEventArgs> RemoveEditor
		{
			add { Events.AddHandler(removeEditorEventKey, value); }
			remove { Events.RemoveHandler(removeEditorEventKey, value); }
		}

		#endregion

		#region Nested types

		/// <summary>
		/// Implements <see cref="IAddPropertyRollupButton"/> interface.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.AddPropertyRollupButton")]
		[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/AddPropertyRollupButton.js")]
		private sealed class AddPropertyRollupButtonCtrl : RollupButton, IAddPropertyRollupButton
		{
			private const string cssClass = "addPropRpBtn";
			private const string addButtonCssClass = "addPropRpBtn-addBtn";

			private Button addPropertyButton;
			/// <summary>
			/// Both arrays start null and are sent to the client component as they are when the
			/// script descriptor is built, so SetPropertiesToDisplay must run before that to pass
			/// real lists.
			/// </summary>
			private PropertyDisplayInfo[] allProperties;
			private PropertyDisplayInfo[] usefulProperties;
			/// <summary>
			/// Name chosen on the client, read from client state on postback. The Add button acts
			/// only when it is not null or empty.
			/// </summary>
			private string selectedPropertyName;

			private static readonly object addPropertyEventKey = new object();

			public AddPropertyRollupButtonCtrl()
			{
				// Turns client state on, so LoadClientState and SaveClientState carry
				// selectedPropertyName between requests.
				EnabledClientState = true;
			}

			#region Events

			/// <summary>
			/// Occurs when user has requested to add a new property editor
			/// for some property from the list.
			/// </summary>
			public event EventHandler<DirectoryPropertyEventArgs> AddProperty
			{
				add { Events.AddHandler(addPropertyEventKey, value); }
				remove { Events.RemoveHandler(addPropertyEventKey, value); }
			}

			#endregion

			#region Public methods

			public void SetPropertiesToDisplay(IList<PropertyDisplayInfo> allPropertiesArg,
				IList<PropertyDisplayInfo> usefulPropertiesArg)
			{
				if (allPropertiesArg == null)
				{
					throw new ArgumentNullException("allPropertiesArg");
				}
				if (usefulPropertiesArg == null)
				{
					throw new ArgumentNullException("usefulPropertiesArg");
				}

				// Copies each list into a new array, so later changes to the caller's list are not
				// seen here. Null lists are rejected above, and empty lists give empty arrays.
				allProperties = new PropertyDisplayInfo[allPropertiesArg.Count];
				allPropertiesArg.CopyTo(allProperties, 0);

				usefulProperties = new PropertyDisplayInfo[usefulPropertiesArg.Count];
				usefulPropertiesArg.CopyTo(usefulProperties, 0);
			}

			#endregion

			#region Protected methods

			/// <summary>
			/// Called after this control has been initialized.
			/// </summary>
			protected override void OnInit(EventArgs e)
			{
				base.OnInit(e);
				// Reading AddPropertyButton builds the child controls first, so the button exists
				// before its Click handler is attached.
				AddPropertyButton.Click += new EventHandler(AddPropertyButton_Click);
			}

			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				if (descriptor == null)
				{
					throw new ArgumentNullException("descriptor");
				}

				base.BuildScriptDescriptor(descriptor);

				// Passes both property arrays to the client component. The server adds no items to
				// the drop-down list built in PopulateContentPanel.
				descriptor.AddProperty("allProperties", allProperties);
				descriptor.AddProperty("usefulProperties", usefulProperties);
			}

			/// <summary>
			/// When overriden in derived class, loads client-side state from the specified state string.
			/// </summary>
			/// <param name="source">The state string to be used when restoring client state.</param>
			protected override void LoadClientState(string source)
			{
				// The whole client state string is taken as the selected property name, with no
				// parsing.
				selectedPropertyName = source;
			}

			/// <summary>
			/// When overriden in derived class, saves client-side state changes that have occured since the last page postback.
			/// </summary>
			/// <returns>The string containing the client-side state changes to be propagated on postback.</returns>
			protected override string SaveClientState()
			{
				return selectedPropertyName;
			}

			#endregion

			#region Overrides of RollupButton

			protected override string DefaultCaption
			{
				get { return ManageDirectoryStrings.AddProperty; }
			}

			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
				{
					throw new ArgumentNullException("cssClassBuilder");
				}

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, AddPropertyRollupButtonCtrl.cssClass);
			}

			/// <summary>
			/// Builds the panel body, with the property drop-down list and the "show all" check
			/// box, and a footer with the Add and Cancel buttons. The IDs "Properties",
			/// "ShowAllCBox" and "AddBtn" are fixed.
			/// </summary>
			protected override void PopulateContentPanel()
			{
				Panel contentInnerPanel = new Panel();
				ContentPanel.Controls.Add(contentInnerPanel);
				contentInnerPanel.CssClass = ContentPanelContentCssClass;

				DropDownList propertiesDdl = new DropDownList();
				propertiesDdl.ID = "Properties";
				contentInnerPanel.Controls.Add(propertiesDdl);

				CheckBox showAllCBox = new CheckBox();
				showAllCBox.ID = "ShowAllCBox";
				contentInnerPanel.Controls.Add(showAllCBox);
				showAllCBox.CssClass = "checkbox";
				showAllCBox.Text = ManageDirectoryStrings.ShowAllProperties;

				Panel footerInnerPanel = new Panel();
				ContentPanel.Controls.Add(footerInnerPanel);
				footerInnerPanel.CssClass = ContentPanelFooterCssClass;

				addPropertyButton = new Button();
				addPropertyButton.ID = "AddBtn";
				footerInnerPanel.Controls.Add(addPropertyButton);
				addPropertyButton.Text = Strings.Add;
				addPropertyButton.CssClass = "button defaultButton  " + AddPropertyRollupButtonCtrl.addButtonCssClass;

				// Cancel is a plain HTML input with no server control behind it, so clicking it
				// never raises a server event.
				footerInnerPanel.Controls.Add(new LiteralControl(
					"<input type=\"button\" class=\"button cancelButton\" value=\"" + Strings.Cancel + "\" />"));
			}

			#endregion

			#region Private methods

			private Button AddPropertyButton
			{
				get
				{
					// addPropertyButton is set only in PopulateContentPanel, so the child controls
					// are built before the field is read.
					EnsureChildControls();
					return addPropertyButton;
				}
			}

			private void OnAddProperty(DirectoryPropertyEventArgs args)
			{
				EventHandler<DirectoryPropertyEventArgs> handler =
					Events[addPropertyEventKey] as EventHandler<DirectoryPropertyEventArgs>;
				if (handler != null)
				{
					handler(this, args);
				}
			}

			private void AddPropertyButton_Click(object sender, EventArgs e)
			{
				// A click with no chosen property does nothing, and AddProperty is not raised.
				if (string.IsNullOrEmpty(selectedPropertyName))
				{
					return;
				}
				DirectoryPropertyEventArgs args = new DirectoryPropertyEventArgs(selectedPropertyName);
				OnAddProperty(args);
			}

			#endregion   
		}

		#endregion

		#region Constructors

		public DirectoryObjectAdditionalPropertiesSection()
		{
			Title = ManageDirectoryStrings.AdditionalProperties;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets add property rollup button control,
		/// which is responsible for adding new properties.
		/// </summary>
		public IAddPropertyRollupButton AddPropertyRollupButton
		{
			get
			{
				// addPropertyRollupButton is assigned only in PopulateSectionPaneContentPanel, so
				// the child controls are built before the field is read.
				EnsureChildControls();
				return addPropertyRollupButton;
			}
		}

		private AddPropertyRollupButtonCtrl addPropertyRollupButton;

		#endregion

		#region Public methods

		public IPropertyEditor CreateAndAddEditorForProperty(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			// Adds the editor through the Editors property, so any editors still waiting in
			// loadedFieldNames are rebuilt first and the new one comes after them.
			return CreateAndAddEditorForProperty(propertyName, Editors);
		}

		#endregion

		#region Overrides of DirectoryObjectFormViewPropertiesSection

		#region Overrides of Control

		/// <summary>
		/// Called after this control has been initialized.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Without this registration ASP.NET would not call SaveControlState or
			// LoadControlState, and added editors would be lost on postback.
			Page.RegisterRequiresControlState(this);
		}

		#endregion

		#region Overrides of Control

		/// <summary>
		/// Saves any state that was modified after the System.Web.UI.Control.TrackViewState
		/// method was invoked.
		/// </summary>
		protected override object SaveControlState()
		{
			// Records the property name of each editor, in collection order. For example, editors
			// for "mail" and "title" give the array {"mail", "title"}. Reading Editors here also
			// rebuilds any editors still waiting in loadedFieldNames, so they are saved too.
			string[] fieldNames = new string[Editors.Count];
			{
				int i = 0;
				foreach (SmartPropertyEditor e in Editors)
				{
					fieldNames[i] = e.PropertyName;
					++i;
				}
			}
			return fieldNames;
		}

		/// <summary>
		/// Restores control-state information from a previous page
		/// request that was saved using the System.Web.UI.Control.SaveControlState
		/// method.
		/// </summary>
		/// <param name="savedState">A System.Object that represents the control state to be restored.</param>
		protected override void LoadControlState(object savedState)
		{
			// Only stores the names here. The editors are made later, when Editors is first read.
			loadedFieldNames = (string[]) savedState;
		}

		#endregion

		#region Overrides of ControlWithScripts

		protected override bool OnBubbleEvent(object source, EventArgs args)
		{
			// Any DirectoryPropertyEventArgs that reaches this section by bubbling is taken as a
			// request to remove an editor.
			DirectoryPropertyEventArgs dpArgs = args as DirectoryPropertyEventArgs;
			if (dpArgs != null)
			{
				OnRemoveEditor(dpArgs);
				// Returning true stops the event here. Other kinds of event args return false and
				// keep bubbling up to the parent.
				return true;
			}
			return false;
		}

		#endregion



		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			
			base.BuildCssClass(cssClassBuilder);
            HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void PopulateSectionPaneContentPanel()
		{
			base.PopulateSectionPaneContentPanel();

			// add property table
			SectionPaneContentPanel.Controls.Add(new LiteralControl(
				"<table class=\"" + addPropertyTableCssClass + "\" align=\"center\"><tr><td>"));

			// The rollup button is rebuilt every time the child controls are created, and
			// AddPropertyRollupButton returns this instance.
			addPropertyRollupButton = new AddPropertyRollupButtonCtrl();
			SectionPaneContentPanel.Controls.Add(addPropertyRollupButton);
			addPropertyRollupButton.DisabledHoverBehavior = true;

			SectionPaneContentPanel.Controls.Add(new LiteralControl("</td></tr></table>"));
		}

		/// <summary>
		/// Reads base.Editors first, which builds the child controls and the collection. Then it
		/// adds one editor for each saved name, in saved order, so the page gets the same editor
		/// IDs it had on the last request.
		/// </summary>
		public override PropertyEditorCollection Editors
		{
			get
			{
				PropertyEditorCollection result = base.Editors;
				if (loadedFieldNames != null)
				{
					foreach (string propertyName in loadedFieldNames)
					{
						CreateAndAddEditorForProperty(propertyName, result);
					}
					loadedFieldNames = null;
				}
				return result;
			}
		}

		#endregion

		protected virtual void OnRemoveEditor(DirectoryPropertyEventArgs args)
		{
			if (args == null)
			{
				throw new ArgumentNullException("args");
			}

			// Finds the first editor whose property name matches, ignoring case, so "Mail" matches
			// "mail". Editors that are not SmartPropertyEditor are skipped.
			foreach (PropertyEditor e in Editors)
			{
				SmartPropertyEditor spEditor = e as SmartPropertyEditor;
				if (spEditor != null &&
					StringComparer.OrdinalIgnoreCase.Equals(spEditor.PropertyName, args.PropertyName))
				{
					Editors.Remove(spEditor);
					// Stops after the first match, so at most one editor is removed and the loop
					// does not go on over a collection that has just changed.
					break;
				}
			}

			// RemoveEditor is raised even when no editor matched.
			EventHandler<DirectoryPropertyEventArgs> handler =
				Events[removeEditorEventKey] as EventHandler<DirectoryPropertyEventArgs>;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private IPropertyEditor CreateAndAddEditorForProperty(string propertyName,
			PropertyEditorCollection editors)
		{
			// The control ID is the property name with its hyphens removed. For example,
			// "given-name" becomes "givenname", so two names that differ only by hyphens would get
			// the same ID.
			PropertyEditor editor = PropertyEditor.Create(propertyName, true);
			editor.ID = propertyName.Replace("-", "");
			editors.Add(editor);

			return editor;
		}
	}
}
