/*
 * Data carrier for a configuration container object: it forwards every argument to the base
 * constructor and always fixes the type code to DirectoryObjectTypeCode.General.
 */
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
    public class AdaxesConfigurationContainerDto : AdaxesConfigurationObjectDto
    {
        public AdaxesConfigurationContainerDto(Guid guid, string dn, string objectType, string displayName, DirectoryType directoryType, string rootContainerDn) :
            base(guid, dn, objectType, DirectoryObjectTypeCode.General, displayName, directoryType, rootContainerDn)
        {
        }
    }
}
