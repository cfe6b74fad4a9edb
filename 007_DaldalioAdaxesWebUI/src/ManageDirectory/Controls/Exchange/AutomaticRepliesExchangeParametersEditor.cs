/*
 * Automatic-replies version of the Exchange parameters editor. It places an AutomaticRepliesEditor
 * inside the inherited content panel and gives it the shared validation group. It exposes that
 * editor to the presenter it creates around itself.
 */
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
    public class AutomaticRepliesExchangeParametersEditor
        : ExchangeParametersEditor, AutomaticRepliesExchangeParametersEditorPresenter._IAutomaticRepliesExchangeParametersEditor
    {
        private AutomaticRepliesEditor automaticRepliesEditor;

        IAutomaticRepliesEditor AutomaticRepliesExchangeParametersEditorPresenter._IAutomaticRepliesExchangeParametersEditor.
            AutoRepliesEditor
        {
            get
            {
                EnsureChildControls();
                return automaticRepliesEditor;
            }
        }
        protected override void CreateChildControls()
        {
            // The base call must come first because it creates the panel that ContentPanel
            // returns. The validation group is copied only once here, so ExchangeValidationGroup
            // must be set before the child controls are built.
            base.CreateChildControls();
            automaticRepliesEditor = new AutomaticRepliesEditor();
            automaticRepliesEditor.ID = "AREdit";
            ContentPanel.Controls.Add(automaticRepliesEditor);
            automaticRepliesEditor.ValidationGroup = ExchangeValidationGroup;
        }

        protected override IPresenter CreatePresenter()
        {
            return new AutomaticRepliesExchangeParametersEditorPresenter(this);
        }
    }
}
