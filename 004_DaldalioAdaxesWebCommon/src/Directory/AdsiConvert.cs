/*
 * Translates between the directory-access layer's COM/ADSI objects and the web layer's own models:
 * paths, keys, object references, Exchange identifiers, sizes, selection parameters, predefined
 * objects, column settings and operation results. Most conversions come in pairs (To/From), and
 * reading in one direction and writing back in the other should give the same data for the kinds
 * the switch statements cover. Many methods start from an IAdmObjectReference and resolve its DN,
 * GUID or properties through GetObjectDN, GetObjectGuid and GetPropertyValue, which fall back
 * quietly when the search result is missing or throws. COM failures are either swallowed where a
 * value may be absent or passed through NormalizeException, which maps known HRESULTs to typed
 * exceptions. The only instance state is the injected property value converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	public class AdsiConvert : IAdsiConvert
	{
		/// <summary>
		/// The converter is required because it is the only state this class holds and is exposed
		/// unchanged through PropertyValueConverter.
		/// </summary>
		public AdsiConvert(IDirectoryPropertyValueConverter propertyValueConverter)
		{
			if (propertyValueConverter == null)
			{
				throw new ArgumentNullException("propertyValueConverter");
			}
			this.propertyValueConverter = propertyValueConverter;
		}

		public IDirectoryPropertyValueConverter PropertyValueConverter
		{
			get { return propertyValueConverter; }
		}

		/// <summary>
		/// GUID paths render as 32 hex digits with no hyphens or braces ("N" format). SID paths use
		/// the SID's own string form. DN paths go through the DN overload. Any other path type
		/// returns the raw path string.
		/// </summary>
		public string ToDisplayName(AdsPath adsPath)
		{
			if (adsPath == null)
			{
				throw new ArgumentNullException("adsPath");
			}
			switch (adsPath.PathType)
			{
				case AdsPathType.GUID:
					return adsPath.Guid.ToString("N", CultureInfo.InvariantCulture);
				case AdsPathType.SID:
					return adsPath.Sid.ToString();
				case AdsPathType.DN:
					DN dn = new DN(adsPath.DN);
					return ToDisplayName(dn);
			}
			return adsPath.Path;
		}

		/// <summary>
		/// Only DN paths carry a domain; GUID and SID paths return null rather than being resolved.
		/// </summary>
		public string GetObjectDomainName(AdsPath adsPath)
		{
			if (adsPath == null)
			{
				throw new ArgumentNullException("adsPath");
			}
			if (adsPath.PathType != AdsPathType.DN)
			{
				return null;
			}
			return Transform.ExtractDomainNameFromDN(new DN(adsPath.DN));
		}

		/// <summary>
		/// Builds "short name (parent)" from the parent's name as rendered by CanonicalNameBuilder.
		/// A single-RDN DN, or one whose leaf is a dc component, returns just the short name, since
		/// a domain needs no parent suffix.
		/// </summary>
		public string ToDisplayName(DN dn)
		{
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}
			string displayName = ToShortDisplayName(dn);
			if (dn.Rdns.Count == 1 ||
				StringComparer.OrdinalIgnoreCase.Equals(dn.Leaf.Type, "dc"))
			{
				return displayName;
			}
			return displayName + " (" + CanonicalNameBuilder.BuildObjectName(dn.Parent, false) + ")";
		}

		public string ToDisplayName(DirectoryObjectReference directoryObjectReference)
		{
			if (directoryObjectReference == null)
			{
				throw new ArgumentNullException("directoryObjectReference");
			}
			if (directoryObjectReference.RefObjectInfo != null)
			{
				return ToDisplayName(new DN(directoryObjectReference.RefObjectInfo.DN));
			}
			if (directoryObjectReference.ReferenceType == DirectoryObjectReferenceType.DirectoryObject)
			{
				return ToDisplayName(((ConcreteDirectoryObjectReference) directoryObjectReference).Key);
			}
			return directoryObjectReference.ToString();
		}

		public string ToDisplayName(DirectoryObjectKey key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			DNDirectoryObjectKey dnKey = key as DNDirectoryObjectKey;
			if (dnKey == null)
			{
				return key.ToString();
			}
			return ToDisplayName(dnKey.DN);
		}

		/// <summary>
		/// Wrapper for callers that do not care whether the object is a deleted one.
		/// </summary>
		public string ToShortDisplayName(DN dn)
		{
			bool isDeleted;
			return ToShortDisplayName(dn, out isDeleted);
		}

		/// <summary>
		/// For a dc leaf the whole DN is turned into a domain name. If that yields nothing, or for
		/// any other leaf, the leaf value is used. A deleted-object marker is cut off there, so
		/// "Smith\nDEL:..." becomes "Smith" and the out flag is set.
		/// </summary>
		public string ToShortDisplayName(DN dn, out bool isObjectDeleted)
		{
			if (dn == null)
			{
				throw new ArgumentNullException("dn");
			}
			Rdn leaf = dn.Leaf;
			isObjectDeleted = false;
			string name = null;
			if (StringComparer.OrdinalIgnoreCase.Equals(leaf.Type, "dc"))
			{
				name = Transform.ExtractDomainNameFromDN(dn);
			}
			if (String.IsNullOrEmpty(name))
			{
				name = leaf.Value;
				int pos = name.IndexOf(DeletedObjectSuffix, StringComparison.Ordinal);
				// pos > 0 means a value that starts with the marker is left intact and not flagged
				// as deleted.
				if (pos > 0)
				{
					isObjectDeleted = true;
					name = name.Substring(0, pos);
				}
			}
			return name;
		}

		/// <summary>
		/// DN, GUID and SID are the only path types a key can be built from; anything else throws
		/// NotSupportedException.
		/// </summary>
		public DirectoryObjectKey ToDirectoryObjectKey(AdsPath adsPath)
		{
			if (adsPath == null)
			{
				throw new ArgumentNullException("adsPath");
			}
			switch (adsPath.PathType)
			{
				case AdsPathType.DN:
					return new DNDirectoryObjectKey(adsPath.DN);
				case AdsPathType.GUID:
					return new GuidDirectoryObjectKey(adsPath.Guid);
				case AdsPathType.SID:
					return new SidDirectoryObjectKey(adsPath.Sid);
			}
			throw new NotSupportedException();
		}

		/// <summary>
		/// Picks the key with the priority DN, then GUID, then SID, then template, then identifier,
		/// and returns null if none is set. Details about the referenced object (type, GUID, SID,
		/// recipient type, group scope and type) are collected from the attached search result
		/// first. They are attached to DN, GUID, SID and identifier references but not to
		/// templates.
		/// </summary>
		public DirectoryObjectReference ToDirectoryObjectReference(IAdmObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			DirectoryObjectReferenceReferencedObjectInfo refObjectInfo = null;

			try
			{
				IAdmSearchResult admSearchResult = objectReference.SearchResult;
				if (admSearchResult != null)
				{
					// Object info is built only when a DN can be resolved; its leaf value becomes
					// the name.
					string dn = GetObjectDN(objectReference);
					if (dn != null)
					{
						string name = new DN(dn).Leaf.Value;
						AdmSearchResult searchResult = AdmSearchResult.ToAdmSearchResult(admSearchResult);

						string objectType = searchResult.ObjectType;
						Guid objectGuid = Guid.Empty;
						if (searchResult.ContainsProperty("objectGuid"))
						{
							byte[] bytes = (byte[]) searchResult.Properties["objectGuid"].Value;
							objectGuid = new Guid(bytes);
						}
						Sid objectSid = null;
						if (searchResult.ContainsProperty("objectSid"))
						{
							objectSid = new Sid((byte[]) searchResult.Properties["objectSid"].Value, 0);
						}
						long exchangeRecipientTypeDetails = 0;
						if (searchResult.ContainsProperty("msExchRecipientTypeDetails"))
						{
							exchangeRecipientTypeDetails = (long)searchResult.Properties["msExchRecipientTypeDetails"].Value;
						}
						// Groups get a richer info type. Without a groupType property they default
						// to Local scope and Distribution type.
						if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "group"))
						{
							DirectoryGroupScope groupScope = DirectoryGroupScope.Local;
							DirectoryGroupType groupType = DirectoryGroupType.Distribution;
							if (searchResult.Properties.Contains("groupType"))
							{
								int groupTypeValue = (int)searchResult.Properties["groupType"].Value;
								groupScope = ExtractGroupScope(groupTypeValue);
								groupType = ExtractGroupType(groupTypeValue);
							}
							refObjectInfo = new DirectoryObjectReferenceReferencedGroupInfo(dn, objectGuid, objectSid,
																							name, exchangeRecipientTypeDetails, groupType, groupScope);
						}
						else
						{
							refObjectInfo = new DirectoryObjectReferenceReferencedObjectInfo(objectType, dn,
																							 objectGuid, objectSid,
																							 name, exchangeRecipientTypeDetails);
						}
					}
				}
			}
			catch (COMException e)
			{
				// A search result that lacks a requested property is tolerated, and the reference
				// is still returned, just without object info. Other COM errors are mapped by
				// NormalizeException and rethrown.
				const int E_ADS_PROPERTY_NOT_SET = unchecked((int)0x80005005);
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_SET)
				{
					throw NormalizeException(e);
				}
			}

			if (!String.IsNullOrEmpty(objectReference.ObjectDN))
			{
				return new ConcreteDirectoryObjectReference(
					new DNDirectoryObjectKey(objectReference.ObjectDN), refObjectInfo);
			}

			if (!String.IsNullOrEmpty(objectReference.ObjectGuid))
			{
				return new ConcreteDirectoryObjectReference(
					new GuidDirectoryObjectKey(new Guid(objectReference.ObjectGuid)), refObjectInfo);
			}

			if (!String.IsNullOrEmpty(objectReference.ObjectSid))
			{
				return new ConcreteDirectoryObjectReference(
					new SidDirectoryObjectKey(new Sid(objectReference.ObjectSid)), refObjectInfo);
			}

			if (!String.IsNullOrEmpty(objectReference.Template))
			{
				return new TemplateDirectoryObjectReference(objectReference.Template);
			}

			// Identifier-only references are unresolved. When no search result supplied info, the
			// DisplayName is used so the reference still shows a readable name.
			if (!String.IsNullOrEmpty(objectReference.Identifier))
			{
				if (refObjectInfo == null)
				{
					// Create a 'fake' object info from the value of 'DisplayName' property
					if (!String.IsNullOrEmpty(objectReference.DisplayName))
					{
						refObjectInfo = new DirectoryObjectReferenceReferencedObjectInfo("top", null, Guid.Empty, null, objectReference.DisplayName, 0);
					}
				}
				return new UnknownDirectoryObjectReference(AdmObjectReference.ToAdmObjectReference(objectReference).UnknownObjectId, refObjectInfo, ((IAdmObjectReference2)objectReference).DetailedDisplayName);
			}

			return null;
		}

		/// <summary>
		/// With valueRefsAllowed false, template references are turned into null; other reference
		/// types pass through.
		/// </summary>
		public DirectoryObjectReference ToDirectoryObjectReference(IAdmObjectReference objectReference, bool valueRefsAllowed)
		{
			DirectoryObjectReference directoryObjectReference = ToDirectoryObjectReference(objectReference);

			if (directoryObjectReference != null && !valueRefsAllowed &&
				directoryObjectReference.ReferenceType == DirectoryObjectReferenceType.Template)
			{
				return null;
			}

			return directoryObjectReference;
		}

		/// <summary>
		/// Inverse of ToDirectoryObjectReference for concrete, template and unknown references; any
		/// other reference type yields null. A concrete key that is neither GUID nor SID is written
		/// to ObjectDN as its string form.
		/// </summary>
		public AdmObjectReference ToAdmObjectReference(DirectoryObjectReference directoryObjectReference)
		{
			if (directoryObjectReference == null)
			{
				return null;
			}

			switch (directoryObjectReference.ReferenceType)
			{
				case DirectoryObjectReferenceType.DirectoryObject:
				{
					AdmObjectReference reference = new AdmObjectReference();
					ConcreteDirectoryObjectReference dirRef = (ConcreteDirectoryObjectReference) directoryObjectReference;
					if (dirRef.Key is GuidDirectoryObjectKey)
					{
						reference.ObjectGuid = dirRef.Key.ToString();
					}
					else if (dirRef.Key is SidDirectoryObjectKey)
					{
						reference.ObjectSid = dirRef.Key.ToString();
					}
					else
					{
						reference.ObjectDN = dirRef.Key.ToString();
					}
					return reference;
				}
				case DirectoryObjectReferenceType.Template:
				{
					AdmObjectReference reference = new AdmObjectReference();
					TemplateDirectoryObjectReference templateRef = (TemplateDirectoryObjectReference) directoryObjectReference;
					reference.Template = templateRef.Template;
					return reference;
				}
				case DirectoryObjectReferenceType.UnknownObject:
				{
					UnknownDirectoryObjectReference unknownRef =
						(UnknownDirectoryObjectReference) directoryObjectReference;
					AdmObjectReference reference = new AdmObjectReference();
					reference.UnknownObjectId = unknownRef.Identifier;
					return reference;
				}
			}
			return null;
		}

		/// <summary>
		/// Maps each identifier type to the matching factory; an identifier of any other type
		/// yields null.
		/// </summary>
		public AdmObjectReference ToAdmObjectReference(
			ExchangeConfigurationObjectIdentifier identifier)
		{
			if (identifier == null)
			{
				return null;
			}

			AdmObjectReference reference = null;
			switch (identifier.Type)
			{
				case 
					ExchangeConfigurationObjectIdentifierType.DN:
					 reference = AdmObjectReference.CreateFromDN(identifier.Value);
					break;
				case 
					ExchangeConfigurationObjectIdentifierType.Guid:
					 reference = AdmObjectReference.CreateFromGuid(new Guid(identifier.Value));
					break;
				case 
					ExchangeConfigurationObjectIdentifierType.Name:
					 reference = AdmObjectReference.CreateFromCustomId(identifier.Value);
					break;
			}
			return reference;
		}

		/// <summary>
		/// A null large integer yields null rather than a zero size.
		/// </summary>
		public AdmByteQuantifiedSize ToAdmByteQuantifiedSize(LargeInteger largeInteger)
		{
			if (largeInteger == null)
			{
				return null;
			}

			return new AdmByteQuantifiedSize(largeInteger.ToLong());
		}

		/// <summary>
		/// The total size is copied by its 32-bit halves, so the value is preserved bit for bit.
		/// </summary>
		public LargeInteger ToLargeInteger(IAdmByteQuantifiedSize byteQuantifiedSize)
		{
			if (byteQuantifiedSize == null)
			{
				return null;
			}

			return new LargeInteger(byteQuantifiedSize.TotalSize.HighPart, byteQuantifiedSize.TotalSize.LowPart);
		}

		/// <summary>
		/// The requested identifierType decides which value is read. DN and Guid return null when
		/// the reference cannot supply that value. Every other type becomes a Name identifier built
		/// from the unknown-object id. The reference's DisplayName is carried along as the
		/// identifier's comment.
		/// </summary>
		public ExchangeConfigurationObjectIdentifier ToExchangeConfigurationObjectIdentifier(IAdmObjectReference reference,
			ExchangeConfigurationObjectReferenceType type,
			ExchangeConfigurationObjectIdentifierType identifierType)
		{
			if (reference == null)
			{
				return null;
			}

			ExchangeConfigurationObjectIdentifier identifier = null;
			string comment = reference.DisplayName;
			switch (identifierType)
			{
				case ExchangeConfigurationObjectIdentifierType.DN:
				{
					string dn = GetObjectDN(reference);
					if (!String.IsNullOrEmpty(dn))
					{
						identifier = new ExchangeConfigurationObjectIdentifier(ExchangeConfigurationObjectIdentifierType.DN, dn, comment);
					}
				}
					break;
				case ExchangeConfigurationObjectIdentifierType.Guid:
				{
					string guid = GetObjectGuid(reference);
					if (!String.IsNullOrEmpty(guid))
					{
						identifier = new ExchangeConfigurationObjectIdentifier(ExchangeConfigurationObjectIdentifierType.Guid, guid, comment);
					}
				}
					break;
				default:
				{
					AdmObjectReference adsiReference = AdmObjectReference.ToAdmObjectReference(reference);
					string identifierValue;
					// For expansion servers the unknown id is parsed as a legacy DN and only its
					// local directory part is kept. An unparsable id gives a null value.
					if (type == ExchangeConfigurationObjectReferenceType.ExpansionServer)
					{
						identifierValue = ExtractExpansionServerName(adsiReference.UnknownObjectId);
					}
					else
					{
						identifierValue = adsiReference.UnknownObjectId;
					}
					identifier = new ExchangeConfigurationObjectIdentifier(ExchangeConfigurationObjectIdentifierType.Name, identifierValue, comment);
				}
					break;
			}
			return identifier;
		}

		/// <summary>
		/// Tries the DN first, using the leaf value or the domain name for dc leaves. Next comes
		/// the GUID string, and last the unknown-object id, with the same expansion-server parsing
		/// as above.
		/// </summary>
		public string GetExchangeConfigurationObjectName(IAdmObjectReference reference, ExchangeConfigurationObjectType type)
		{
			if (reference == null)
			{
				return null;
			}

			string dn = GetObjectDN(reference);
			if (!String.IsNullOrEmpty(dn))
			{
				return ExtractObjectName(new DN(dn));
			}

			string guid = GetObjectGuid(reference);
			if (!String.IsNullOrEmpty(guid))
			{
				return guid;
			}

			AdmObjectReference adsiReference = AdmObjectReference.ToAdmObjectReference(reference);
			if (type == ExchangeConfigurationObjectType.ExpansionServer)
			{
				return ExtractExpansionServerName(adsiReference.UnknownObjectId);
			}
			return adsiReference.UnknownObjectId;
		}

		/// <summary>
		/// Resolution order: the explicit ObjectDN, then the search result's path if it is a DN
		/// path, then a "dn" property. COM errors while reading the search result are ignored so
		/// the property fallback still runs.
		/// </summary>
		public string GetObjectDN(IAdmObjectReference reference)
		{
			if (reference == null)
			{
				return null;
			}

			if (!String.IsNullOrEmpty(reference.ObjectDN))
			{
				return reference.ObjectDN;
			}

			try
			{
				IAdmSearchResult searchResult = reference.SearchResult;
				if (searchResult != null)
				{
					AdsPath adsPath = new AdsPath(searchResult.AdsPath);
					if (adsPath.PathType == AdsPathType.DN)
					{
						return adsPath.DN;
					}
				}
			}
			catch (COMException)
			{
			}
			return GetPropertyValue<string>(reference, "dn");
		}

		/// <summary>
		/// A stored ObjectGuid string is returned as is; a GUID read from the objectGuid bytes is
		/// formatted with braces ("B" format).
		/// </summary>
		public string GetObjectGuid(IAdmObjectReference reference)
		{
			if (reference == null)
			{
				return null;
			}

			if (!String.IsNullOrEmpty(reference.ObjectGuid))
			{
				return reference.ObjectGuid;
			}

			byte[] objectGuidBytes = GetPropertyValue<byte[]>(reference, "objectGuid");
			if (objectGuidBytes != null)
			{
				return new Guid(objectGuidBytes).ToString("B");
			}
			
			return null;
		}

		/// <summary>
		/// Returns default(T) when there is no search result or reading it throws a COM error.
		/// </summary>
		public T GetPropertyValue<T>(IAdmObjectReference objectReference, string attributeName)
		{
			if (objectReference == null)
			{
				throw new ArgumentNullException("objectReference");
			}
			try
			{
				IAdmSearchResult searchResult = objectReference.SearchResult;
				if (searchResult != null)
				{
					return GetPropertyValue<T>(searchResult, attributeName);
				}
			}
			catch (COMException)
			{
			}
			return default(T);
		}

		/// <summary>
		/// Only the first value of a multi-valued property is returned. A missing property, an
		/// empty value array or a COM error give default(T). The cast to T is outside what the
		/// catch handles, so a type mismatch propagates as InvalidCastException.
		/// </summary>
		public T GetPropertyValue<T>(IAdmSearchResult searchResult, string attributeName)
		{
			if (searchResult == null)
			{
				throw new ArgumentNullException("searchResult");
			}
			IAdmSearchResult2 searchResult2 = (IAdmSearchResult2)searchResult;
			try
			{
				if (!searchResult2.ContainsProperty(attributeName))
				{
					return default(T);
				}

				object[] values = (object[])searchResult.GetPropertyByName(attributeName).Values;
				if (values.Length > 0)
				{
					return (T)values[0];
				}
			}
			catch (COMException)
			{
			}
			return default(T);
		}


		/// <summary>
		/// Reads through GetEx, which returns an array even for single-valued properties. A
		/// property that is not found gives default(T), and other COM errors are normalized and
		/// thrown.
		/// </summary>
		public T GetSinglePropertyValue<T>(IADs obj, string propertyName)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (String.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentNullException("propertyName");
			}
			try
			{
				object[] values = (object[])obj.GetEx(propertyName);
				if (values.Length > 0)
				{
					return (T)values[0];
				}
			}
			catch (COMException e)
			{
				const int E_ADS_PROPERTY_NOT_FOUND = unchecked ((int)0x8000500D);
				if (e.ErrorCode != E_ADS_PROPERTY_NOT_FOUND)
				{
					throw NormalizeException(e);
				}
			}
			return default(T);
		}

		/// <summary>
		/// Same naming rule as ToShortDisplayName but without stripping a deleted-object marker.
		/// </summary>
		public string ExtractObjectName(DN objectDN)
		{
			if (objectDN == null)
			{
				throw new ArgumentNullException("objectDN");
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(objectDN.Leaf.Type, "dc"))
			{
				return Transform.ExtractDomainNameFromDN(objectDN);
			}
			return objectDN.Leaf.Value;
		}

		/// <summary>
		/// Returns, not throws, the mapped exception; callers write "throw NormalizeException(e)".
		/// Non-COM exceptions and subclasses of DirectoryComException are returned unchanged, since
		/// they are already specific. Plain COMException and the exact DirectoryComException type
		/// are matched by HResult, and known codes become typed exceptions that keep the message
		/// and inner exception.
		/// </summary>
		public Exception NormalizeException(Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException("exception");
			}

			COMException comException = exception as COMException;
			if (comException == null)
			{
				return exception;
			}

			DirectoryComException dirComException = comException as DirectoryComException;
			if (dirComException != null && dirComException.GetType() != typeof(DirectoryComException))
			{
				return comException;
			}

			const int ERROR_DS_NO_SUCH_OBJECT = unchecked((int)0x80072030);
			const int E_ADS_INVALID_DOMAIN_OBJECT = unchecked((int)0x80005001);
			const int ERROR_DS_UNWILLING_TO_PERFORM = unchecked((int)0x80072035);
			const int ERROR_DS_ATT_VAL_ALREADY_EXISTS = unchecked((int)0x8007200D);
			const int ERROR_NOT_READY = unchecked((int)0x80070015);

			if (comException.HResult == ERROR_DS_NO_SUCH_OBJECT)
			{
				return new DirectoryObjectNotFoundException(comException.Message, comException.InnerException);
			}

			if (comException.HResult == E_ADS_INVALID_DOMAIN_OBJECT)
			{
				return new InvalidDomainException(comException.Message, comException.InnerException);
			}

			if (comException.HResult == ERROR_DS_UNWILLING_TO_PERFORM)
			{
				return new UnwillingToPerformException(comException.Message, comException.InnerException);
			}

			if (comException.HResult == ERROR_DS_ATT_VAL_ALREADY_EXISTS)
			{
				return new ValueExistsException(comException.Message, comException.InnerException);
			}

			if (comException.HResult == ERROR_NOT_READY)
			{
				return new NotReadyException(comException.Message, comException.InnerException);
			}

			return comException;
		}

		/// <summary>
		/// Pulls the execution log from the last operation, ignoring any failure to read it. Then
		/// it classifies the outcome: no exception means Success, the postponed COM code means
		/// Pending, and anything else means Error. The log messages are attached to every outcome.
		/// </summary>
		public OperationResult CreateLastOperationResult(IAdmLastOperationOps lastOperationOps, Exception operationException, string actualObjectDN)
		{
			IAdmOperationInfo lastOperationInfo = null;
			if (lastOperationOps != null)
			{
				try
				{
					lastOperationInfo = lastOperationOps.GetLastOperationInfo();
				}
				catch (Exception)
				{
				}
			}

			IList<OperationResultMessage> messages = null;
			if (lastOperationInfo != null)
			{
				// skipSingleError is true here, so a log holding only one error entry gives no
				// messages and the error comes through operationException instead. When a log
				// exists, messages is never null, so the inner-exception fallback below applies
				// only when no log could be read.
				messages = CreateMessagesFromExecutionLog(lastOperationInfo.ExecutionLog, true);
			}

			if (operationException == null)
			{
				return new OperationResult(OperationResultType.Success, null, messages, actualObjectDN);
			}

			if (messages == null && operationException.InnerException != null)
			{
				messages = new[] { new OperationResultMessage(operationException.InnerException) };
			}

			COMException comException = operationException as COMException;
			if (comException != null && comException.ErrorCode == unchecked((int)0x8000000A))
			{
				// Operation was postponed
				return new OperationResult(OperationResultType.Pending, null, messages, actualObjectDN);
			}

			return new OperationResult(OperationResultType.Error, operationException, messages, actualObjectDN);
		}

		/// <summary>
		/// The public overload keeps a lone error entry, unlike the one used by
		/// CreateLastOperationResult.
		/// </summary>
		public IList<OperationResultMessage> CreateMessagesFromExecutionLog(IAdmExecutionLogEntryCollection executionLog)
		{
			return CreateMessagesFromExecutionLog(executionLog, false);
		}

		/// <summary>
		/// Returns the local directory path of a legacy DN, or null for an empty or unparsable id.
		/// </summary>
		private string ExtractExpansionServerName(string unknownId)
		{
			string prefix;
			string organization;
			string localDirectoryPath;
			if (!String.IsNullOrEmpty(unknownId) &&
				LegacyDNParser.TryParse(unknownId, out prefix, out organization, out localDirectoryPath))
			{
				return localDirectoryPath;
			}
			return null;
		}

		/// <summary>
		/// Wraps the password in double quotes and encodes it as UTF-16LE bytes, the form required
		/// by the unicodePwd attribute. A null password becomes just the two quotes.
		/// </summary>
		public byte[] ConvertPasswordToUnicodePwd(string password)
		{
			return Encoding.Unicode.GetBytes("\"" + password + "\"");
		}

		/// <summary>
		/// DirectChildrenOnly maps to a one-level search; otherwise the whole subtree is searched.
		/// A null BaseObject is left unset on the result.
		/// </summary>
		public IAdmSelectObjectParameters ToAdmSelectObjectParameters(SelectObjectParameters parameters)
		{
			AdmSelectObjectParameters admParameters = new AdmSelectObjectParameters();
			if (parameters.BaseObject != null)
			{
				admParameters.BaseObject = ToAdmObjectReference(parameters.BaseObject);
			}
			admParameters.Filter = parameters.Filter;
			admParameters.Scope = parameters.DirectChildrenOnly
				? ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL
				: ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			admParameters.AllowMultipleSelection = parameters.AllowMultipleSelection;
			return admParameters;
		}

		/// <summary>
		/// Any scope other than one-level, including base, reads back as DirectChildrenOnly false.
		/// </summary>
		public SelectObjectParameters FromAdmSelectObjectParameters(IAdmSelectObjectParameters admParameters, bool valueRefsAllowed)
		{
			if (admParameters == null)
			{
				throw new ArgumentNullException("admParameters");
			}

			DirectoryObjectReference baseObject = null;
			if (admParameters.BaseObject != null)
			{
				 baseObject = ToDirectoryObjectReference(admParameters.BaseObject, valueRefsAllowed);
			}
			return new SelectObjectParameters(baseObject, admParameters.Filter,
				admParameters.Scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL, admParameters.AllowMultipleSelection);
		}

		/// <summary>
		/// A null reference in the source clears the target's reference instead of leaving its old
		/// value.
		/// </summary>
		public void CopyToAdmPredefinedObject(PredefinedDirectoryObject predefineObject, IAdmPredefinedObject admPredefineObject)
		{
			if (predefineObject == null)
			{
				throw new ArgumentNullException("predefineObject");
			}
			if (admPredefineObject == null)
			{
				throw new ArgumentNullException("admPredefineObject");
			}
			if (predefineObject.ObjectReference != null)
			{
				admPredefineObject.ObjectReference = ToAdmObjectReference(predefineObject.ObjectReference);
			}
			else
			{
				admPredefineObject.ObjectReference = null;
			}
			admPredefineObject.DisplayText = predefineObject.DisplayText;
			admPredefineObject.UseByDefault = predefineObject.UseByDefault;
		}

		/// <summary>
		/// Returns null for the whole predefined object when a reference exists but converts to
		/// null, for example a template while valueRefsAllowed is false.
		/// </summary>
		public PredefinedDirectoryObject FromAdmPredefinedObject(IAdmPredefinedObject admPredefineObject, bool valueRefsAllowed)
		{
			if (admPredefineObject == null)
			{
				throw new ArgumentNullException("admPredefineObject");
			}

			DirectoryObjectReference objectReference = null;
			if (admPredefineObject.ObjectReference != null)
			{
				objectReference = ToDirectoryObjectReference(admPredefineObject.ObjectReference, valueRefsAllowed);
				// Although object is marked as "predefined", it still can be null 
				// (e.g. because of the "Object Link" ATTRIBUT-postmodifier that is specified in the policy)
				if (objectReference == null)
				{
					return null;
				}
			}

			return new PredefinedDirectoryObject(admPredefineObject.DisplayText,
				objectReference, admPredefineObject.UseByDefault);
		}

		/// <summary>
		/// Only the high bit decides the type: 0x80000002 gives Security and 0x00000002 gives
		/// Distribution.
		/// </summary>
		public DirectoryGroupType ExtractGroupType(int groupTypeValue)
		{
			if ((groupTypeValue & unchecked((int)0x80000000)) != 0)
			{
				return DirectoryGroupType.Security;
			}
			return DirectoryGroupType.Distribution;
		}

		/// <summary>
		/// Flags are tested in the order domain-local, global, universal, so the first match wins.
		/// For example, 0x80000008 gives Universal, and a value with none of these bits gives
		/// Local.
		/// </summary>
		public DirectoryGroupScope ExtractGroupScope(int groupTypeValue)
		{
			ADS_GROUP_TYPE_ENUM value = (ADS_GROUP_TYPE_ENUM)groupTypeValue;
			if (((int)value & 4) != 0/*ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP*/)
			{
				return DirectoryGroupScope.Local;
			}
			if (((int)value & 2) != 0/*ADS_GROUP_TYPE_GLOBAL_GROUP*/)
			{
				return DirectoryGroupScope.Global;
			}
			if (((int)value & 8) != 0/*ADS_GROUP_TYPE_UNIVERSAL_GROUP*/)
			{
				return DirectoryGroupScope.Universal;
			}
			// Default value
			return DirectoryGroupScope.Local;
		}

		/// <summary>
		/// The name column is forced in. A null list becomes ["name"], and a list without it gets
		/// it prepended, so ["mail","title"] becomes ["name","mail","title"]. The check ignores
		/// case. Sorting and grouping are set only when enabled and given a non-empty column.
		/// </summary>
		public ListViewColumns FromAdmColumnSettings(IAdmColumnSettings admColumnSettings)
		{
			if (admColumnSettings == null)
			{
				throw new ArgumentNullException("admColumnSettings");
			}

			var columns = admColumnSettings.Columns;
			
			// Name column is mandatory
			if (columns == null)
			{
				columns = new[] {"name"};
			}
			bool containsName = false;
			for (int i = 0; i < columns.Length; i++)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(columns[i], "name"))
				{
					containsName = true;
					break;
				}
			}
			if (!containsName)
			{
				List<string> columnsList = new List<string>(columns.Length + 1) { "name" };
				columnsList.AddRange(columns);
				columns = columnsList.ToArray();
			}


			ListViewSortParams sortParams = null;
			if (admColumnSettings.EnableSorting && !String.IsNullOrEmpty(admColumnSettings.SortBy))
			{
				sortParams = new ListViewSortParams(admColumnSettings.SortBy, 
					admColumnSettings.SortDescending ? ListViewSortDirection.Desc : ListViewSortDirection.Asc);
			}

			ListViewGroupParams groupParams = null;
			if (admColumnSettings.EnableGrouping && !String.IsNullOrEmpty(admColumnSettings.GroupBy))
			{
				groupParams = new ListViewGroupParams(admColumnSettings.GroupBy, null);
			}

			return new ListViewColumns(columns, sortParams, groupParams);
		}

		/// <summary>
		/// EnableSorting and EnableGrouping are set only when a sort or group column exists;
		/// otherwise they keep the new object's defaults.
		/// </summary>
		public IAdmColumnSettings ToAdmColumnSettings(ListViewColumns columnSettings)
		{
			if (columnSettings == null)
			{
				throw new ArgumentNullException("columnSettings");
			}

			AdmColumnSettings adsiColumnSettings = new AdmColumnSettings();
			adsiColumnSettings.Columns = columnSettings.VisibleColumns.ToArray();
			if (columnSettings.SortBy != null)
			{
				adsiColumnSettings.EnableSorting = true;
				adsiColumnSettings.SortBy = columnSettings.SortBy.Column;
				adsiColumnSettings.SortDescending = columnSettings.SortBy.Direction == ListViewSortDirection.Desc;
			}
			if (columnSettings.GroupBy != null)
			{
				adsiColumnSettings.EnableGrouping = true;
				adsiColumnSettings.GroupBy = columnSettings.GroupBy.Column;
			}

			return adsiColumnSettings;
		}

		// Deleted object suffix may vary depending on ForestDnsZones configuration.
		// On Windows Server 2008 R2 with Japanese UI deleted object is named as 'Name LF 0ADEL:Guid'
		private const string DeletedObjectSuffix = "\nDEL:";

		/// <summary>
		/// Injected through the constructor and never null after it.
		/// </summary>
		private IDirectoryPropertyValueConverter propertyValueConverter;

		/// <summary>
		/// Shared by both public paths; an empty log yields an empty array rather than null.
		/// </summary>
		private static IList<OperationResultMessage> CreateMessagesFromExecutionLog(IAdmExecutionLogEntryCollection executionLog,
			bool skipSingleError)
		{
			if (executionLog.Count == 0)
			{
				return new OperationResultMessage[0];
			}
			if (executionLog.Count == 1 && executionLog[0].Type == MessageType.adsaErr && skipSingleError)
			{
				return new OperationResultMessage[0];
			}

			List<OperationResultMessage> messages = new List<OperationResultMessage>(executionLog.Count);
			foreach (IAdmExecutionLogEntry logEntry in executionLog)
			{
				messages.Add(CreateOperationResultMessage(logEntry));
			}
			return messages;
		}

		/// <summary>
		/// Sub-entries are converted recursively, so the message tree mirrors the log tree at every
		/// depth.
		/// </summary>
		private static OperationResultMessage CreateOperationResultMessage(IAdmExecutionLogEntry logEntry)
		{
			OperationResultMessageType type = ConvertToMessageType(logEntry.Type);
			string text = logEntry.Message;
			string source = logEntry.Source;

			List<OperationResultMessage> subMessages = new List<OperationResultMessage>(logEntry.SubEntries.Count);
			foreach (IAdmExecutionLogEntry subLogEntry in logEntry.SubEntries)
			{
				subMessages.Add(CreateOperationResultMessage(subLogEntry));
			}
			return new OperationResultMessage(type, text, source, null, subMessages);
		}

		/// <summary>
		/// Log types with no explicit case fall back to Information.
		/// </summary>
		private static OperationResultMessageType ConvertToMessageType(MessageType messageType)
		{
			switch (messageType)
			{
				case MessageType.adsaErr:
					return OperationResultMessageType.Error;
				case MessageType.adsaWarn:
					return OperationResultMessageType.Warning;
				case MessageType.adsaInfo:
					return OperationResultMessageType.Information;
				case MessageType.adsaTriggeredOperationLog:
					return OperationResultMessageType.TriggeredOperation;
				case MessageType.adsaApprovalRequired:
					return OperationResultMessageType.ApprovalRequired;
			}

			return OperationResultMessageType.Information;
		}
	}
}
