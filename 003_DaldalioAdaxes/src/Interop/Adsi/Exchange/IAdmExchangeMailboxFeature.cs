using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Base for all mailbox features. FeatureType is the key by which the feature collection finds
    /// and removes items.
    /// </summary>
    [ComVisible(true)]
    [Guid("D1F93A69-C073-4F8C-84C0-7A5BBEEE6D80")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxFeature
    {
		/// <summary>
		/// Flag signaling presence of modified values in feature parameters object.
		/// </summary>
		bool ContainsModifications { get; }


		/// <summary>
		/// Type of the mailbox feature.
		/// </summary>
		ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType { get; }


		/// <summary>
		/// Indicates whether the mailbox feature is enabled or not.
		/// </summary>
		bool Enabled { get; set; }


		/// <summary>
		/// Modification state of 'Enabled' property.
		/// </summary>
        bool EnabledModificationEnabled { get; set; }


		/// <summary>
		/// Parameters for this feature.
		/// </summary>
        object EnableParameters { get; set; }


		/// <summary>
		/// Shows if modification of 'EnableParameters' property is allowed. 
		/// </summary>
        bool ParametersModificationsEnabled { get; set; }


		/// <summary>
        /// Text of the error message. Null reference if success or error.
		/// </summary>
        string LoadParametersErrorMessage { get; }


		/// <summary>
		/// Resets the feature parameters to their default values.
		/// </summary>
		void Reset ();


		/// <summary>
		/// Marks all properties as unmodified.
		/// </summary>
		void MarkAllParametersAsUnmodified();
    }
}
