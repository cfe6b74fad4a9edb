/*
 * Shows a directory object's Office 365 properties as one section of the object's page by wrapping
 * a single O365PropertiesControl and passing binding, configuration and modification gathering on
 * to it. The child control is created in PopulateSectionPane. Members that reach it through
 * EditOnly or ConfigureO365Control call EnsureChildControls first. The other overrides use the
 * field directly, so the child must already exist when they run. The edit-only flag given to the
 * constructor is held until the pane is built and is then copied onto the child.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Configuration.O365;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.O365;


namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	public class DirectoryObjectO365PropertySection : DirectoryObjectCustomSection
	{
		/// <summary>
		/// Created in PopulateSectionPane and null until then.
		/// </summary>
		private O365PropertiesControl o365PropertiesControl;
		/// <summary>
		/// Read only in PopulateSectionPane, where it seeds the child's EditOnly. Later changes go
		/// through the EditOnly property, which writes to the child and not to this field.
		/// </summary>
		private bool editOnly;

		public DirectoryObjectO365PropertySection()
			: base()
		{
		}

		public DirectoryObjectO365PropertySection(bool editOnly)
			: base()
		{
			this.editOnly = editOnly;
		}

		public override bool ContainsEditableControls
		{
			get
			{
				return o365PropertiesControl.ContainsEditableControls;
			}
		}

		public override void InitSection(DirectoryObjectInfo targetObject)
		{
			EnsureChildControls();
			// The target must be a BoundDirectoryObjectInfo. Any other DirectoryObjectInfo makes
			// this cast throw InvalidCastException.
			o365PropertiesControl.TargetObject = (BoundDirectoryObjectInfo)targetObject;
		}

		public override void AddSectionModifications(IDictionary<string, PropertyModification> modificationMap)
		{
			if (modificationMap == null)
				throw new ArgumentNullException("modificationMap");

			// The child writes its entries into the map before the base section adds its own.
			o365PropertiesControl.AddModifications(modificationMap);
			base.AddSectionModifications(modificationMap);
		}

		public override void DataBind(Dictionary<string, PropertyInfo> properties)
		{
			if (properties == null)
				throw new ArgumentNullException("properties");

			o365PropertiesControl.DataBind(properties);
			base.DataBind(properties);
		}

		public override void MakeForPrintView()
		{
			// Print view is read-only, so it hides the edit button and also turns edit-only mode
			// off.
			o365PropertiesControl.ShowEditButton = false;
			o365PropertiesControl.EditOnly = false;
		}

		public override void Configure(DirectoryObjectSectionElement configElement, DirectoryObjectTypeElementFacade objectTypeElementFacade)
		{
			if (configElement == null)
				throw new ArgumentNullException("configElement");

			base.Configure(configElement, objectTypeElementFacade);

			// Any other element type stops here after the base configuration, and the child's
			// settings are left as they were.
			DirectoryObjectO365SectionElement sectionConfig = configElement as DirectoryObjectO365SectionElement;
			if (sectionConfig == null)
				return;

			o365PropertiesControl.ShowEditButton = sectionConfig.ShowEditButton;
			// The one ShowEditButton flag drives both the viewer's edit button and whether the
			// create-account panel is rendered.
			o365PropertiesControl.CreateAccountEnabled = sectionConfig.ShowEditButton;

			ConfigureO365Control(sectionConfig.Office365Properties);
		}

		protected override void PopulateSectionPane()
		{
			base.PopulateSectionPane();

			o365PropertiesControl = new O365PropertiesControl();
			o365PropertiesControl.EditOnly = editOnly;
			SectionPane.Controls.Add(o365PropertiesControl);

			o365PropertiesControl.CssClass = "pane-content";
		}

		protected override void OnPreRender(EventArgs e)
		{
			// Hides the whole section when its only content is hidden, so an empty section frame
			// is not rendered.
			if (!o365PropertiesControl.Visible)
				Visible = false;

			base.OnPreRender(e);
		}

		public bool EditOnly
		{
			get
			{
				// Builds the pane if needed so the child exists. The value lives on the child, not
				// in the editOnly field.
				EnsureChildControls();
				return o365PropertiesControl.EditOnly ;
			}
			set
			{
				EnsureChildControls();
				o365PropertiesControl.EditOnly = value;
			}
		}

		public void ConfigureO365Control(O365PropertiesElement configurationElement)
		{
			EnsureChildControls();
			o365PropertiesControl.Configure(configurationElement);
		}
	}
}
