using System;
using System.Collections;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Mailbox featuers collection.
    /// </summary>
    [ComVisible(true)]
    [Guid("F42274B6-300A-4301-B679-6A06CF0CDC09")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxFeatureCollection : 
        IAdmExchangeParametersContainer,
        IEnumerable
    {
        
        /// <summary>
		/// Returns a number of elements in the collection.
        /// </summary>
        int Count { get; }


        /// <summary>
        /// Adds a mailbox feature to the collection.
        /// </summary>
        /// <param name="featureArg">AdmExchangeMailboxFeatureParameters object.</param>
        void Add(IAdmExchangeMailboxFeature featureArg);

        

        /// <summary>
        /// Creates mailbox feature object with specified feature type.
        /// </summary>
        IAdmExchangeMailboxFeature Create(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg);


        /// <summary>
		/// Removes all features from the collection.
        /// </summary>
        void Clear();


        /// <summary>
        /// Retrieves mailbox feature with specified feature type.
        /// </summary>
        /// <param name="featureTypeArg">Mailbox feature type.</param>
        /// <returns>AdmExchangeMailboxFeatureParameters object with specified feature type.</returns>
        IAdmExchangeMailboxFeature GetItemByType(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg);


        /// <summary>
        /// Retrieves an item from the collection.
        /// </summary>
        /// <param name="indexArg">One-based index into the collection.</param>
        /// <returns>AdmExchangeMailboxFeatureParameters object.</returns>
        IAdmExchangeMailboxFeature GetItemByIndex(int indexArg);





        /// <summary>
        /// Removes a mailbox feature from the collection.
        /// </summary>
        /// <param name="featureTypeArg">AdmExchangeMailboxFeatureParameters object.</param>
        void Remove(ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM featureTypeArg);      
    }
}
