/*
 * Declares settings for one custom command parameter: a string Id, a default value and three
 * flags.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    [Guid("66C973A4-0685-50C2-BF4F-CF2AFF30B35A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomCommandParameterSetting
    {
        string Id { get; set; }

        bool IsOverridden { get; set; }

        /// <summary>
        /// Typed as object, so COM sees it as a VARIANT.
        /// </summary>
        object DefaultValue { get; set; }

        bool IsReadonly { get; set; }

        bool IsVisible { get; set; }
    }
}
