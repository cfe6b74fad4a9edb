namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a snapshot of the automatic Web UI selection parameters.
    /// </summary>
    public class SignInTargetWebUIAutoSelection
    {
        private readonly ADM_WEBUI_AUTOSELECTIONTYPE_ENUM autoSelectionType;
        private ReadOnlyCollection<SignInTargetWebUISelectionRule> rules;
        /// <summary>
        /// Unlike the selection type and rules, the fallback and the error message can still be
        /// changed after construction.
        /// </summary>
        private ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM whenAutoSelectionFails;
        private string autoSelectionErrorMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignInTargetWebUIAutoSelection"/> class.
        /// </summary>
        /// <param name="autoSelectionType">The 'automatic selection' option.</param>
        /// <param name="rules">The collection of rules defining how Web UI configurations should be selected.</param>
        /// <param name="whenAutoSelectionFails">What should happen if automatic selection fails.</param>
        /// <param name="autoSelectionErrorMessage">Automatic selection error message.</param>
        public SignInTargetWebUIAutoSelection(ADM_WEBUI_AUTOSELECTIONTYPE_ENUM autoSelectionType, SignInTargetWebUISelectionRule[] rules,
                                              ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM whenAutoSelectionFails, string autoSelectionErrorMessage)
        {
            this.autoSelectionType = autoSelectionType;
            #pragma warning disable CA1826
            // A null rule array becomes an empty collection, so Rules is never null. The
            // collection wraps the caller's array instead of copying it, so later writes to that
            // array show through.
            this.rules = new ReadOnlyCollection<SignInTargetWebUISelectionRule>(rules ?? System.Array.Empty<SignInTargetWebUISelectionRule>());
            #pragma warning restore CA1826
            this.whenAutoSelectionFails = whenAutoSelectionFails;
            this.autoSelectionErrorMessage = autoSelectionErrorMessage;
        }

        /// <summary>
        /// Gets  the 'automatic selection' option.
        /// </summary>
        public ADM_WEBUI_AUTOSELECTIONTYPE_ENUM AutoSelectionType
        {
            get
            {
                return this.autoSelectionType;
            }
        }

        /// <summary>
        /// Gets the collection of rules defining how Web UI configurations should be selected.
        /// </summary>
        public ReadOnlyCollection<SignInTargetWebUISelectionRule> Rules
        {
            get
            {
                return this.rules;
            }
        }

        /// <summary>
        /// Gets and sets what should happen if automatic selection fails.
        /// </summary>
        public ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM WhenAutoSelectionFails
        {
            get
            {
                return this.whenAutoSelectionFails;
            }
            set
            {
                this.whenAutoSelectionFails = value;
            }
        }

        /// <summary>
        /// Gets and sets automatic selection error message.
        /// </summary>
        public string AutoSelectionErrorMessage
        {
            get
            {
                return this.autoSelectionErrorMessage;
            }
            set
            {
                this.autoSelectionErrorMessage = value;
            }
        }
    }

}
