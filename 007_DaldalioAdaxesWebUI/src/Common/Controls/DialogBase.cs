/*
 * Base for dialogs rendered as a div with the 'dlg' class, hidden when first rendered, holding one
 * content panel that derived classes fill through PopulateContentPanel. Title, size and validation
 * group live in view state. BuildScriptDescriptor sends the open flag and the validation group to
 * the client script, so calling Open during a request makes the client open the dialog on load.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// Base class for Adaxes dialogs. <br />
	/// References "ClientSide/Common/DialogBase.js"
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/Common/DialogBase.js")]
	public abstract class DialogBase : ScriptControlBase, IDialogBase
	{
		private const string cssClass = "dlg";
		private const string contentPanelCssClass = "dlg-content";

		private Panel contentPanel;
		/// <summary>
		/// Set by Open and not kept in view state, so it affects only the request in which Open is
		/// called.
		/// </summary>
		private bool openOnLoad;

		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.DefaultValue("")]
		[ClientProperty]
		[ClientPropertyName("title")]
		[RequiredProperty]
		public string Title
		{
			get
			{
				return ViewStateAccessor.GetValue("Title", string.Empty);
			}
			set
			{
				ViewStateAccessor.SetValue("Title", value);
			}
		}

		/// <summary>
		/// Opens dialog.
		/// </summary>
		public void Open()
		{
			openOnLoad = true;
		}

		/// <summary>
		/// The panel is added to Controls and styled before PopulateContentPanel runs, so derived
		/// content goes into a control that is already in the tree.
		/// </summary>
		protected override void CreateChildControls()
		{
			contentPanel = new Panel();
			Controls.Add(contentPanel);
			contentPanel.CssClass = contentPanelCssClass;
			PopulateContentPanel();
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, cssClass);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Hide dialog on init rendering
			this.Style[HtmlTextWriterStyle.Display] = "none";
			base.Render(writer);
		}

		protected override HtmlTextWriterTag TagKey
		{
			get
			{
				return HtmlTextWriterTag.Div;
			}
		}

		/// <summary>
		/// openOnLoad is sent only when true, leaving the client default otherwise; validationGroup
		/// is always sent and is empty when unset.
		/// </summary>
		protected override void BuildScriptDescriptor(System.Web.UI.ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}
			base.BuildScriptDescriptor(descriptor);
			if (openOnLoad)
			{
				descriptor.AddProperty("openOnLoad", true);
			}
            descriptor.AddProperty("validationGroup", ValidationGroup);
		}

		/// <summary>
		/// Gets dialog content panel.
		/// </summary>
		public Panel ContentPanel
		{
			get
			{
				// Creates the panel on first access, so callers get a non-null panel even before
				// the normal child-control phase.
				EnsureChildControls();
				return contentPanel;
			}
		}

		/// <summary>
		/// Gets or sets dialog width in pixels.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("dialogWidth")]
		[System.ComponentModel.DefaultValue(0)]
		public int DialogWidth
		{
			get
			{
				return ViewStateAccessor.GetValue("DialogWidth", 0);
			}
			set
			{
				ViewStateAccessor.SetValue("DialogWidth", value);
			}
		}

		/// <summary>
		/// Gets or sets dialog height in pixels.
		/// </summary>
		[ClientProperty]
		[ClientPropertyName("dialogHeight")]
		[System.ComponentModel.DefaultValue(0)]
		public int DialogHeight
		{
			get
			{
				return ViewStateAccessor.GetValue("DialogHeight", 0);
			}
			set
			{
				ViewStateAccessor.SetValue("DialogHeight", value);
			}
		}

        /// <summary>
        /// Setting an equal value does nothing. Otherwise child controls are created and the new
        /// value is stored first, so an override of UpdateValidationGroup can reach the controls
        /// and read the value.
        /// </summary>
        public virtual string ValidationGroup
        {
            get
            {
                return ViewStateAccessor.GetValue("ValidationGroup", string.Empty);
            }
            set
            {
                if (value != ValidationGroup)
                {
                    EnsureChildControls();
                    ViewStateAccessor.SetValue("ValidationGroup", value);
                    UpdateValidationGroup();
                }
            }
        }

        /// <summary>
        /// Методы вызывается для обновления валидирующей группы после ее изменения извне
        /// </summary>
        protected virtual void UpdateValidationGroup()
        {
        }

		/// <summary>
		/// Called from CreateChildControls after the content panel exists; empty by default.
		/// </summary>
		protected virtual void PopulateContentPanel()
		{

		}
	}
}
