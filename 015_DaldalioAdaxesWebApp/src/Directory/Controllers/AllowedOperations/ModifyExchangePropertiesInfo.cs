/*
 * Describes the modifyExchangeProperties operation together with the Exchange property operations
 * that may be changed. A null array throws ArgumentNullException, and the same array instance is
 * returned by AllowedProperties.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.AllowedOperations
{
    public class ModifyExchangePropertiesInfo : DirectoryObjectOperationInfo
    {
        private readonly ADM_EXCHANGEOPS_ENUM[] allowedProperties;

        public ModifyExchangePropertiesInfo(ADM_EXCHANGEOPS_ENUM[] allowedProperties)
            : base(ModifyExchangeProperties)
        {
            if (allowedProperties == null)
            {
                throw new ArgumentNullException(nameof(allowedProperties));
            }

            this.allowedProperties = allowedProperties;
        }

        public ADM_EXCHANGEOPS_ENUM[] AllowedProperties
        {
            get { return allowedProperties; }
        }
    }
}
