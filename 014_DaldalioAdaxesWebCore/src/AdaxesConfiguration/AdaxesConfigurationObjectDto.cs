/*
 * Base data carrier for configuration objects that adds a root container DN to the directory
 * object data. It is built either from explicit values or by copying another instance, and the DN
 * stays mutable through RootContainerDN afterwards.
 */
using System;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
    public abstract class AdaxesConfigurationObjectDto : DirectoryObjectDto
    {
        #region Fields

        private string rootContainerDn;

        #endregion

        protected AdaxesConfigurationObjectDto(
            Guid guid, 
            string dn, 
            string objectType,
            DirectoryObjectTypeCode objectTypeCode, 
            string displayName, 
            DirectoryType directoryType, 
            string rootContainerDn) :
                base(guid, dn, objectType, objectTypeCode, displayName, directoryType)
        {
            this.rootContainerDn = rootContainerDn;
        }

        protected AdaxesConfigurationObjectDto(AdaxesConfigurationObjectDto prototype) : 
            base(prototype)
        {
            // This check runs only after base(prototype) has already received the argument, so it
            // guards the field copy below.
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            rootContainerDn = prototype.rootContainerDn;
        }

        #region Public Properies

        public string RootContainerDN
        {
            get { return rootContainerDn; }
            set { rootContainerDn = value; }
        }
        #endregion
    }
}
