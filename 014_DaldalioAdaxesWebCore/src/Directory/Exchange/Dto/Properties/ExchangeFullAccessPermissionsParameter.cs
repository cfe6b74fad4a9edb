/*
 * Wraps an ExchangeFullAccessPermissions object, which holds the item array and the
 * inherited-permissions flag, together with the shared warnings array. The constructor keeps the
 * reference as given, so null passes through, and changes made through either reference are
 * visible through both.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeFullAccessPermissionsParameter : ExchangeBaseParameter
    {
        #region private fields

        private ExchangeFullAccessPermissions fullAccessPermissions;

        #endregion private fields

        public ExchangeFullAccessPermissionsParameter(ExchangeFullAccessPermissions fullAccessPermissions, string[] warnings)
            : base(warnings)
        {
            this.fullAccessPermissions = fullAccessPermissions;
        }

        #region public properties

        public ExchangeFullAccessPermissions FullAccessPermissions
        {
            get => fullAccessPermissions;
            set { fullAccessPermissions = value; }
        }

        #endregion public properties
    }
}
