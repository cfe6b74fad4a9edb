/*
 * Holds the bindable state of the boolean editor settings: which of the three modes is selected,
 * the custom true and false texts, and the flags and check state for the panels and previews.
 * Every setter goes through ViewModelBase.Set with a PropertyChangedEventArgs built once per type,
 * so listeners can react to individual properties by name. The class applies no rules of its own;
 * the Presenter keeps the mode flags and panels consistent, and the Translator loads and stores
 * the values.
 */
using System.ComponentModel;
using Daldalio.Adaxes.WinForms.Common.MVP;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters
{
    internal class ViewModel : ViewModelBase, IViewModel, IWinModel
    {
        /// <summary>
        /// Mode flags. The Presenter keeps the drop-down and simple-check flags opposite, while the
        /// tristate flag only refines the checkbox mode.
        /// </summary>
        private bool isDropDownSelected;
        private bool isSimpleCheckSelected;
        private bool isTristateCheckSelected;

        public bool IsDropDownSelected
        {
            get { return isDropDownSelected; }
            // Set receives the cached args for this property instead of a new object for each
            // notification.
            set { Set(ref isDropDownSelected, value, isDropDownSelectedChangeArgs); }
        }
        public bool IsSimpleCheckSelected
        {
            get { return isSimpleCheckSelected; }
            set { Set(ref isSimpleCheckSelected, value, isSimpleCheckSelectedChangeArgs); }
        }
        public bool IsTristateCheckSelected
        {
            get { return isTristateCheckSelected; }
            set { Set(ref isTristateCheckSelected, value, isTristateCheckSelectedChangeArgs); }
        }

        /// <summary>
        /// Panel visibility and the custom labels for drop-down mode. Blank labels mean
        /// DefaultTrueText and DefaultFalseText.
        /// </summary>
        private bool isDropDownPanelVisible;
        private bool isTristateCheckPanelVisible;
        private string customTrueText;
        private string customFalseText;

        public bool IsDropDownPanelVisible
        {
            get { return isDropDownPanelVisible; }
            set { Set(ref isDropDownPanelVisible, value, isDropDownPanelVisibleChangeArgs); }
        }
        public bool IsTristateCheckPanelVisible
        {
            get { return isTristateCheckPanelVisible; }
            set { Set(ref isTristateCheckPanelVisible, value, isTristateCheckPanelVisibleChangeArgs); }
        }
        public string CustomTrueText
        {
            get { return customTrueText; }
            set { Set(ref customTrueText, value, customTrueTextChangeArgs); }
        }
        public string CustomFalseText
        {
            get { return customFalseText; }
            set { Set(ref customFalseText, value, customFalseTextChangeArgs); }
        }

        private bool isDropDownPreviewPanelVisible;
        private bool isCheckPreviewPanelVisible;
        /// <summary>
        /// Starts as CheckState.Unchecked, the enum default, until the Presenter sets Checked or
        /// Indeterminate.
        /// </summary>
        private CheckState previewCheckState;

        public bool IsDropDownPreviewPanelVisible
        {
            get { return isDropDownPreviewPanelVisible; }
            set { Set(ref isDropDownPreviewPanelVisible, value, isDropDownPreviewPanelVisibleChangeArgs); }
        }
        public bool IsCheckPreviewPanelVisible
        {
            get { return isCheckPreviewPanelVisible; }
            set { Set(ref isCheckPreviewPanelVisible, value, isCheckPreviewPanelVisibleChangeArgs); }
        }
        public CheckState PreviewCheckState
        {
            get { return previewCheckState; }
            set { Set(ref previewCheckState, value, previewCheckStateChangeArgs); }
        }

        /// <summary>
        /// Read from the resource strings on every access rather than cached. Both the Translator
        /// and the Presenter's validation compare against these values.
        /// </summary>
        internal static string DefaultTrueText
        {
            get { return Resources.Strings.Yes; }
        }
        internal static string DefaultFalseText
        {
            get { return Resources.Strings.No; }
        }

        /// <summary>
        /// Each args object is created from an IViewModel expression, so IViewModel must expose
        /// these properties. The Presenter compares PropertyName against names taken from ViewModel
        /// lambdas, and both must resolve to the same member name for its dispatch to work.
        /// </summary>
        private static readonly PropertyChangedEventArgs isDropDownSelectedChangeArgs =
            CreateArgs<IViewModel>(m => m.IsDropDownSelected);

        private static readonly PropertyChangedEventArgs isSimpleCheckSelectedChangeArgs =
            CreateArgs<IViewModel>(m => m.IsSimpleCheckSelected);

        private static readonly PropertyChangedEventArgs isTristateCheckSelectedChangeArgs =
            CreateArgs<IViewModel>(m => m.IsTristateCheckSelected);

        private static readonly PropertyChangedEventArgs isDropDownPanelVisibleChangeArgs =
            CreateArgs<IViewModel>(m => m.IsDropDownPanelVisible);

        private static readonly PropertyChangedEventArgs isTristateCheckPanelVisibleChangeArgs =
            CreateArgs<IViewModel>(m => m.IsTristateCheckPanelVisible);

        private static readonly PropertyChangedEventArgs customTrueTextChangeArgs =
            CreateArgs<IViewModel>(m => m.CustomTrueText);

        private static readonly PropertyChangedEventArgs customFalseTextChangeArgs =
            CreateArgs<IViewModel>(m => m.CustomFalseText);

        private static readonly PropertyChangedEventArgs isDropDownPreviewPanelVisibleChangeArgs =
            CreateArgs<IViewModel>(m => m.IsDropDownPreviewPanelVisible);

        private static readonly PropertyChangedEventArgs isCheckPreviewPanelVisibleChangeArgs =
            CreateArgs<IViewModel>(m => m.IsCheckPreviewPanelVisible);

        private static readonly PropertyChangedEventArgs previewCheckStateChangeArgs =
            CreateArgs<IViewModel>(m => m.PreviewCheckState);
    }
}
