using System;
using System.Collections.Generic;
using Daldalio.Spml2Library.Messages;
using Daldalio.Spml2Library.Messages.Core;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Marshalling
{
    /// <summary> The class that is responsible for resolving on the request type.</summary>
	public class DefaultObjectTypeResolver : ObjectTypeResolver
	{
		/// <summary>Spml Core namespace uri.</summary>
		public const string SpmlCoreNamespaceUri = "urn:oasis:names:tc:SPML:2:0";

		/// <summary>Async capability namespace uri</summary>
		public const string AsyncCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:async";

		/// <summary>Batch capability namespace uri</summary>
		public const string BatchCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:batch";

		/// <summary> Bulk capability namespace uri</summary>
        public const string BulkCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:bulk";

		/// <summary>Password capability namespace uri</summary>
		public const string PasswordCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:password";

		/// <summary>Reference capability namespace uri</summary>
		public const string ReferenceCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:reference";

		/// <summary>Search capability namespace uri</summary>
		public const string SearchCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:search";

		/// <summary>Suspend capability namespace uri</summary>
		public const string SuspendCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:suspend";

		/// <summary>Updates capability namespace uri</summary>
		public const string UpdatesCapabilityNamespaceUri = "urn:oasis:names:tc:SPML:2:0:updates";

		/// <summary>Spml Core Type's namespace</summary>
		private const string spmlCoreTypeNamespace = "Daldalio.Spml2Library.Messages.Core";

		/// <summary>Async capability Type's namespace</summary>
		private const string asyncCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Async";

		/// <summary>Batch capability Type's namespace</summary>
		private const string batchCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Batch";

		/// <summary>Bulk capability Type's namespace.</summary>
        private const string bulkCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Bulk";

		/// <summary>Password capability Type's namespace</summary>
		private const string passwordCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Password";

		/// <summary>Reference capability Type's namespace</summary>
		private const string referenceCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Reference";

		/// <summary>Search capability Type's namespace</summary>
		private const string searchCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Search";

		/// <summary>Suspend capability Type's namespace</summary>
		private const string suspendCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Suspend";

		/// <summary>Updates capability Type's namespace</summary>
		private const string updatesCapabilityTypeNamespace = "Daldalio.Spml2Library.Messages.Updates";

		/// <summary>
		/// Each map is built once, on first use, by double-checked locking on its own lock object.
		/// </summary>
		private static IDictionary<string, string> xmlNamespaceUriToTypeNamespaceMap;
		private static readonly object xmlNamespaceUriToTypeNamespaceMapSync = new object();
		private static IDictionary<string, Type> xmlElementNameToTypeMap;
		private static readonly object xmlElementNameToTypeMapSync = new object();
		private static IDictionary<string, CapabilityCode> capabilityNamespaceToCapabilityCodeMap;
		private static readonly object capabilityNamespaceToCapabilityCodeMapSync = new object();

        /// <summary>Gets the type by its element name,` and namespace uri taken from StartElement).</summary>
        /// <param name="name">Element name.</param>
        /// <param name="namespaceUri">Namespace's Uri.</param>
        /// <returns>Message's instance.</returns>
		public override Type Resolve(string name, string namespaceUri)
		{
		    // Both arguments must be non-empty, even for names looked up only in the
		    // namespace-free map.
		    ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			ExceptionHelper.ThrowIfNullOrEmpty(namespaceUri, "namespaceUri");

			// Checked before the namespace, so these element names resolve to the same type
			// whatever namespace they carry.
			if (XmlElementNameToTypeMap.ContainsKey(name))
			{
				return XmlElementNameToTypeMap[name];
			}
			// An unknown namespace returns null so that the caller can try other options instead
			// of failing.
			if (!XmlNamespaceUriToTypeNamespaceMap.ContainsKey(namespaceUri))
			{
				return null;
			}
			// Example: "statusRequest" in the async namespace becomes
			// "Daldalio.Spml2Library.Messages.Async.StatusRequest".
			var typeFullName = XmlNamespaceUriToTypeNamespaceMap[namespaceUri] + "." + UppercaseFirstChar(name);
			try
            {
                // Type.GetType without an assembly name searches only the calling assembly and the
                // core library, and returns null when nothing matches.
                return Type.GetType(typeFullName);
            }
            catch (Exception e)
            {
                // Wraps loader failures as Spml2Exception so that ObjectFactory.Create turns them
                // into UnknownSpml2TypeException.
                throw new Spml2Exception(Strings.ErrorTypeCannotBeGet, e);
            }
		}

		/// <summary>Gets the map [capability namespace -> associated capability code].</summary>
        /// <value>The map [capability namespace -> associated capability code]</value>
		public static IDictionary<string, CapabilityCode> CapabilityNamespaceToCapabilityCodeMap
		{
			get
			{
				// The lock is taken only while the map is still null, and the null test is
				// repeated inside it so that two threads never both build it.
				if (capabilityNamespaceToCapabilityCodeMap == null)
				{
					lock (capabilityNamespaceToCapabilityCodeMapSync)
					{
						if (capabilityNamespaceToCapabilityCodeMap == null)
						{
							capabilityNamespaceToCapabilityCodeMap = BuildCapabilityNamespaceToCapabilityCodeMap();
						}
					}
				}
				return capabilityNamespaceToCapabilityCodeMap;
			}
		}

        /// <summary>Builds the [capability namespace->associated capability code] map.</summary>
        /// <returns>The [capability namespace->associated capability code] map</returns>
		private static IDictionary<string, CapabilityCode> BuildCapabilityNamespaceToCapabilityCodeMap()
		{
			// Dictionary.Add throws on a duplicate key, so each namespace may appear only once.
			var result = new Dictionary<string, CapabilityCode>();
			result.Add(AsyncCapabilityNamespaceUri, CapabilityCode.Async);
			result.Add(BatchCapabilityNamespaceUri, CapabilityCode.Batch);
			result.Add(BulkCapabilityNamespaceUri, CapabilityCode.Bulk);
			result.Add(PasswordCapabilityNamespaceUri, CapabilityCode.Password);
			result.Add(ReferenceCapabilityNamespaceUri, CapabilityCode.Reference);
			result.Add(SearchCapabilityNamespaceUri, CapabilityCode.Search);
			result.Add(SuspendCapabilityNamespaceUri, CapabilityCode.Suspend);
			result.Add(UpdatesCapabilityNamespaceUri, CapabilityCode.Update);
			return result;
		}

        /// <summary>Gets the map [xml namespace uri -> type namespace().
		/// <a href="http://docs.oasis-open.org/provision/spml/2.0/SPML-2-0-wd-20-cd-01.pdf">SPML V2.0</a> . </summary>
        /// <value> Map [xml namespace uri -> type namespace] </value>
		private static IDictionary<string, string> XmlNamespaceUriToTypeNamespaceMap 
		{
			get
			{
				if (xmlNamespaceUriToTypeNamespaceMap == null)
				{
					lock (xmlNamespaceUriToTypeNamespaceMapSync)
					{
						if (xmlNamespaceUriToTypeNamespaceMap == null)
						{
							xmlNamespaceUriToTypeNamespaceMap = BuildXmlNamespaceUriToTypeNamespaceMap();
						}
					}
				}
				return xmlNamespaceUriToTypeNamespaceMap;
			}
		}

        /// <summary>Builds the [xml namespace uri -> type namespace] map.</summary>
        /// <returns>Map [xml namespace uri -> type namespace]</returns>
		private static IDictionary<string, string> BuildXmlNamespaceUriToTypeNamespaceMap()
		{
			// Type namespaces must match the real C# namespaces of the message classes, or Resolve
			// yields null.
			var result = new Dictionary<string, string>();
			result.Add(SpmlCoreNamespaceUri, spmlCoreTypeNamespace);
			result.Add(AsyncCapabilityNamespaceUri, asyncCapabilityTypeNamespace);
			result.Add(BatchCapabilityNamespaceUri, batchCapabilityTypeNamespace);
			result.Add(BulkCapabilityNamespaceUri, bulkCapabilityTypeNamespace);
			result.Add(PasswordCapabilityNamespaceUri, passwordCapabilityTypeNamespace);
			result.Add(ReferenceCapabilityNamespaceUri, referenceCapabilityTypeNamespace);
			result.Add(SearchCapabilityNamespaceUri, searchCapabilityTypeNamespace);
			result.Add(SuspendCapabilityNamespaceUri, suspendCapabilityTypeNamespace);
			result.Add(UpdatesCapabilityNamespaceUri, updatesCapabilityTypeNamespace);
			return result;
		}

		/// <summary>Gets the map [element local name -> type] which contains elements which are defined outside of namespaces (without namespace uri).</summary>
		/// <remarks> Such elements can be met in SPML requests and responses. As example: select, psoID, or/and/not... </remarks>
		private static IDictionary<string, Type> XmlElementNameToTypeMap 
		{
			get
			{
				if (xmlElementNameToTypeMap == null)
				{
					lock (xmlElementNameToTypeMapSync)
					{

						if (xmlElementNameToTypeMap == null)
						{
							xmlElementNameToTypeMap = BuildXmlElementNameToTypeMap();
						}
					}
				}
				return xmlElementNameToTypeMap;
			}
		}

		/// <summary>Builds the map [element local name -> type] which contains elements which are defined outside of namespaces (without namespace uri).</summary>
		private static IDictionary<string, Type> BuildXmlElementNameToTypeMap()
		{
			// Keys are case-sensitive: "PsoID" is not found here.
			var result = new Dictionary<string, Type>();
			try
			{
				result.Add("select", typeof(Selection));
				result.Add("psoID", typeof(PsoIdentifier));
				result.Add("capabilities", typeof(CapabilitiesList));
				result.Add("or", typeof(Messages.Search.OrOperator));
				result.Add("and", typeof(Messages.Search.AndOperator));
				result.Add("not", typeof(Messages.Search.NotOperator));
			}
            catch (Exception e)
            {
                // Add can only fail on a duplicate key here; that failure is reported as a type
                // resolution error.
                throw new Spml2Exception(Strings.ErrorTypeCannotBeGet, e);
            }
			return result;
		}
	}
}
