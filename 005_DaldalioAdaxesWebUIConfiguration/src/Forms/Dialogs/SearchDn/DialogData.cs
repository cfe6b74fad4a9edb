/*
 * Carries the settings for one object picker: the configuration type and service, which object
 * types are offered, pre-selected and excluded, whether a dialog and business units are used, and
 * the title, prompt and selector texts.
 */
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.SearchDn
{
    internal class DialogData
    {
        internal string ConfigType { get; set; }

        internal Daldalio.Adaxes.Interop.Adsi.PersistentObjects.IAdmService AdmService { get; set; }

        internal string[] SelectedObjectTypes { get; set; }

        internal string[] DefaultObjectTypes { get; set; }

        internal string[] ExcludeObjectTypes { get; set; }

        internal bool UseDialog { get; set; }

        internal bool UseBusinessUnits { get; set; }

        internal string DialogTitleText { get; set; }

        internal string DialogPromptText { get; set; }

        internal string SelectorText { get; set; }

        /// <summary>
        /// The three type lists are copied with ToArray, so the clone's lists can change
        /// independently while the service and strings are shared. All three arrays must be
        /// non-null or ToArray throws.
        /// </summary>
        internal DialogData GetCopy()
        {
            DialogData result = new DialogData
            {
                ConfigType = this.ConfigType,
                AdmService = this.AdmService,
                SelectedObjectTypes = this.SelectedObjectTypes.ToArray(),
                DefaultObjectTypes = this.DefaultObjectTypes.ToArray(),
                ExcludeObjectTypes = this.ExcludeObjectTypes.ToArray(),
                UseDialog = this.UseDialog,
                UseBusinessUnits = this.UseBusinessUnits,
                DialogTitleText = this.DialogTitleText,
                DialogPromptText = this.DialogPromptText,
                SelectorText = this.SelectorText
            };
            return result;
        }
    }
}
