/*
 * Shared base for on-premise LDAP searches. It extends the generic request with server controls
 * chosen from the search settings and builds the LDAP filter from the search criteria. It also
 * turns returned DNs into AdsPaths on the base object's server. Search references in each response
 * are forwarded to the result builder. A nested error handler lets a virtual list view search be
 * retried after the server drops its context.
 */
using System;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using SearchOption = System.DirectoryServices.Protocols.SearchOption;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.Search
{
	internal abstract class OnPremiseSearchResultSourceBase : DirectoryConnectorSearchResultSource
	{
		#region Constructors

		protected OnPremiseSearchResultSourceBase(
			OnPremiseDirectoryConnector connector,
			DirectoryConnectorOperationContext operationContext)
			: base(connector, operationContext)
		{
		}

		#endregion // Constructors

		#region Methods

		#region Overriden methods

		protected override IDirectoryRequestErrorHandler CreateDirectoryRequestErrorHandler()
		{
			return new SearchRequestErrorHandler(this);
		}

		#region Search building

		/// <summary>
		/// Starts from the base request and attaches each server control only when its setting
		/// calls for it, so a default search carries none of them.
		/// </summary>
		protected override SearchRequest BuildSearchRequest(FetchSearchResultContext context)
		{
			SearchRequest request = base.BuildSearchRequest(context);

			// Hex string or standard string form is chosen from the ExtendedDN setting; None
			// attaches no control.
			if (ExtendedDN != AdmExtendedDN.None)
			{
				ExtendedDNControl extendedDNControl = new ExtendedDNControl(ExtendedDN == AdmExtendedDN.HexString ? ExtendedDNFlag.HexString : ExtendedDNFlag.StandardString);
				AttachControlToRequest(request, extendedDNControl);
			}

			// When referrals are never to be chased, the domain scope control is attached to the
			// request.
			if (ReferralChasing == ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
			{
				DomainScopeControl domainScopeControl = new DomainScopeControl();
				AttachControlToRequest(request, domainScopeControl);
			}

			bool isSecurityDescriptorPropertyToLoad = false;
			// The lookup ignores case and stops at the first match. The security descriptor
			// control, built from SecurityMasks, is attached only when ntSecurityDescriptor is
			// among the loaded properties.
			foreach (string attribName in PropertiesToLoad)
			{
				if (string.Equals(attribName, "ntSecurityDescriptor", StringComparison.OrdinalIgnoreCase))
				{
					isSecurityDescriptorPropertyToLoad = true;
					break;
				}
			}

			if (isSecurityDescriptorPropertyToLoad)
			{
				SecurityDescriptorFlagControl securityDescriptorFlagControl =
							new SecurityDescriptorFlagControl((System.DirectoryServices.Protocols.SecurityMasks)SecurityMasks);
				AttachControlToRequest(request, securityDescriptorFlagControl);
			}

			// Tombstone searches add the show-deleted control so that deleted objects can be
			// returned.
			if (Tombstone)
			{
				ShowDeletedControl showDeletedControl = new ShowDeletedControl();
				AttachControlToRequest(request, showDeletedControl);
			}

			if (BaseObjectPath.PathType == AdsPathType.DN
				|| BaseObjectPath.PathType == AdsPathType.DN)
			{
				// The phantom root option is added only for one-level and subtree scopes;
				// base-scope searches never carry it.
				if (SearchScope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL
					|| SearchScope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
				{
					SearchOptionsControl searchOptionsControl = new SearchOptionsControl(SearchOption.PhantomRoot);
					AttachControlToRequest(request, searchOptionsControl);
				}
			}

			return request;
		}

		protected override string BuildSearchFilter(FetchSearchResultContext context)
		{
			string baseDn = LdapRequestHelper.ConvertToDistinguishedName(this.BaseObjectPath);
			OnPremiseConvertCriteriaContext convertCriteriaContext = new OnPremiseConvertCriteriaContext(
				baseDn,
				context.DirectoryType,
				this.SharedData)
			{
				TimeZone = this.ClientContext?.TimeZone ?? TimeZoneInfo.Local,
				SearchInTombstone = this.Tombstone
			};

			string filter = OnPremiseCriteria2LdapFilterConverter.Instance.ToFilter(this.Criteria, convertCriteriaContext);
			return filter;
		}


		protected override AsqRequestControl CreateAsqRequestControl(string attributeScopeQueryArg)
		{
			return new AsqRequestControl(attributeScopeQueryArg);
		}

		#endregion // Search building

		protected override void ProcessSearchResponse(SearchResponse response, FetchSearchResultContext context)
		{
			base.ProcessSearchResponse(response, context);

			// References are passed to the result builder as their raw reference URIs.
			foreach (SearchResultReference reference in response.References)
			{
				context.ResultBuilder.AddSearchReference(reference.Reference);
			}
		}

		#endregion // Overriden methods

		// Creates AdsPath for a search result using RootDSE path as a base.
		protected static AdsPath BuildSearchResultPath(string dn, FetchSearchResultContext context)
		{
			if (string.IsNullOrEmpty(dn))
			{
				return new AdsPath(
					context.BaseObjectPath.Namespace,
					context.BaseObjectPath.Server,
					"RootDSE");
			}
			else
			{
				string relativeDn;
				int lastReferralSeparatorIndex = dn.LastIndexOf(">;", StringComparison.Ordinal);
				if (lastReferralSeparatorIndex != -1)
				{
					relativeDn = dn.Substring(lastReferralSeparatorIndex + ">;".Length);
				}
				else
				{
					relativeDn = dn;
				}

				return new AdsPath(
					context.BaseObjectPath.Namespace,
					context.BaseObjectPath.Server,
					relativeDn);
			}
		}

		#endregion // Methods

		#region Nested types

		// Factory that creates simple search results from fetching search context.
		protected class PlainAdmSearchResultFactory : PlainAdmSearchResultFactoryBase
		{
			public PlainAdmSearchResultFactory(FetchSearchResultContext context)
				: base(context)
			{
			}

			/// <summary>
			/// Values are wrapped unchanged; the raw LDAP entry is not consulted.
			/// </summary>
			protected override AdmSearchResultProperty CreateSearchResultProperty(
				string name,
				ADSTYPEENUM adsType,
				object[] values,
				SearchResultEntry rawEntry)
			{
				return new AdmSearchResultProperty(name, adsType, values);
			}

			protected override AdsPath GetSearchResultPath(string dn)
			{
				return BuildSearchResultPath(dn, Context);
			}
		} // PlainAdmSearchResultFactory

		// An error handled for search requests.
		private class SearchRequestErrorHandler : DirectoryRequestErrorHandler
		{
			#region Fields

			private readonly OnPremiseSearchResultSourceBase source;

			#endregion // Fields

			#region Constructors

			public SearchRequestErrorHandler(OnPremiseSearchResultSourceBase source)
				: base((OnPremiseDirectoryConnector)source.Connector, source)
			{
				this.source = source;
			}

			#endregion // Constructors

			#region Methods

			/// <summary>
			/// The base handler is tried first, and a non-null request from it is returned as is.
			/// Null tells the caller that nothing here handled the error.
			/// </summary>
			public override DirectoryRequest HandleError(DirectoryRequest failedRequest, DirectoryException exception)
			{
				DirectoryRequest handledRequest = base.HandleError(failedRequest, exception);
				if (handledRequest != null)
				{
					return handledRequest;
				}

				if (source.VirtualListView != null)
				{
					DirectoryOperationException operationException = exception as DirectoryOperationException;
					// The retry applies only to a virtual list view search that failed with
					// UnavailableCriticalExtension while its VLV control still held a non-empty
					// context ID.
					if (operationException != null && operationException.Response.ResultCode == ResultCode.UnavailableCriticalExtension)
					{
						foreach (DirectoryControl control in failedRequest.Controls)
						{
							if (control is VlvRequestControl vlvRequestControl)
							{
								byte[] contextId = vlvRequestControl.ContextId;
								if (contextId != null && contextId.Length > 0)
								{
									// In this case server has closed the virtual list view
									// so we need to reset its state.
									vlvRequestControl.ContextId = null;

									source.VirtualListView.SetContext(null);
									return failedRequest;
								}
							}
						}
					}
				}

				return null;
			}

			#endregion // Methods
		} // SearchRequestErrorHandler
		#endregion // Nested types
	}
}
