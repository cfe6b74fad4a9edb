/*
 * Declares the bool field parameter view model on top of IWinModel. Its three regions hold which
 * control kind is selected (drop-down, simple check or tristate check), which option panels are
 * visible with custom true and false texts, and what the preview shows.
 */
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionFieldParams.BoolParameters
{
    internal interface IViewModel: IWinModel
    {
        #region Control values info

            bool IsDropDownSelected { get; set; }

            bool IsSimpleCheckSelected { get; set; }

            bool IsTristateCheckSelected { get; set; }

        #endregion

        #region Controls possibilty info

            bool IsDropDownPanelVisible { get; set; }

            bool IsTristateCheckPanelVisible { get; set; }

            string CustomTrueText { get; set; }

            string CustomFalseText { get; set; }

        #endregion

        #region Controls preview stuff

            bool IsDropDownPreviewPanelVisible { get; set; }

            bool IsCheckPreviewPanelVisible { get; set; }

            /// <summary>
            /// A WinForms CheckState, so the preview can be Checked, Unchecked or Indeterminate.
            /// </summary>
            CheckState PreviewCheckState { get; set; }

        #endregion
    }
}
