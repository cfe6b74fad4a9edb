/*
 * Shows a not-found notice. On load it builds the page title from the shared title template filled
 * with the no-such-object text, and puts that same text in the message label; it keeps no state
 * and reads no request data.
 */
namespace Daldalio.Adaxes.Web.UI.UserControls.ManageDirectory
{
    using System;
    using System.Globalization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Resources;

    public class NonExistentObjectControl : UserControl
    {
        #region event handlers

        /// <summary>
        /// <see cref="Control.OnLoad"/>
        /// </summary>
        /// <param name="e"><see cref="Control.OnLoad"/></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Page.Title = String.Format(
                CultureInfo.CurrentCulture, Strings.TitleTemplate, Strings.NoSuchObject);
            MessageLabel.Text = Strings.NoSuchObject;
        }

        #endregion

        #region Data Members

        protected Image ErrorIcon;
        protected Label MessageLabel;

        #endregion
    }
}
