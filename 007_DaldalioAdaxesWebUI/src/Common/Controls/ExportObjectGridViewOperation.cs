using System;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Script;
using Daldalio.Adaxes.Web.Export;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{   
    /// <summary>
    /// Represent an operation that allows to export selected objects to a file.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This operation is simply a wrap of the <see cref="ExportRollupButton"/> 
    /// performing <see cref="ExportObjectOperationExecutor"/>.
    /// </para>
    /// </remarks>
    public class ExportObjectGridViewOperation : GridViewSelectedRowOperation
    {
        /// <summary>
        /// Set by the Export event and read by CreateExecutor; stays null until the user picks a
        /// provider.
        /// </summary>
        private IExportProvider selectedProvider;

        /// <summary>
        /// Gets a full name of the type that is responsible for operation processing on the client side.
        /// </summary>
        /// <remarks>
        /// <para>
        /// All derived classes must overload this property.
		/// </para>
		/// <para>
		/// The server side operation begins the client side behaviour instance. The client side methods
		/// are also triggered when the client side control operates with operation abstraction defined as JavaScript interface
		/// (e.g. when another operation request the activation of all available global operations).
		/// </para>
        /// </remarks>
        protected override string ScriptTypeName
        {
            get { return "Daldalio.Adaxes.ExportRollupButtonOperation"; }
        }

        /// <summary>
        /// Adds any operation specific parameters to the script instance descriptor.
        /// </summary>
        /// <param name="descriptor">The script descriptor.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="descriptor"/> is a null reference.
        /// </exception>
        protected override void AddScriptDescriptorParameters(ScriptClassDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.AddScriptDescriptorParameters(descriptor);
            // ExecutionResult holds the app-relative URL of the produced file; the client
            // redirects to it after export.
            if (ExecutionResult != null)
            {
                string redirectUrl = ParentGridView.ResolveClientUrl((string)ExecutionResult);
                descriptor.InitParams.Add("exportRedirectUrl", redirectUrl);
            }
        }

        /// <summary>
        /// Creates the export rollup button control.
        /// </summary>
        /// <returns>A new instance of the <see cref="ExportRollupButton"/> class.</returns>
        protected override Control CreateControl()
        {
            // Marks the parent panel so the rollup button can be styled as a rollup item.
            ControlParentPanel.CssClass = HtmlUtils.AddCssClass(ControlParentPanel.CssClass, "itemWithRollupButton");
            ExportRollupButton rollupButton = new ExportRollupButton();
            rollupButton.ID = ControlId;
            rollupButton.CssClass = "exportRollupButton rollupButton rollupButtonClose";
            rollupButton.OverCssClass = "rollupButtonClose";
            rollupButton.TitlePanelCssClass = "header";
            rollupButton.RadioButtonsPanelCssClass = "content";
            rollupButton.FooterPanelCssClass = "footer";
            rollupButton.ExportButtonCssClass = "button bold";
            rollupButton.CancelButtonCssClass = "button";
            // Choosing export in the rollup triggers the server-side execution path below.
            rollupButton.Export += new EventHandler<ExportEventArgs>(ExportRollupButton_Export);

            return rollupButton;
        }

        /// <summary>
        /// Executors are used to implement actual operation work in the <see cref="ExecuteAsync"/> method.
        /// </summary>
        /// <returns>A new instance of the <see cref="ExportObjectOperationExecutor"/> class.</returns>
        protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
        {
            // The executor gets the provider chosen in the last Export event and serves the file
            // through SendFile.ashx.
            return new ExportObjectOperationExecutor(selectedProvider, "~/SendFile.ashx");
        }

        private void ExportRollupButton_Export(object sender, ExportEventArgs e)
        {
            // The flag and the provider must be set before OnSelectedForExecution so the executor
            // is built with this provider.
            MustBeExecuted = true;
            selectedProvider = e.Provider;
            OnSelectedForExecution(EventArgs.Empty);
        }
    }
}
