/*
 * Declares the dual COM interface for a section showing Exchange properties. It adds an editable
 * flag and the settings type that IAdmWebUIExchangeTasksOperation.EditExchangePropertiesSettings
 * also uses.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// A section for mail settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("0D7AA0E2-1FAC-5020-8D84-4FD5D045E96E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePropertiesSection : IAdmWebUIDirectoryObjectViewSection
    {
        bool IsEditable { get; set; }

        /// <summary>
        /// Same type as IAdmWebUIExchangeTasksOperation.EditExchangePropertiesSettings.
        /// </summary>
        IAdmWebUIExchangePropertiesSettings Parameters { get; set; }
    }
}
