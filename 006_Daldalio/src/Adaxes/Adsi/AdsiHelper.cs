/*
 * Static helpers over directory objects exposed through ADSI-style COM interfaces. They check,
 * create and delete objects by path, read attributes with a fallback when a value is missing, and
 * page through large multi-valued attributes in ranges. They also compute ancestor GUIDs for scope
 * checks, bind objects stored as a GUID plus domain pair, and create keys or IDs for configuration
 * objects. Most methods bind through AdmObjectBinder and treat certain COM errors (property not
 * found, or the Win32 "path doesn't exist" code) as ordinary results, while any other error
 * propagates. Reads usually switch to the non-pipelined view first through GetPipelined; the class
 * keeps no state beyond its constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	internal static class AdsiHelper
	{
		/// <summary>
		/// Width of each window in GetRangeValue: a window starting at index covers index to
		/// index+999, so a full page holds exactly 1000 values.
		/// </summary>
		private const uint MaxPageSize = 1000;

		/// <summary>
		/// Alphabet of 64 characters; GenerateRandomKey maps each random byte into it with byte %
		/// 64.
		/// </summary>
		private const string RandomKeyChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-_";

		//--------------------------------------------------------------
		// general
		//--------------------------------------------------------------

		public static bool EnsureObjectExists(AdsPath parentAdsPath, string objectRdn, string objectType, string initialDescription)
		{
			// The return value reports prior existence, not creation: true means the object was
			// already there, false means it was just created. SetInfo commits the new object;
			// before that it exists only in the local property cache.
			if (!DoesObjectExist(parentAdsPath.CreateChildPath(objectRdn)))
			{
				IAdmTop obj = (IAdmTop) ((IADsContainer) AdmObjectBinder.BindToObject(
					parentAdsPath, null, false)).Create(objectType, objectRdn);
				if (initialDescription != null)
					obj.Put("description", initialDescription);
				obj.SetInfo();
				// False here means the object did not exist before this call and has now been
				// written.
				return false;
			}
			else
				return true;
		}

		public static bool EnsureObjectExists(AdsPath path, string objectType, string initialDescription)
		{
			// Splits the full DN into parent and leaf, keeping namespace and server. Example:
			// "CN=A,CN=B,DC=x" gives parent "CN=B,DC=x" and RDN "CN=A".
			DN dn = new DN(path.DN);
			return EnsureObjectExists(new AdsPath(path.Namespace, path.Server, dn.Parent.ToString()),
				dn.Leaf.ToString(), objectType, initialDescription);
		}

		public static bool EnsureContainerExists(AdsPath path, string initialDescription)
		{
			return EnsureObjectExists(path, "container", initialDescription);
		}

		public static bool DeleteEntryIfExist(AdsPath entryPath)
		{
			try
			{
				((IADsDeleteOps) AdmObjectBinder.BindToObject(entryPath, null, false)).DeleteObject(
					ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELOBJ_NODEL);
				// if we get here then the object existed and we deleted it
				return true;
			}
			catch (COMException ex)
			{
				// Only a missing entry yields false, so deleting an absent object is not an error;
				// access failures and other COM errors still propagate.
				if (ex.ErrorCode != ComHresult.FromWin32(8240)) // path doesn't exist
					throw;
				else
					return false;
			}
		}

		public static bool DoesObjectExist(AdsPath path)
		{
			try
			{
				// Existence is tested by a plain bind; the bound object is discarded.
				AdmObjectBinder.BindToObject(path, null, false);
				return true;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != ComHresult.FromWin32(8240)) // path doesn't exist
					throw;
				else
					return false;
			}
		}

		public static string GetObjectClass(IADs obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			try
			{
				// Reading Class can fail with a COM error, for example on an object that can't be
				// read; callers get null instead of an exception.
				return obj.Class;
			}
			catch (COMException)
			{
				return null;
			}
		}

		public static T GetPipelined<T>(T obj, bool pipelined)
		{
			// Null passes through unchanged, even when T is an interface type.
			if (obj == null)
				return obj;

			IAdmObject admObj = obj as IAdmObject;
			// Objects that don't implement IAdmObject are rejected even when no mode switch would
			// be needed.
			if (admObj == null)
			{
				throw new InvalidCastException(
					string.Format(CultureInfo.CurrentCulture, Strings.ErrorInvalidCastTemplate,
					obj.GetType(), typeof (IAdmObject)));
			}

			// When the object is already in the requested mode, the same instance is returned;
			// otherwise the other view is produced and cast back to T.
			if (admObj.Pipelined == pipelined)
				return obj;
			else
			{
				if (!pipelined)
					return (T) admObj.AsNonPipelined();
				else
					return (T) admObj.AsPipelined();
			}
		}

		public static bool IsEqualObject(IADs lhsObj, IADs rhsObj)
		{
			if (lhsObj == null || rhsObj == null)
				return false;

			// Identity is decided by object GUID, so two different wrappers bound to the same
			// directory object compare equal. Both arguments must implement IAdmObject or the cast
			// throws.
			return ((IAdmObject) lhsObj).ObjectInfo.ObjectGuid == ((IAdmObject) rhsObj).ObjectInfo.ObjectGuid;
		}

		public static bool IsAlive(IADs obj)
		{
			if (obj == null)
				return false;

			// The probe uses the non-pipelined view. The result of the comparison is ignored; only
			// the "path doesn't exist" error counts as dead, and other COM errors propagate.
			IAdmObject admObj = GetPipelined((IAdmObject) obj, false);
			try
			{
				admObj.Compare("objectClass", "top");
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != ComHresult.FromWin32(8240)) // path doesn't exist
					throw;
				else
					return false;
			}
			return true; // seems to be alive
		}

		public static Guid GetObjectSchemaGuid(IAdmObject obj)
		{
			IAdmObject admObj = GetPipelined(obj, false);
			// Computer-type paths have no schema class GUID, so they yield Guid.Empty without
			// binding.
			if (admObj.ObjectInfo.Path.PathType == AdsPathType.Computer)
				return System.Guid.Empty;

			try
			{
				// Binds to the object's schema class, loading only schemaIDGUID, and builds the
				// GUID from its bytes. Any COM failure yields Guid.Empty.
				return new System.Guid((byte[]) ((IAdmClass) AdmObjectBinder.BindToObject(
					((IADs) admObj).Schema, null, false, new string[] {"schemaIDGUID"})).Get("schemaIDGUID"));
			}
			catch (COMException)
			{
				return System.Guid.Empty;
			}
		}

		public static string[] MergeAttributeNames(string[] first, string[] second)
		{
			bool firstIsEmpty = first == null || first.Length == 0;
			bool secondIsEmpty = second == null || second.Length == 0;

			// Both empty gives null; if one side is empty, the other input array itself is
			// returned, not a copy.
			if (firstIsEmpty && secondIsEmpty)
				return null;
			if (firstIsEmpty)
				return second;
			if (secondIsEmpty)
				return first;

			// merge
			Dictionary<string, bool> mergedNames = new Dictionary<string, bool>(
				first.Length + second.Length,
				StringComparer.OrdinalIgnoreCase);

			for (int i = 0; i < first.Length; i++)
				if (!mergedNames.ContainsKey(first[i]))
					mergedNames.Add(first[i], false);
			for (int i = 0; i < second.Length; i++)
				if (!mergedNames.ContainsKey(second[i]))
					mergedNames.Add(second[i], false);

			string[] merged = new string[mergedNames.Count];
			mergedNames.Keys.CopyTo(merged, 0);
			return merged;
		}

		//--------------------------------------------------------------
		// attributes
		//--------------------------------------------------------------

		public static string GetAttributeDescription(string attributeName)
		{
			// Strips attribute options after the first semicolon. Example: "member;range=0-999"
			// becomes "member"; a name with no semicolon is returned as is.
			int semiColonIndex = attributeName.IndexOf(';');
			if (semiColonIndex == -1)
				return attributeName;

			return attributeName.Substring(0, semiColonIndex);
		}

		public static T[] GetRangeValue<T>(IAdmObject obj, string attrName)
		{
			// special handling for objectClass
			if (string.Compare(attrName, "objectClass", StringComparison.OrdinalIgnoreCase) == 0)
				return AdsiConvert.ToArray<T>(((IADs) obj).GetEx(attrName));

			List<T> arrValue = new List<T>();

			uint index = 0;
			// The first window is 0 to 999, computed as 0 + 1000 - 1.
			uint length = index + MaxPageSize - 1;

			while (true)
			{
				// Builds the ranged request name, for example "member;range=0-999" and then
				// "member;range=1000-1999".
				string attrExt = attrName + ";range=" + index + "-" + length;
				try
				{
					((IADs) obj).GetInfoEx(new object[] {attrExt}, 0);
				}
				catch (COMException ex)
				{
					// This one Win32 code ends the loop and keeps the values gathered so far; any
					// other failure of the ranged load propagates.
					if (ex.ErrorCode != ComHresult.FromWin32(8224))
					{
						throw;
					}
					else
					{
						break;
					}
				}

				object[] list;
				try
				{
					// After the ranged load, GetEx on the plain name returns the values of the
					// current window; a missing property also ends the loop.
					list = (object[]) ((IADs) obj).GetEx(attrName);
				}
				catch (COMException ex)
				{
					if (ex.ErrorCode == COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					{
						break;
					}
					else
					{
						throw;
					}
				}

				foreach (object item in list)
				{
					// Each value is cast directly to T, so T must match the type stored in the
					// cache.
					arrValue.Add((T) item);
				}

				// A short page is the last one. Example: 2500 values arrive as pages of 1000, 1000
				// and 500, and the loop stops after the third.
				if (list.Length < MaxPageSize)
					break;

				// The next window starts right after the previous end: 0-999 is followed by
				// 1000-1999.
				index = length + 1;
				length = index + MaxPageSize - 1;
			}

			return arrValue.ToArray();
		}

		//--------------------------------------------------------------
		// AD specific
		//--------------------------------------------------------------

		public static AdsPath GetParentPath(AdsPath objectPath)
		{
			if (objectPath == null)
				throw new ArgumentNullException("objectPath");

			AdsPath location = objectPath;
			// Paths that are neither Computer nor DN type, or that lack a server, are first
			// resolved through AdmObjectLocator to a concrete path.
			if ((location.PathType != AdsPathType.Computer && location.PathType != AdsPathType.DN)
				|| objectPath.Server == null)
			{
				// locate the object
				location = AdmObjectLocator.Locate(objectPath, null, false, null).AdsPath;
			}

			// Computer and Root locations have no directory parent, so both yield null.
			if (location.PathType == AdsPathType.Computer)
				return null;

			if (location.PathType == AdsPathType.Root)
				return null;

			// A DN with no parent, such as a naming context root, also yields null. The result
			// keeps the located server, not the caller's.
			DN parent = DirectoryObjectInfo.GetObjectParent(new DN(location.DN));
			if (parent == null)
				return null;

			return new AdsPath(location.Server, parent.ToString());
		}

		public static bool IsNamingContext(DN valueToCheck, NtdsServerInfo serverInfo)
		{
			string[] namingContexts = serverInfo.RootDse.NamingContexts;

			foreach (string ncItem in namingContexts)
			{
				// Each naming context listed in RootDSE is parsed and compared with DN equality,
				// so a match depends on DN.Equals rather than raw string equality.
				if (valueToCheck.Equals(new DN(ncItem)))
					return true;
			}
			return false;
		}

		public static string GenerateRdn(IADsContainer parent, string objectClassName)
		{
			LdapSchemaInfo schemaInfo = ServerInfoFactory.GetServerInfo(
				((IAdmObject) parent).ObjectInfo.Path.Server).Schema;
			// The RDN attribute comes from the schema of the parent's server. The value is a fresh
			// GUID in "D" form, giving e.g. "cn=xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" when the
			// schema names cn.
			LdapSchemaItem rdnAttr = (LdapSchemaItem) schemaInfo.GetObjectClass(objectClassName).RdnAttribute;
			return rdnAttr.Name + "=" + Guid.NewGuid().ToString("D");
		}

		public static int GetServerMaxPageSize(NtdsServerInfo serverInfo)
		{
			// The server's MaxPageSize query policy is used, falling back to 1000 when the policy
			// has no value.
			return serverInfo.QueryPolicies.SafeGetValue("MaxPageSize", 1000).Value;
		}

		public static int GetServerMaxPageSize(string serverIdentifier)
		{
			if (serverIdentifier == null)
				return 1000; // default value

			NtdsServerInfo serverInfo;
			// COM and argument errors while looking up server info both fall back to the default
			// of 1000 rather than propagating.
			try
			{
				serverInfo = ServerInfoFactory.GetServerInfo(serverIdentifier);
			}
			catch (COMException)
			{
				serverInfo = null;
			}
			catch (ArgumentException)
			{
				serverInfo = null;
			}

			if (serverInfo == null)
				return 1000; // default value

			return GetServerMaxPageSize(serverInfo);
		}

		public static int GetServerMaxPageSize(AdsPath path)
		{
			if (path == null)
				return 1000; // default value

			// Delegates on the path's server, which may itself be null and then also gives 1000.
			return GetServerMaxPageSize(path.Server);
		}

		public static int GetMaxValRange(NtdsServerInfo serverInfo)
		{
			int? maxValRange = serverInfo.QueryPolicies.SafeGetValue("MaxValRange", null);
			// A missing MaxValRange policy falls back to 1000.
			return maxValRange ?? 1000;
		}

		public static int GetMaxValRange(string serverIdentifier)
		{
			// Unlike the page-size overload, an empty identifier also falls back to the default.
			if (string.IsNullOrEmpty(serverIdentifier))
				return 1000; // default value

			NtdsServerInfo serverInfo;
			try
			{
				serverInfo = ServerInfoFactory.GetServerInfo(serverIdentifier);
			}
			catch (COMException)
			{
				serverInfo = null;
			}
			catch (ArgumentException)
			{
				serverInfo = null;
			}

			if (serverInfo == null)
				return 1000; // default value

			return GetMaxValRange(serverInfo);
		}

		public static object[] GetObjectAncestorGuids(IAdmObject obj)
		{
			object[] ancestorGuids;

			try
			{
				// A bound object answers from its own Ancestors attribute. An unbound object skips
				// this block and falls through to the parent lookup below.
				if (obj.ObjectInfo.Bound)
					return (object[]) ((IAdmTop) obj).Ancestors;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == COMErrorCode.ADS_PROPERTY_NOT_FOUND)
				{
					// this might happen if the ancestors attribute is not set in the schema for this object
					return new object[0];
				}
				// The "doesn't exist" error also falls through to the parent lookup, so an object
				// deleted since binding is still placed by its parent.
				if (ex.ErrorCode != ComHresult.FromWin32(8240)) // path doesn't exist
				{
					// other error
					throw;
				}
			}

			// the object is unbindable
			IAdmTop parent = (IAdmTop) AdmObjectBinder.BindToParent(obj.ObjectInfo.Path, null, false /* pipelined */,
				new string[] {"objectGuid"});
			// No reachable parent means no ancestors, so an empty array is returned rather than
			// null.
			if (parent == null)
				return new object[0];

			try
			{
				ancestorGuids = (object[]) parent.Ancestors;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					ancestorGuids = new object[0];
				else
					throw;
			}

			// The parent's GUID goes first, followed by its ancestors. Example: parent P with
			// ancestors [A, R] gives [P, A, R]; index 0 is what the one-level check in
			// IsObjectDescendant reads.
			object[] mergedGuids = new object[ancestorGuids.Length + 1];
			// place the parent first
			mergedGuids[0] = ((IADs) parent).Get("objectGuid");
			ancestorGuids.CopyTo(mergedGuids, 1);

			return mergedGuids;
		}

		/// <summary>
		/// With base scope, only the object's own GUID is compared. With subtree scope, the
		/// object's own GUID is also checked, but only when the object is bound; the ancestor list
		/// is then searched. With one-level scope, only the first ancestor entry is compared. Any
		/// other scope returns false.
		/// </summary>
		public static bool IsObjectDescendant(byte[] ancestorGuid, IAdmObject obj, ADS_SCOPEENUM scope)
		{
			byte[] guid = obj.ObjectInfo.ObjectGuid.ToByteArray();
			// "base" compares the object itself; "onelevel" checks the parent;
			// "subtree" checks the object and all ancestors
			if (scope == ADS_SCOPEENUM.ADS_SCOPE_BASE || (scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE && obj.ObjectInfo.Bound))
			{
				// compare our own GUID
				if (ByteArrayComparer.Default.Compare(ancestorGuid, guid) == 0)
					return true;

				if (scope == ADS_SCOPEENUM.ADS_SCOPE_BASE)
					return false;
			}

			// This may bind to the parent and fetch ancestors, so this lookup is the costly part
			// of the check.
			object[] ancestorsGuids = GetObjectAncestorGuids(obj);
			// no ancestors means no match
			if (ancestorsGuids.Length == 0)
				return false;

			if (scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				return ByteArrayComparer.Default.Compare((byte[]) ancestorsGuids[0], ancestorGuid) == 0;

			if (scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
			{
				foreach (byte[] currentGuid in ancestorsGuids)
					if (ByteArrayComparer.Default.Compare(currentGuid, ancestorGuid) == 0)
						return true;
			}

			return false;
		}

		public static IAdmTop GetObjectByGuidAndDomainAttributes(IAdmObject obj, string attrName,
			string objectDomainAttrName)
		{
			object[] vals;

			// Both attributes are loaded in one round trip, but only when the GUID attribute isn't
			// already cached; a cached GUID with an uncached domain leaves the domain read to the
			// cache as it stands.
			if (!AdmPropertyList.IsEntryInCache((IADsPropertyList) obj, attrName))
				((IADs) obj).GetInfoEx(new object[] {attrName, objectDomainAttrName}, 0);

			vals = (object[]) ((IADs) obj).GetEx(attrName);
			// Only the first value is used. A missing GUID attribute raises a COM error from
			// GetEx, and that error is not caught.
			Guid actualObjectGuid = new Guid((byte[]) vals[0]);

			// this attribute may be missing
			string actualObjectDomainName = null;
			try
			{
				vals = (object[]) ((IADs) obj).GetEx(objectDomainAttrName);
				actualObjectDomainName = (string) vals[0];
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
				// else just ignore
			}

			// Passing the object's own path lets the binder update the stored domain name if the
			// referenced object is found elsewhere.
			return (IAdmTop) BindToObjectByGuidAndDomain(actualObjectGuid, actualObjectDomainName,
				obj.ObjectInfo.Path, objectDomainAttrName, obj.ObjectInfo.ClientContext, obj.Pipelined);
		}

		public static void SetObjectGuidAndDomainAttributes(IAdmObject obj, IAdmTop value, string attrName,
			string objectDomainAttrName)
		{
			Guid objectGuid;
			string objectDomain;

			// A null value stores the empty GUID and clears the domain;
			// BindToObjectByGuidAndDomain returns null for that empty GUID, so null reads back as
			// null.
			if (value == null)
			{
				objectGuid = Guid.Empty;
				objectDomain = null;
			}
			else
			{
				IAdmObject nonPipelined = ((IAdmObject) value).AsNonPipelined();
				objectGuid = nonPipelined.ObjectInfo.ObjectGuid;
				objectDomain = GetObjectDomainName(nonPipelined);
			}

			// first put the object guid in the attribute
			((IADs) obj).Put(attrName, objectGuid.ToByteArray());

			// now set/delete the object domain attribute
			if (string.IsNullOrEmpty(objectDomain))
				((IADs) obj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, objectDomainAttrName, null);
			else
				((IADs) obj).Put(objectDomainAttrName, objectDomain);
		}

		public static IAdmObject BindToObjectByGuidAndDomain(Guid objectGuid, string objectDomain, AdsPath objectPath,
			string objectDomainAttrName, ClientContext context, bool pipelined)
		{
			if (objectGuid == Guid.Empty)
				return null;

			AdsPath objectAdsPath;
			// Without a stored domain, the GUID path targets the backend's current server.
			if (objectDomain == null)
				objectAdsPath = new AdsPath("Adaxes", BackendInfo.Current.Server, objectGuid);
			else
				objectAdsPath = new AdsPath("Adaxes", objectDomain, objectGuid);

			try
			{
				return AdmObjectBinder.BindToObject(objectAdsPath, context, pipelined);
			}
			catch (InvalidDomainException)
			{
			}
			catch (COMException ex)
			{
				// These three codes, or an unknown domain, mean the stored location may be stale.
				// Any other COM error propagates before the fallback is tried.
				if (ex.ErrorCode != ComHresult.FromWin32(8240) && //path doesn't exist
					ex.ErrorCode != ComHresult.FromWin32(8207) &&
					ex.ErrorCode != ComHresult.FromWin32(8250))
					throw;
				// else proceed to the next try
			}

			// try this time without the domain prefix
			IAdmObject newObj = AdmObjectBinder.BindToObject(objectGuid, context, pipelined);

			// update the objectDomain attribute if we can to reflect the current domain name of the object
			if (objectPath != null)
			{
				try
				{
					string actualDomainName = GetObjectDomainName(newObj);
					// The referring object is bound anew, non-pipelined and without the caller's
					// context, and only the domain attribute is written and committed.
					IAdmObject originalObj = AdmObjectBinder.BindToObject(objectPath, null, false);
					if (string.IsNullOrEmpty(actualDomainName))
					{
						((IADs) originalObj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
							objectDomainAttrName, null);
					}
					else
						((IADs) originalObj).Put(objectDomainAttrName, actualDomainName);
					((IADs) originalObj).SetInfo();
				}
				catch (COMException ex)
				{
					// A failed write-back must not fail the bind. It is logged as a warning,
					// except for the "doesn't exist" code, which is ignored silently; non-COM
					// exceptions are not caught here.
					if (ex.ErrorCode != ComHresult.FromWin32(8240))
					{
						// we might not have the write access to the object - this shouldn't fail anything
						DirectoryComException logEx = new DirectoryComException(ExceptionHelper.FormatMessage(
							AdsiStrings.ErrorObjectDomainNotUpdateTemplate, objectPath, objectGuid),
							unchecked((int) 0x80004005), ex);
						Logger.Log(MessageType.Warning, logEx);
					}
				}
			}

			return newObj;
		}

		//--------------------------------------------------------------
		// search
		//--------------------------------------------------------------

		public static object[] ExtractSearchResultDNs(ICollection<AdmSearchResult> searchResults)
		{
			// An empty collection gives null rather than an empty array; otherwise the DNs follow
			// enumeration order.
			if (searchResults.Count == 0)
				return null;

			object[] dns = new object[searchResults.Count];
			int idx = 0;
			foreach (AdmSearchResult result in searchResults)
			{
				dns[idx] = result.AdsPath.DN;
				idx++;
			}
			return dns;
		}

		//--------------------------------------------------------------
		// typed properties
		//--------------------------------------------------------------

		public static bool DoesAttributeExist(IAdmObject admObject, string attributeName)
		{
			try
			{
				((IADs) admObject).Get(attributeName);
				// Get may load the attribute from the directory if it isn't cached; only a missing
				// property yields false.
				return true;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			return false;
		}

		public static T GetAttributeValue<T>(IAdmObject admObject, string attributeName, T defaultValue)
		{
			try
			{
				// The value is cast directly, so a type mismatch throws InvalidCastException and
				// does not fall back to the default.
				return (T) ((IADs) admObject).Get(attributeName);
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			return defaultValue;
		}

		public static T[] GetAttributeValues<T>(IAdmObject admObject, string attributeName)
		{
			try
			{
				return AdsiConvert.ToArray<T>(((IADs) admObject).GetEx(attributeName));
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			// A missing attribute gives null, not an empty array.
			return null;
		}

		public static T[] GetAttributeValues<T>(IADsPropertyList propertyList, string attributeName)
		{
			try
			{
				T[] values = AdsPropertyEntry.ExtractRawValues<T>((IADsPropertyEntry) propertyList.Item(attributeName));
				// A present entry with no values is treated the same as a missing one.
				if (values == null || values.Length == 0)
					return null;
				return values;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			return null;
		}

		public static T GetAttributeValue<T>(IADsPropertyList propertyList, string attributeName, T defaultValue)
		{
			try
			{
				T[] values = AdsPropertyEntry.ExtractRawValues<T>((IADsPropertyEntry) propertyList.Item(attributeName));
				if (values == null || values.Length == 0)
					return defaultValue;
				else
					return values[0];
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			return defaultValue;
		}

		public static Dictionary<string, string> GetKeyValuePairValues(IAdmObject admObject, string attributeName)
		{
			Dictionary<string, string> retval = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

			string[] values = GetAttributeValues<string>(admObject, attributeName);
			if (values == null)
				return retval;

			foreach (string item in values)
			{
				string key;
				string value;
				// Each value is split at its first '='. Example: "a=b=c" gives key "a" and value
				// "b=c", while "flag" gives key "flag" with a null value.
				int indexOfEqualSign = item.IndexOf('=');
				if (indexOfEqualSign < 0)
				{
					key = item;
					value = null;
				}
				else
				{
					key = item.Substring(0, indexOfEqualSign);
					value = item.Substring(indexOfEqualSign + 1);
				}

				// Keys are compared ignoring case, and the first occurrence wins; later duplicates
				// are dropped.
				if (!retval.ContainsKey(key))
					retval.Add(key, value);
			}

			return retval;
		}

		public static void SetKeyValuePairValues(IAdmObject admObject, string attributeName,
			IDictionary<string, string> values)
		{
			List<object> list = new List<object>(values.Count);
			foreach (KeyValuePair<string, string> entry in values)
			{
				string fullValue;
				// A null or empty value writes the bare key, so "k=" reads back as key k with
				// value "" and is then written out as "k".
				if (string.IsNullOrEmpty(entry.Value))
					fullValue = entry.Key;
				else
					fullValue = entry.Key + "=" + entry.Value;

				list.Add(fullValue);
			}

			// An empty dictionary puts null on the attribute; otherwise one string is written per
			// entry.
			if (list.Count == 0)
				((IADs) admObject).Put(attributeName, null);
			else
				((IADs) admObject).Put(attributeName, list.ToArray());
		}

		public static Guid? GetGuidAttributeValue(IAdmObject admObject, string attributeName,
			bool reloadFromDirectory)
		{
			try
			{
				// Reloading bypasses a stale cache by fetching just this attribute again before it
				// is read.
				if (reloadFromDirectory)
					((IADs) admObject).GetInfoEx(new string[] {attributeName}, 0);
				return new Guid((byte[]) ((IADs) admObject).Get(attributeName));
			}
			catch (ArgumentException)
			{
				// the attribute exists but its value is not a valid GUID
				return null;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			return null;
		}

		public static Guid? GetGuidAttributeValue(IADsPropertyList propertyList, string attributeName)
		{
			byte[] guidBytes = GetAttributeValue<byte[]>(propertyList, attributeName, null);
			// A missing or empty entry gives null.
			if (guidBytes == null)
				return null;
			return new Guid(guidBytes);
		}

		public static void RemoveProperty(IADsPropertyList propertyList, string propertyName)
		{
			try
			{
				propertyList.ResetPropertyItem(propertyName);
			}
			catch (COMException ex)
			{
				// Resetting a property that isn't in the list is silently ignored.
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}
		}

		public static bool IsAccountExpired(IADs admObject)
		{
			try
			{
				return IsAccountExpired(AdsLargeInteger.ToInt64((IADsLargeInteger) admObject.Get("accountExpires")));
			}
			catch (COMException ex)
			{
				// An account without accountExpires never counts as expired.
				if (ex.ErrorCode == COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					return false;

				throw;
			}
		}

		public static bool IsAccountExpired(long accountExpiresValue)
		{
			// The never and unspecified markers, and -1, all mean no expiry.
			if (AdsLargeInteger.IsNever(accountExpiresValue) || AdsLargeInteger.IsUnspecified(accountExpiresValue) ||
				accountExpiresValue == -1L)
			{
				return false;
			}

			try
			{
				// The expiry is compared with local time; a value that can't be converted to a
				// DateTime counts as not expired.
				return AdsiConvert.ToDateTime(accountExpiresValue) < DateTime.Now;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public static string GetUsernameWithDomainName(IAdmObject user)
		{
			if (user == null)
				throw new ArgumentNullException("user");

			((IADs) user).GetInfoEx(new object[]
			{
				"userPrincipalName",
				"sAMAccountName"
			}, 0);

			try
			{
				// The UPN is preferred whenever it is present.
				return (string) ((IADs) user).Get("userPrincipalName");
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}

			string accountName;
			try
			{
				accountName = (string) ((IADs) user).Get("sAMAccountName");
			}
			catch (COMException ex)
			{
				// With neither name present, the result is an empty string;
				// CreateUserClientContext treats that as no context.
				if (ex.ErrorCode == COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					return string.Empty;
				else
					throw;
			}

			string userDomain = Transform.ExtractDomainNameFromDN(user.ObjectInfo.DN);
			// The account name is joined with the domain derived from the object's DN.
			return PrincipalCracker.ToKerberosStyleName(accountName, userDomain);
		}

		public static IAdmObject CloneAdmObject(IAdmObject admObject)
		{
			ICloneable cloneableObj = admObject as ICloneable;
			// Non-cloneable objects come back as the same instance, so callers can't assume they
			// hold a copy.
			if (cloneableObj == null)
				return admObject;
			else
				return (IAdmObject) cloneableObj.Clone();
		}

		// count is not checked - you're being trusted
		public static string GenerateRandomKey(int keyLength)
		{
			int charsLength = RandomKeyChars.Length;
			char[] retVal = new char[keyLength];
			using (var rng = new RNGCryptoServiceProvider())
			{
				byte[] bytes = new byte[keyLength];

				rng.GetBytes(bytes);
				for (var i = 0; i < keyLength; i++)
					retVal[i] = RandomKeyChars[bytes[i] % charsLength];
			}
			return new string(retVal);
		}

		internal static ClientContext CreateUserClientContext(IAdmObject user)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}

			// Scheduled task objects build their context through the task helper and skip the
			// user-name and SID lookup.
			if (StringComparer.InvariantCultureIgnoreCase.Equals(((IADs) user).Class, "adm-ScheduledTask"))
				return AdmScheduledTaskHelper.CreateTaskClientContext(user);

			// the user name is written in Kerberos style - as user@domain
			string username = GetUsernameWithDomainName(user);

			if (string.IsNullOrEmpty(username))
				return null;

			// Without a resolvable name or objectSid, the method returns null rather than
			// throwing.
			byte[] objectSid = GetAttributeValue<byte[]>(user, "objectSid", null);
			if (objectSid == null)
				return null;
			
			Sid sid = new Sid(objectSid, 0);
			// The same SID is passed for both token arguments.
			AccessToken accessToken = AccessTokenFactory.Instance.GetAccessToken(sid, sid);
			return new ClientContext(username, accessToken, "localhost", 0);
		}

		internal static Guid GetConfigObjectId(IADs obj, bool generateIfEmpty)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			IAdmTop adm = (IAdmTop) GetPipelined(obj, false);
			try
			{
				return new Guid((byte[]) ((IADs) adm).Get("adm-ObjectID"));
			}
			catch (COMException ex)
			{
				// The error propagates unless the ID is missing and generation was requested.
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND || !generateIfEmpty)
					throw;
			}

			// Plain containers get the adm-ConfigObjectWithId class committed before the ID is
			// written.
			if (StringComparer.OrdinalIgnoreCase.Equals(adm.Class, "container"))
				EnsureConfigObjectWithIDObjectClassIsAttached(adm);

			// populate a new Guid
			Guid newGuid = Guid.NewGuid();
			((IADs) adm).Put("adm-ObjectID", newGuid.ToByteArray());
			// Only adm-ObjectID is committed, so other pending changes on this object are not
			// written by this call.
			adm.SetInfoEx(new object[] {"adm-ObjectID"});
			return newGuid;
		}

		//--------------------------------------------------------------
		// config objects
		//--------------------------------------------------------------

		/// <exception cref="DirectoryObjectNotFoundException" />
		public static AdmSearchResult FindConfigObjectById(Guid objectId, string objectCategory,
			string wellKnownContainerAlias)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(wellKnownContainerAlias, "wellKnownContainerAlias");
			ExceptionHelper.ThrowIfNullOrEmpty(objectCategory, "objectCategory");

			StringBuilder filterBuilder = new StringBuilder();
			// Builds "(&(objectCategory=X)(adm-ObjectID=...))". The GUID bytes are hex-escaped for
			// the filter in RFC 2254 form.
			filterBuilder
				.Append("(&(")
				.Append("objectCategory")
				.Append("=")
				.Append(objectCategory)
				.Append(")");
			filterBuilder
				.Append("(")
				.Append("adm-ObjectID")
				.Append("=")
				.Append(Transform.ToRfc2254HexString(objectId.ToByteArray()))
				.Append(")");
			filterBuilder.Append(")");

			Daldalio.Adaxes.Adsi.Search.DirectorySearcher objectsSearcher =
				new Daldalio.Adaxes.Adsi.Search.DirectorySearcher(null, false);
			objectsSearcher.SearchParameters.BaseObjectPath =
				BackendInfo.Current.GetWellKnownContainerPath(wellKnownContainerAlias);
			objectsSearcher.SearchParameters.Filter = filterBuilder.ToString();
			objectsSearcher.SearchParameters.PageSize = GetServerMaxPageSize(BackendInfo.Current.Server);
			// Searches the whole subtree under the well-known container without chasing referrals.
			objectsSearcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			objectsSearcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			// The first hit is returned at once, and later matches are ignored.
			foreach (AdmSearchResult item in objectsSearcher)
				return item;

			throw new DirectoryObjectNotFoundException();
		}

		internal static AdsPropertyEntry ConvertEntryValuesToCorrectType(AdsPropertyEntry source,
			IPropertySyntaxDetector syntaxDetector)
		{
			object[] rawValues = source.ExtractRawValues<object>(false);
			if (rawValues == null || rawValues.Length == 0)
				return source;

			PropertyValueConverter converter = PropertyValueConverter.GetConverter(source.Name, syntaxDetector);
			object[] values = new object[rawValues.Length];
			for (int valueIndex = 0; valueIndex < rawValues.Length; valueIndex++)
			{
				try
				{
					// Each value is converted on its own. A failed conversion keeps the raw value,
					// so the array can hold mixed types.
					values[valueIndex] = converter.ConvertFromOtherAdsType(rawValues[valueIndex]);
				}
				catch (Exception)
				{
					values[valueIndex] = rawValues[valueIndex];
				}
			}
			// The ADS type of the new entry is taken from the first value only.
			ADSTYPEENUM valType = AdsType.GetAdsType(values[0]).Type;
			return new AdsPropertyEntry(source.Name, valType, source.ControlCode, values);
		}

		//--------------------------------------------------------------
		// helper functions
		//--------------------------------------------------------------

		private static void EnsureConfigObjectWithIDObjectClassIsAttached(IAdmTop obj)
		{
			IAdmTop adm = GetPipelined(obj, false);
			bool objectClassExists = false;
			try
			{
				// A missing objectClass is treated as lacking the class, which is then appended.
				foreach (string value in (object[]) ((IADs) adm).GetEx("objectClass"))
				{
					if (StringComparer.OrdinalIgnoreCase.Equals("adm-ConfigObjectWithId", value))
					{
						objectClassExists = true;
						break;
					}
				}
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != COMErrorCode.ADS_PROPERTY_NOT_FOUND)
					throw;
			}
			if (!objectClassExists)
			{
				((IADs) adm).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, "objectClass",
					new object[] {"adm-ConfigObjectWithId"});
				// Append adds the class without replacing the existing objectClass values; only
				// objectClass is committed.
				adm.SetInfoEx(new object[] {"objectClass"});
			}
		}

		private static string GetObjectDomainName(IAdmObject obj)
		{
			NtdsServerInfo serverInfo = ServerInfoFactory.GetServerInfo(obj.ObjectInfo.Path.Server);
			// Only AD domain servers report a domain name; any other kind gives null, which
			// callers turn into clearing the domain attribute.
			if (serverInfo.RootDse.ServerKind == NtdsServerKind.ActiveDirectoryDomain)
				return serverInfo.RootDse.DomainName;
			else
				return null;
		}
	}
}
