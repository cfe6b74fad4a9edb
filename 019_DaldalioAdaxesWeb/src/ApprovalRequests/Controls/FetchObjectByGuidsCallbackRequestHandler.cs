/*
 * Serves a callback operation that looks up directory objects by their Base64-encoded GUIDs. It
 * returns them serialized as a map from each requested GUID string to its object, or to null when
 * nothing was found. The executor de-duplicates and decodes the GUIDs, widens the property list,
 * runs one search, builds a principal name where the directory has none, and serializes with a
 * converter given the caller's original property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Web.Script.Serialization;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Script;

namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls
{
	public class FetchObjectByGuidsCallbackRequestHandler : CallbackRequestHandler
	{
		public const string Key = "FetchObjectByGuidsHandler";

		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			return new CallbackRequestOperationExecutor[] { new FetchObjectByGuidsExecutor() };
		}

		#region FetchObjectByGuidsExecutor

		private class FetchObjectByGuidsExecutor : CallbackRequestOperationExecutor
		{
			private const string operationName = "FetchObjectsByGuids";

			private const string objectGuildsArgumentName = "ObjectGuids";
			private const string propertyNamesArgumentName = "PropertyNames";

			public override string OperationName
			{
				get { return operationName; }
			}

			public override object Execute(
				IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
					throw new ArgumentNullException("arguments");
				if (context == null)
					throw new ArgumentNullException("context");

				string[] encodedObjectGuids = GetArgument<string[]>(
					arguments, objectGuildsArgumentName, true);
				// An empty list, or more than 1000 GUIDs, yields an empty array without any
				// search.
				if (encodedObjectGuids.Length == 0)
					return new DirectoryObjectInfo[0];

				if (encodedObjectGuids.Length > 1000)
				{
					return new DirectoryObjectInfo[0];
				}

				string[] propertyNames = GetArgument<string[]>(
					arguments, propertyNamesArgumentName, true);

				List<byte[]> decodedObjectGuids = new List<byte[]>(encodedObjectGuids.Length);
				Dictionary<string, DirectoryObjectInfo> objects = new Dictionary<string, DirectoryObjectInfo>();

				foreach (string encodedGuid in encodedObjectGuids)
				{
					// Duplicate strings are skipped, so each GUID is searched once and every
					// requested key starts mapped to null; text that is not valid Base64 makes
					// FromBase64String throw FormatException.
					if (!objects.ContainsKey(encodedGuid))
					{
						decodedObjectGuids.Add(Convert.FromBase64String(encodedGuid));
						objects.Add(encodedGuid, null);
					}
				}

				List<string> searchedPropertyNamesList = new List<string>(propertyNames.Length);

				for (int i = 0; i < propertyNames.Length; ++i)
				{
					string handledPropertyName = propertyNames[i];

					// Asking for userPrincipalName also fetches sAMAccountName, the fallback used
					// below when the principal name is empty.
					if (StringComparer.OrdinalIgnoreCase.Equals(handledPropertyName, "userPrincipalName"))
					{
						searchedPropertyNamesList.Add("sAMAccountName");
						searchedPropertyNamesList.Add("userPrincipalName");
					}
					else
					{
						searchedPropertyNamesList.Add(handledPropertyName);
					}
				}

				// objectGuid is needed to map results back to keys; these four are added whatever
				// the caller asked for.
				searchedPropertyNamesList.Add("objectGuid");
				searchedPropertyNamesList.Add("objectClass");
				searchedPropertyNamesList.Add("accountExpires");
				searchedPropertyNamesList.Add("userAccountControl");

				ICollection<DirectoryObjectInfo> foundObjects = DirectoryObjectSearcher.SearchObjects(
					decodedObjectGuids, searchedPropertyNamesList, null, context);

				foreach (DirectoryObjectInfo foundObject in foundObjects)
				{
					byte[] objectGuid = foundObject.GetPropertyValue<byte[]>("objectGuid");
					object principalName = foundObject.GetPropertyValue<string>("userPrincipalName");

					// Without a principal name, one is built as sAMAccountName, '@' and the domain
					// extracted from the object's DN; the property is then replaced by a one-item
					// list holding that value.
					if (string.IsNullOrEmpty((string)principalName))
					{
						object accountName = foundObject.GetPropertyValue<string>("sAMAccountName");
						if (accountName != null)
						{
							principalName = (string)accountName + '@'
								+ Transform.ExtractDomainNameFromDN(new DN(foundObject.Path.DN));
						}
					}

					if (!string.IsNullOrEmpty((string)principalName))
					{
						foundObject["userPrincipalName"] = new ArrayList();
						foundObject["userPrincipalName"].Add(principalName);
					}

					if (objectGuid != null)
					{
						// Results are keyed by re-encoding objectGuid, so a result replaces its
						// null entry only when the request used the same Base64 text; otherwise
						// the indexer adds a new key.
						objects[Convert.ToBase64String(objectGuid)] = foundObject;
					}
				}

				return JavaScriptUtils.Serialize(objects, null,
					new JavaScriptConverter[] { new DirectoryObjectInfoConverter(propertyNames) });
			}
		}

		#endregion
	}
}
