/*
 * Configuration object for a web interface whose object class is supplied by the caller rather
 * than fixed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models.Directory;
namespace Daldalio.Adaxes.Models.ServiceConfiguration
{
    [SuppressMessage("Design", "CA1056: URI - properties are not to be strings", Justification = "Allow client to use relative URLs")]
    public class WebInterfaceConfigObjectDto : ConfigObjectDtoBase
    {
        /// <summary>
        /// Get-only and set to true by the sole constructor, so it is true for every instance.
        /// </summary>
        public bool CanRestoreDefaults { get; }
        public WebInterfaceConfigObjectDto(Guid guid, string dn, string objectType)
            : base(guid, dn, objectType, DirectoryObjectTypeCode.WebConfig)
        {
            CanRestoreDefaults = true;
        }
    }
}
