/*
 * Runs on-premise directory searches: it resolves the server of the search base, builds the fetch
 * context and picks the result factory. It also adds attributes that are computed per result. A
 * single static registry of calculated attribute handlers is built once and shared by all
 * instances. Each handler names the attributes it needs loaded and then fills in its own value on
 * each result. Server information is resolved lazily from the base path and cached until Reset
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise.Search
{
	internal class OnPremiseSearchResultSource : OnPremiseSearchResultSourceBase
	{
		#region Fields

		private NtdsServerInfo serverInfo;
		/// <summary>
		/// Shared by every instance and built once at type initialization, so the registered
		/// handlers must not hold per-search state.
		/// </summary>
		private static readonly CalculatedAttributeHandlerRegistry calculatedAttributeHandlers =
			CreateCalculatedAttributeHandlers();

		#endregion // Fields

		#region Constructors

		public OnPremiseSearchResultSource(
				OnPremiseDirectoryConnector connector,
				DirectoryConnectorOperationContext operationContext)
			: base(connector, operationContext)
		{
		}

		#endregion // Constructors

		#region Properties

		/// <summary>
		/// Resolved on first access and cached. It requires a base object path that names a server,
		/// and throws InvalidOperationException otherwise.
		/// </summary>
		protected override NtdsServerInfo ServerInfo
		{
			get
			{
				if (serverInfo == null)
				{
					if (BaseObjectPath == null)
					{
						throw new InvalidOperationException(
							AdsiStrings.ErrorSearchBaseObjectNotSpecified);
					}

					if (string.IsNullOrEmpty(BaseObjectPath.Server))
					{
						throw new InvalidOperationException(
							AdsiStrings.ErrorSearchAdsPathServerless);
					}

					serverInfo = OnPremiseServerInfoFactory.GetServerInfo(BaseObjectPath.Server);
				}
				return serverInfo;
			}
		}

		protected override CalculatedAttributeHandlerRegistry CalculatedAttributeHandlers
		{
			get
			{
				return calculatedAttributeHandlers;
			}
		}

		#endregion // Properties

		#region Methods

		#region Overriden methods



		public override void Reset()
		{
			base.Reset();

			// Clearing the cache makes the next ServerInfo access resolve the server again from
			// the current base path.
			serverInfo = null;
		}

		protected override FetchSearchResultContext CreateFetchSearchResultContext(SearchFetchingResultBuilder resultBuilder)
		{
			var context = new OnPremiseFetchSearchResultContext(resultBuilder, this);

			// Artificial mailbox processing is switched on only when the server's schema defines
			// msExchRecipientTypeDetails.
			if (ServerInfo.DirectorySchema.TryGetAttributeType("msExchRecipientTypeDetails") != null)
			{
				context.ProcessArtificialMailboxes = true;
			}

			// The loaded set is the requested attributes plus any properties the post-filter
			// needs. Without the latter, the post-filter would be evaluated on results that lack
			// those values.
			IEnumerable<string> attributes = context.RequestedAttributes.Values;
			if (context.PostFilter != null)
			{
				attributes = attributes.Concat(context.PostFilter.RequiredProperties);
			}
			context.AddAttributesToLoad(attributes, false);

			// objectGuid is loaded with the flag set to true only when some extending attribute is
			// requested.
			if (context.HasExtendingAttributesToLoad())
			{
				context.AddAttributeToLoad("objectGuid", true);
			}

			return context;
		}

		#region Search building

		protected override string BuildBaseDN(FetchSearchResultContext context)
		{
			return LdapRequestHelper.ConvertToDistinguishedName(this.BaseObjectPath);
		}

		/// <summary>
		/// The plain factory is used when no extending attributes are requested; otherwise the
		/// extending factory is chosen.
		/// </summary>
		protected override AdmSearchResultFactory CreateSearchResultFactory(FetchSearchResultContext context)
		{
			if (!context.HasExtendingAttributesToLoad())
			{
				// In this case we don't need the most complex factory.
				return new PlainAdmSearchResultFactory(context);
			}
			else
			{
				return new ExtendingAttributesSearchResultFactory(context);
			}
		}

		#endregion // Search building

		protected override void ProcessSearchResultException(
			DirectoryException directoryException,
			FetchSearchResultContext context)
		{
			try
			{
				base.ProcessSearchResultException(directoryException, context);
			}
			catch (COMException comException) when (OnPremiseDirectoryConnector.IsServerDownException(comException))
			{
				OnPremiseDirectoryConnector.OnServerDownException(context.ServerInfo.DirectoryIdentifier);

				throw;
			}
		}

		/// <summary>
		/// Lets callers ask the shared handler registry whether an attribute is produced only when
		/// it is named explicitly.
		/// </summary>
		public static bool IsExplicitlySpecifiedOnlyAttribute(string name)
		{
			return calculatedAttributeHandlers.ExplicitlySpecifiedOnly(name);
		}

		#endregion // Overriden methods

		/// <summary>
		/// Starts from the common handlers, then adds the on-premise ones: directory type,
		/// managed-by list, owners, guest flag and Azure ID.
		/// </summary>
		private static CalculatedAttributeHandlerRegistry CreateCalculatedAttributeHandlers()
		{
			var registry = new CalculatedAttributeHandlerRegistry();

			// Add common handlers.
			AddCommonCalculatedAttributesHandlers(registry);

			// Add OnPremise specific handlers.
			registry.Register(new DirectoryTypeAttributeHandler(DirectoryType.OnPremise));
			registry.Register(new AdmManagedByListAttributeHandler());

			registry.Register(new AdmOwnersAttributeHandler());
			registry.Register(new AdmGuestAttributeHandler());
			registry.Register(new AdmAzureIdAttributeHandler());

			return registry;
		}

		#endregion // Methods

		#region Nested types

		// Represents fetching context for on-premise searches.
		protected class OnPremiseFetchSearchResultContext : FetchSearchResultContext
		{
			#region Constructors

			public OnPremiseFetchSearchResultContext(
				SearchFetchingResultBuilder resultBuilder,
				DirectoryConnectorSearchResultSource owner)
				: base(resultBuilder, owner)
			{
			}

			#endregion // Constructors

			#region Properties

			public override DirectoryType DirectoryType
			{
				get
				{
					return DirectoryType.OnPremise;
				}
			} // DirectoryType

			#endregion // Properties

			#region Methods

			/// <summary>
			/// Adds the result through the base class first, then may strip thumbnailPhoto from the
			/// same result object.
			/// </summary>
			public override void TryAddSearchResult(AdmSearchResult searchResult)
			{
				base.TryAddSearchResult(searchResult);

				string objectType = searchResult.ObjectType;
				if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "contact") ||
					StringComparer.OrdinalIgnoreCase.Equals(objectType, "top"))
				{
					// Check if it is an AD FS 3.0 key container and if it contains the key thumbprint
					// and not the actual key. If so, exclude this attribute, otherwise it will cause
					// unnecessary exceptions when trying to save this object.
					byte[] thumbprintByteValue = searchResult.GetValue<byte[]>("thumbnailPhoto");
					// The attribute is removed only when all four checks hold: the value is
					// exactly 32 bytes, the path is DN-based, and the DN lies under the ADFS DKM
					// container. Other contact or top objects keep their thumbnailPhoto.
					if (thumbprintByteValue != null
						&& thumbprintByteValue.Length == 32
						&& searchResult.AdsPath.PathType == AdsPathType.DN
						&& AdfsDkmKeysHelper.IsUnderAdfsDkmContainer(new DN(searchResult.AdsPath.DN)))
					{
						searchResult.Properties.Remove("thumbnailPhoto");
					}
				}
			}

			#endregion // Methods
		} // OnPremiseFetchSearchResultContext

		private class ExtendingAttributesSearchResultFactory : ExtendingAttributesSearchResultFactoryBase
		{
			public ExtendingAttributesSearchResultFactory(
				FetchSearchResultContext context)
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
		} // ExtendingAttributesSearchResultFactory

		// Calculates the owners list ('adm-Owners' attribute).
		// Combines values of managedBy and adm-ManagedByList attributes.
		private class AdmOwnersAttributeHandler : CalculatedAttributeHandler
		{
			#region Properties

			public override string AttributeName
			{
				get
				{
					return "adm-Owners";
				}
			}

			#endregion // Properties

			#region Methods

			/// <summary>
			/// Both source attributes are loaded as regular attributes, not extending ones.
			/// </summary>
			public override void AddRequiredProperties(FetchSearchResultContext context)
			{
				context.AddAttributeToLoad("managedBy", false);
				context.AddAttributeToLoad("adm-ManagedByList", false);
			}

			public override void CalculateValues(
				AdmSearchResult searchResult,
				AdmSearchResult extendingSearchResult,
				FetchSearchResultContext context)
			{
				if (searchResult.ContainsProperty("adm-Owners"))
				{
					// Owners are already loaded, do not overwrite them.
					return;
				}

				// A missing adm-ManagedByList is treated as an empty list, so only managedBy can
				// still yield a value.
				string managedBy = searchResult.GetValue<string>("managedBy");
				string[] admOwners = searchResult.GetValues<string>("adm-ManagedByList") ?? Array.Empty<string>();

				if (string.IsNullOrEmpty(managedBy) && admOwners.Length == 0)
				{
					return;
				}

				AdmSearchResultProperty admOwnersProperty = new AdmSearchResultProperty
					{
						Name = "adm-Owners",
						AdsType = ADSTYPEENUM.ADSTYPE_DN_STRING
					};
				if (!string.IsNullOrEmpty(managedBy))
				{
					admOwnersProperty.Values.Add(managedBy);
				}

				if (admOwners.Length != 0)
				{
					// The list is sorted ordinally, so the output order is stable. managedBy
					// always comes first, and list entries equal to it, ignoring case, are
					// dropped. For example, managedBy "CN=A" with list {"CN=C","cn=a","CN=B"}
					// yields "CN=A","CN=B","CN=C".
					Array.Sort(admOwners, StringComparer.Ordinal);
					for (int i = 0; i < admOwners.Length; ++i)
					{
						string admOwner = admOwners[i];
						if (string.IsNullOrEmpty(managedBy) || !StringComparer.OrdinalIgnoreCase.Equals(managedBy, admOwner))
						{
							admOwnersProperty.Values.Add(admOwner);
						}
					}
				}

				searchResult.Properties.Add(admOwnersProperty);
			}

			#endregion // Methods
		} // AdmOwnersAttributeHandler

		private class AdmGuestAttributeHandler : CalculatedAttributeHandler
		{
			#region Properties

			public override string AttributeName
			{
				get
				{
					return "adm-Guest";
				}
			}

			#endregion // Properties

			#region Methods

			public override void AddRequiredProperties(FetchSearchResultContext context)
			{
				// objectClass and objectSid are requested as regular attributes.
				context.AddAttributeToLoad("objectClass", false);
				context.AddAttributeToLoad("objectSid", false);
			}

			public override void CalculateValues(
				AdmSearchResult searchResult,
				AdmSearchResult extendingSearchResult,
				FetchSearchResultContext context)
			{
				// Only user objects get adm-Guest; other types and users without a readable SID
				// get no property at all rather than false.
				if (!StringComparer.OrdinalIgnoreCase.Equals(searchResult.ObjectType, "user"))
				{
					return;
				}

				Sid sid = searchResult.GetSidValue("objectSid");
				if (sid == null)
				{
					return;
				}

				// The value is true when the SID is the well-known account guest SID, and false
				// for any other user.
				bool isGuest = sid.IsWellKnown(WellKnownSidType.AccountGuestSid);
				searchResult.Properties.Add(new AdmSearchResultProperty(
					"adm-Guest",
					ADSTYPEENUM.ADSTYPE_BOOLEAN,
					new object[] { isGuest }));
			}

			#endregion // Methods
		} // AdmGuestAttributeHandler

		// Calculates Azure ID ('adm-AzureId' attribute) of the object.
		// Requires only extending search.
		private class AdmAzureIdAttributeHandler : CalculatedAttributeHandler
		{
			#region Properties

			public override string AttributeName
			{
				get
				{
					return "adm-AzureId";
				}
			}

			#endregion // Properties

			#region Methods

			public override void AddRequiredProperties(FetchSearchResultContext context)
			{
				// The source value comes only from the extending search, so nothing is added to
				// the main attribute list.
				context.AddExtendingAttributeToLoad("adm-O365ObjectId");
			}

			public override void CalculateValues(
				AdmSearchResult searchResult,
				AdmSearchResult extendingSearchResult,
				FetchSearchResultContext context)
			{
				// Without an extending result, or without an adm-O365ObjectId value in it, the
				// attribute is simply left out.
				if (extendingSearchResult == null)
				{
					return;
				}

				Guid? o365ObjectId = extendingSearchResult.GetGuidValue("adm-O365ObjectId");
				if (!o365ObjectId.HasValue)
				{
					return;
				}

				searchResult.Properties.Add(new AdmSearchResultProperty(
					"adm-AzureId",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
					new object[]
					{
						o365ObjectId.Value.ToString("D", System.Globalization.CultureInfo.InvariantCulture)
					}));
			}
			#endregion // Methods
		} // AdmAzureIdAttributeHandler
		#endregion // Nested types
	}
}
