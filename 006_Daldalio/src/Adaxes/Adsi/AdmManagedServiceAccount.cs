using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Represents managed service account.
    /// </summary>
    [DirectoryObjectType("msDS-ManagedServiceAccount", Extending = "adm-User")]
    [DirectoryObjectType("msDS-GroupManagedServiceAccount", Extending = "adm-GroupManagedServiceAccountExtendingObject")]
    [DirectoryObjectType("msDS-DelegatedManagedServiceAccount", Extending = "adm-DelegatedManagedServiceAccountExtendingObject")]
    public class AdmManagedServiceAccount : AdmUser
    {
        #region Initialization
        /// <summary>
        /// Initializes a new instance of the <see cref="AdmManagedServiceAccount"/> class.
        /// </summary>
        public AdmManagedServiceAccount()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmManagedServiceAccount"/> class.
        /// </summary>
        /// <param name="objectInfo">Information about the object.</param>
        /// <param name="entry">Entry in search result.</param>
        public AdmManagedServiceAccount(AdmObjectInfo objectInfo, AdmSearchResult entry)
            : base(objectInfo, entry)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds custom property handlers to the managed service account <paramref name="handlers"/>.
        /// </summary>
        /// <param name="handlers">Custom property handlers to be added to the managed service account.</param>
        protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
        {
            base.AddCustomPropertyHandlers(handlers);
            // The base handlers are added first, so this collection comes after them in the list.
            handlers.Add(customPropertyHandlers);
        }
        #endregion

        #region Fields
        /// <summary>
        /// One shared, static handler set maps the Adaxes property onto msDS-GroupMSAMembership for
        /// every instance of this class.
        /// </summary>
        private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
            new CustomPropertyHandlerCollection
            (
                new AllowedPrincipalsPropertyHandler
                (
                    "adm-PrincipalsAllowedToRetrieveManagedPassword"
                    , "msDS-GroupMSAMembership"
                )
            );
        #endregion
    }
}
