/*
 * Converts between interop ADSI types and the web layer's directory types. Many members come in
 * opposite-direction pairs, such as ToAdmObjectReference and ToDirectoryObjectReference,
 * ToAdmByteQuantifiedSize and ToLargeInteger, and the two column-settings methods. Others derive
 * display names, property values, exceptions and operation results from interop objects.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory
{
    public interface IAdsiConvert
    {
        /// <summary>
        /// Exposes the single-value converter, so callers holding this interface can reach it
        /// without a separate dependency.
        /// </summary>
        IDirectoryPropertyValueConverter PropertyValueConverter { get; }

        /// <summary>
        /// Four overloads build a display name from whichever identifier the caller has: a path, a
        /// DN, a reference or a key.
        /// </summary>
        string ToDisplayName(AdsPath adsPath);

        string ToDisplayName(DN dn);

        string ToDisplayName(DirectoryObjectReference directoryObjectReference);

        string ToDisplayName(DirectoryObjectKey key);
        
        string ToShortDisplayName(DN dn);

        /// <summary>
        /// Same input as the one-argument form, but it also returns a flag through isObjectDeleted.
        /// </summary>
        string ToShortDisplayName(DN dn, out bool isObjectDeleted);

        string GetObjectDomainName(AdsPath adsPath);

        DirectoryObjectKey ToDirectoryObjectKey(AdsPath adsPath);

        DirectoryObjectReference ToDirectoryObjectReference(IAdmObjectReference objectReference);

        /// <summary>
        /// The valueRefsAllowed switch also appears on FromAdmSelectObjectParameters and
        /// FromAdmPredefinedObject, all of which convert in the Adm-to-web direction.
        /// </summary>
        DirectoryObjectReference ToDirectoryObjectReference(IAdmObjectReference objectReference, bool valueRefsAllowed);

        AdmObjectReference ToAdmObjectReference(DirectoryObjectReference directoryObjectReference);

        /// <summary>
        /// This second overload builds an interop reference from an Exchange configuration
        /// identifier instead of a web reference.
        /// </summary>
        AdmObjectReference ToAdmObjectReference(ExchangeConfigurationObjectIdentifier identifier);

        Daldalio.Adaxes.Adsi.Exchange.AdmByteQuantifiedSize ToAdmByteQuantifiedSize(LargeInteger largeInteger);

        LargeInteger ToLargeInteger(Daldalio.Adaxes.Interop.Adsi.Exchange.IAdmByteQuantifiedSize byteQuantifiedSize);

        /// <summary>
        /// Reads the reference according to two enums: the Exchange reference type, and which
        /// identifier form to produce (DN, Guid or Name).
        /// </summary>
        ExchangeConfigurationObjectIdentifier ToExchangeConfigurationObjectIdentifier(IAdmObjectReference reference, Daldalio.Adaxes.Adsi.Exchange.ExchangeConfigurationObjectReferenceType type, ExchangeConfigurationObjectIdentifierType identifierType);

        string GetExchangeConfigurationObjectName(IAdmObjectReference reference, ExchangeConfigurationObjectType type);

        string GetObjectDN(IAdmObjectReference reference);

        string GetObjectGuid(IAdmObjectReference reference);

        /// <summary>
        /// Three generic readers: two read by attribute name from a reference or from a search
        /// result, and GetSinglePropertyValue reads from an IADs object. The caller chooses T.
        /// </summary>
        T GetPropertyValue<T>(IAdmObjectReference objectReference, string attributeName);

        T GetPropertyValue<T>(IAdmSearchResult searchResult, string attributeName);

        T GetSinglePropertyValue<T>(IADs obj, string attributeName);

        string ExtractObjectName(DN objectDN);

        System.Exception NormalizeException(System.Exception comException);

        /// <summary>
        /// Builds one OperationResult from the last-operation interface, an exception and an object
        /// DN.
        /// </summary>
        OperationResult CreateLastOperationResult(IAdmLastOperationOps lastOperationOps, System.Exception operationException, string actualObjectDN);

        /// <summary>
        /// Turns an execution log into a list of result messages.
        /// </summary>
        IList<OperationResultMessage> CreateMessagesFromExecutionLog(Daldalio.Adaxes.Interop.IAdmExecutionLogEntryCollection executionLog);

        byte[] ConvertPasswordToUnicodePwd(string password);

        IAdmSelectObjectParameters ToAdmSelectObjectParameters(SelectObjectParameters parameters);

        SelectObjectParameters FromAdmSelectObjectParameters(IAdmSelectObjectParameters admParameters,
                                                             bool valueRefsAllowed);

        void CopyToAdmPredefinedObject(PredefinedDirectoryObject predefineObject, IAdmPredefinedObject admPredefineObject);

        PredefinedDirectoryObject FromAdmPredefinedObject(IAdmPredefinedObject admPredefineObject, bool valueRefsAllowed);

        /// <summary>
        /// Both group methods read the same int, deriving a type and a scope from a single stored
        /// value.
        /// </summary>
        DirectoryGroupType ExtractGroupType(int groupTypeValue);

        DirectoryGroupScope ExtractGroupScope(int groupTypeValue);

        /// <summary>
        /// Converts column settings of list view columns to DTO.
        /// </summary>
        /// <param name="admColumnSettings">Column settings to convert.</param>
        /// <returns>List view columns DTO object.</returns>
        ListViewColumns FromAdmColumnSettings(IAdmColumnSettings admColumnSettings);

        /// <summary>
        /// Converts list view columns to column settings.
        /// </summary>
        /// <param name="columnSettings">List view columns DTO to convert.</param>
        /// <returns>Column settings.</returns>
        IAdmColumnSettings ToAdmColumnSettings(ListViewColumns columnSettings);
    }
}
