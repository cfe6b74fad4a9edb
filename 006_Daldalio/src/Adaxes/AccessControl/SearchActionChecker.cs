using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
	#region Search property access checker

	/// <summary>
	/// Checker of access rights to the objects a directory search finds, related to
	/// <see cref="ISearchAction" /> and <see cref="IAdmProcessSearchResultsAction" /> actions.
	/// A pipelined search first passes its <see cref="ISearchAction" /> through the pipeline, where
	/// this checker asks for the data that the access check of each found object needs; the found
	/// objects then pass, batch by batch, as an <see cref="IAdmProcessSearchResultsAction" />, where
	/// the objects that the client may not list are removed and, of the others, the properties the
	/// client may not read (as <see cref="GetPropertiesActionChecker" /> does for one object).
	/// </summary>
	public class SearchActionChecker : ReadPropertiesChecker
	{
		#region Constants

		/// <summary>
		/// The rights the results are checked for: listing the object, reading its properties and
		/// its security descriptor with the system ACL.
		/// </summary>
		private const ADS_RIGHTS_ENUM ResultRights =
			ADS_RIGHTS_ENUM.ADS_RIGHT_DS_LIST_OBJECT |
			ADS_RIGHTS_ENUM.ADS_RIGHT_DS_READ_PROP |
			ADS_RIGHTS_ENUM.ADS_RIGHT_READ_CONTROL |
			ADS_RIGHTS_ENUM.ADS_RIGHT_ACCESS_SYSTEM_SECURITY;

		#endregion

		#region BaseCommandChecker Members

		/// <summary>
		/// Determines whether the command handler instance can handle the specified command.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		/// <returns>
		/// <b>true</b> if the instance can handle the specified command, <b>false</b> otherwise.
		/// </returns>
		protected override bool CanCheck(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			return command.Action is ISearchAction || command.Action is IAdmProcessSearchResultsAction;
		}

		/// <summary>
		/// Preprocesses the specified command: a search asks for the data of the access check,
		/// search results are screened.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Preprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			ISearchAction searchAction = command.Action as ISearchAction;
			if (searchAction != null)
			{
				// With these the securable objects are built from the results themselves, and no
				// object is read again for its access check.
				SecurableObjectRequiredData requiredData = SecurableObjectRequiredData.GetForRights(ResultRights);
				searchAction.AdditionalRequestedProperties.UnionWith(requiredData.Properties);
				searchAction.AdditionalSecurityDescriptorInfo |= requiredData.SecurityDescriptorInfo;
				return;
			}

			IAdmProcessSearchResultsAction processResultsAction = (IAdmProcessSearchResultsAction)command.Action;
			AdmSearchResultCollection results = processResultsAction.Results as AdmSearchResultCollection;
			if (results == null || results.Count == 0)
			{
				return;
			}

			// The results are removed in place: the search source keeps the same collection and
			// tells the removed items by their absence.
			IDictionary<DN, ObjectAccessInfo> accessInfos = GetAccessInfos(results, command.ClientContext.AccessToken);
			for (int i = results.Count - 1; i >= 0; i--)
			{
				AdmSearchResult searchResult = results[i];
				ObjectAccessInfo accessInfo;
				DN objectDN = GetObjectDN(searchResult);
				if (objectDN == null ||
					!accessInfos.TryGetValue(objectDN, out accessInfo) ||
					!AccessControlHelper.IsRightGranted(accessInfo.ListSelf))
				{
					results.RemoveAt(i);
					continue;
				}

				bool isObjectRoot = (AdsiHelper.GetObjectParent(objectDN) == null);
				List<string> propertiesNotAllowedToRead = new List<string>();
				foreach (AdmSearchResultProperty property in searchResult.Properties)
				{
					if (!IsPropertyAllowedToRead(property.Name, accessInfo, isObjectRoot))
					{
						propertiesNotAllowedToRead.Add(property.Name);
					}
				}

				// Removed after the loop, which must not change the collection it walks.
				foreach (string propertyName in propertiesNotAllowedToRead)
				{
					searchResult.Properties.Remove(propertyName);
				}
			}
		}

		/// <summary>
		/// Postprocesses the specified command. Nothing is left to check after the search or the
		/// screening of its results.
		/// </summary>
		/// <param name="command">The pipelined command.</param>
		protected override void Postprocess(ICommand command)
		{
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Results that hold all the data of the access check give their securable objects
		/// directly; the others are read from their servers by DN.
		/// </summary>
		private static IDictionary<DN, ObjectAccessInfo> GetAccessInfos(
			AdmSearchResultCollection results, AccessToken accessToken)
		{
			SecurableObjectRequiredData requiredData = SecurableObjectRequiredData.GetForRights(ResultRights);
			List<SecurableObject> securableObjects = new List<SecurableObject>();
			Dictionary<string, List<DN>> objectsToFetchByServer =
				new Dictionary<string, List<DN>>(StringComparer.OrdinalIgnoreCase);

			foreach (AdmSearchResult searchResult in results)
			{
				SecurableObject securableObject = requiredData.DoesSearchResultContainAllRequiredData(searchResult)
					? SecurableObject.CreateFromSearchResult(searchResult)
					: null;
				if (securableObject != null)
				{
					securableObjects.Add(securableObject);
					continue;
				}

				DN objectDN = GetObjectDN(searchResult);
				if (objectDN == null)
				{
					continue;
				}

				string server = searchResult.AdsPath.Server ?? string.Empty;
				List<DN> objectDNs;
				if (!objectsToFetchByServer.TryGetValue(server, out objectDNs))
				{
					objectDNs = new List<DN>();
					objectsToFetchByServer.Add(server, objectDNs);
				}
				objectDNs.Add(objectDN);
			}

			Dictionary<DN, ObjectAccessInfo> accessInfos =
				new ObjectAccessInfoFetcher(securableObjects, accessToken, ResultRights).FetchAccessInfo();

			foreach (KeyValuePair<string, List<DN>> serverObjects in objectsToFetchByServer)
			{
				IDictionary<DN, ObjectAccessInfo> fetchedAccessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
					ServerInfoFactory.GetServerInfo(serverObjects.Key), serverObjects.Value, accessToken, ResultRights);
				foreach (KeyValuePair<DN, ObjectAccessInfo> pair in fetchedAccessInfos)
				{
					accessInfos[pair.Key] = pair.Value;
				}
			}

			return accessInfos;
		}

		/// <summary>
		/// Gives null for results whose path carries no DN.
		/// </summary>
		private static DN GetObjectDN(AdmSearchResult searchResult)
		{
			AdsPath path = searchResult.AdsPath;
			if (path == null || string.IsNullOrEmpty(path.DN))
			{
				return null;
			}

			return new DN(path.DN);
		}

		#endregion
	}

	#endregion
}
