/*
 * Declares the O365 view model: seven get/set bool flags for field display choices, plus a mutable
 * List<string> of licenses that callers can change in place.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
    internal interface IViewModel
    {
        bool DisplayOnlySpecificFieldsChecked { get; set; }

        bool TenantChecked { get; set; }

        bool LocationChecked { get; set; }

        bool SignInStatusChecked { get; set; }

        bool LicensesChecked { get; set; }

        bool ShowAllChecked { get; set; }

        bool ShowSpecifiedChecked { get; set; }

        List<string> Licenses { get; set; }
    }
}
