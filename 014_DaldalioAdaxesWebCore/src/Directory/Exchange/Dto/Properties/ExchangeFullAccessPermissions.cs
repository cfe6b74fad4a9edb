/*
 * Models full-access permissions on a mailbox. ExchangeFullAccessItem describes one trustee with
 * its auto-mapping setting and a reason value, and ExchangeFullAccessPermissions groups an array
 * of such items with a flag for inherited permissions. Both are plain holders: constructors store
 * their arguments as given and properties allow replacement, with no checks that items are
 * distinct or non-null.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeFullAccessItem
    {
        #region private fields

        private DirectoryObjectReferenceDto trustee;
        /// <summary>
        /// Nullable, so an item can carry no auto-mapping value at all as well as true or false.
        /// </summary>
        private bool? autoMapping;
        /// <summary>
        /// Stored independently of autoMapping; the constructor does not check the two against each
        /// other.
        /// </summary>
        private ExchangeAutoMappingCannotEnabledReason autoMappingCannotEnabledReason;

        #endregion private fields

        public ExchangeFullAccessItem(
            DirectoryObjectReferenceDto trustee,
            bool? autoMapping,
            ExchangeAutoMappingCannotEnabledReason autoMappingCannotEnabledReason)
        {
            this.trustee = trustee;
            this.autoMapping = autoMapping;
            this.autoMappingCannotEnabledReason = autoMappingCannotEnabledReason;
        }

        #region public properties

        public DirectoryObjectReferenceDto Trustee
        {
            get => trustee;
            set { trustee = value; }
        }

        public bool? AutoMapping
        {
            get => autoMapping;
            set { autoMapping = value; }
        }

        public ExchangeAutoMappingCannotEnabledReason AutoMappingCannotEnabledReason
        {
            get => autoMappingCannotEnabledReason;
            set { autoMappingCannotEnabledReason = value; }
        }

        #endregion public properties
    }

    public class ExchangeFullAccessPermissions
    {
        #region private fields

        private ExchangeFullAccessItem[] fullAccessItems;
        /// <summary>
        /// Stored alongside the items; nothing in this class filters fullAccessItems by this flag.
        /// </summary>
        private bool includeInheritedPermissions;

        #endregion private fields

        public ExchangeFullAccessPermissions(ExchangeFullAccessItem[] fullAccessItems, bool includeInheritedPermissions)
        {
            this.fullAccessItems = fullAccessItems;
            this.includeInheritedPermissions = includeInheritedPermissions;
        }

        #region public properties

        public ExchangeFullAccessItem[] FullAccessItems
        {
            get => fullAccessItems;
            set { fullAccessItems = value; }
        }

        public bool IncludeInheritedPermissions
        {
            get => includeInheritedPermissions;
            set { includeInheritedPermissions = value; }
        }

        #endregion public properties
    }
}
