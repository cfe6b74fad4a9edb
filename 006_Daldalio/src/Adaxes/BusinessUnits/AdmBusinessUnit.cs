using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

namespace Daldalio.Adaxes.BusinessUnits
{
	/// <summary>
	/// Represents an <c>adm-BusinessUnit</c> ADSI object.
	/// </summary>
	[DirectoryObjectType("adm-BusinessUnit")]
	public class AdmBusinessUnit : AdmContainer, IBusinessUnit
	{
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(typeof(AdmBusinessUnitPipelined), typeof(IAdmBusinessUnit));

		private static readonly CustomPropertyHandlerCollection customPropertyHandlers = new CustomPropertyHandlerCollection(new CustomPropertyHandler[]
		{
			new AdmBusinessUnitMembersGuidPropertyHandler(),
		});


		// Use this instead of userAccount property when added automatically "on demand".
		private IAdmTop userToResolveValueReferences;


		/// <summary>
		/// Creates a new instance of the <see cref="AdmBusinessUnit"/> class.
		/// </summary>
		public AdmBusinessUnit()
		{
		}

		/// <summary>
		/// Creates a new instance of the <see cref="AdmBusinessUnit"/> class from a given <paramref name="objectInfo"/> and <paramref name="entry"/>.
		/// </summary>
		/// <param name="objectInfo">Meta-information about the object.</param>
		/// <param name="entry">A search result entry from which the object is created.</param>
		public AdmBusinessUnit(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
			// Defaults the user for value references to the owner of the client's access token.
			// Objects created without a client context start with none.
			if (objectInfo?.ClientContext?.AccessToken != null)
			{
				userToResolveValueReferences = objectInfo.ClientContext.AccessToken.GetUser();
			}
		}


		/// <summary>
		/// Gets information about the COM implementation of the object.
		/// </summary>
		public override AdmObjectTypeInfo ObjectTypeInfo => objectTypeInfo;


		/// <summary>
		/// Creates this ADSI object with the provided mandatory properties and initial ACE.
		/// </summary>
		/// <param name="writePropertiesContext">An object containing all necessary information about the properties to write.</param>
		/// <remarks>
		/// This method must not be used by public extensions.
		/// </remarks>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			ExceptionHelper.ThrowIfNull(writePropertiesContext, "writePropertiesContext");

			// A business unit must have adm-ObjectID when it is created. A caller-supplied ID is
			// kept, and otherwise a new random GUID is written as 16 bytes.
			if (!writePropertiesContext.PropertiesToWrite.ContainsKey("adm-ObjectID"))
			{
				var prop = new PropertyModification("adm-ObjectID",
					propertyType: ADSTYPEENUM.ADSTYPE_OCTET_STRING,
					controlCode: ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					values: new object[] { Guid.NewGuid().ToByteArray() }
				);

				writePropertiesContext.PropertiesToWrite.Add("adm-ObjectID", prop);
			}

			// The ID has to be added before the base call writes the object, because the
			// properties are sent to the directory at creation time.
			base.CreateObject(writePropertiesContext);
		}


		#region BusinessUnit properties

		/// <summary>
		/// Gets the business unit name (the name without the name prefix of the directory object which is the business unit represents).
		/// </summary>
		/// <remarks>
		/// A read-only property.
		/// </remarks>
		public string UnitName => new Rdn(Name).Value;

		/// <summary>
		/// Gets or sets a caption for the business unit.
		/// </summary>
		/// <remarks>
		/// Corresponds to the Description (<c>description</c>) property in Active Directory.
		/// </remarks>
		public string Description
		{
			get => Get("description") as string;
			set => Put("description", value);
		}

		/// <summary>
		/// Gets or sets a user account object to use in order to resolve value references within membership rules.
		/// </summary>
		/// <value>Any ADSI object supporting the <c>IADsUser</c> interface.</value>
		public IAdmTop UserToResolveValueReferences
		{
			get => AdsiHelper.GetPipelined(userToResolveValueReferences, Pipelined);
			// The setter stores the account returned by the helper rather than the value passed
			// in, so the getter may return a different object than the one assigned.
			set => userToResolveValueReferences = AdmBusinessUnitHelper.GetUserAccountToResolveValueReferences(value);
		}

		/// <summary>
		/// Returns membership rules for this business unit.
		/// </summary>
		/// <returns>The membership rules.</returns>
		public IAdmBusinessUnitMembershipRules GetMembershipRules()
		{
			byte[] bytes;

			try
			{
				// The rules are stored as a serialized byte blob. A value that is not a byte array
				// also becomes null through the as cast.
				bytes = Get("adm-BusinessUnitMembershipRules") as byte[];
			}
			catch (COMException e)
				when (e.ErrorCode == unchecked((int)0x8000500D))	// Property not found in cache
			{
				bytes = null;
			}

			return AdmBusinessUnitHelper.DeserializeMembershipRules(this, (IAdmObject)userToResolveValueReferences, bytes);
		}

		/// <summary>
		/// Sets membership rules for this business unit.
		/// </summary>
		/// <param name="membershipRules">The membership rules.</param>
		public void SetMembershipRules(IAdmBusinessUnitMembershipRules membershipRules)
		{
			Put("adm-BusinessUnitMembershipRules", AdmBusinessUnitHelper.SerializeMembershipRules(membershipRules));
		}


		/// <summary>
		/// Returns a collection of business unit members, evaluated at the moment.
		/// </summary>
		/// <returns>A collection of business unit members, see <see cref="IAdmBusinessUnitMembers"/> for details.</returns>
		/// <remarks>
		/// The method returns an object implementing a specialized collection for membership checking.
		/// You can use the method <see cref="IAdmBusinessUnitMembers.Contains(object)"/> to check if a given
		/// object is a member.
		/// The collection is backed by a real collection which contains all members of a business unit, therefore
		/// it requires certain time to calculate it.
		/// </remarks>
		public IAdmBusinessUnitMembers Members()
		{
			return AdmBusinessUnitHelper.GetMembers(this);
		}

		/// <summary>
		/// Returns <see langword="true"/> if the business unit has a given object as a member.
		/// </summary>
		/// <param name="member">The object to look for.</param>
		/// <returns><see langword="true"/> if the business unit has a given object as a member;
		/// otherwise, <see langword="false"/>.</returns>
		public bool IsMember(IAdmTop member)
		{
			return AdmBusinessUnitHelper.IsMember(this, member);
		}

		#endregion


		#region Additional methods

		/// <summary>
		/// Returns membership rules for this business unit.
		/// </summary>
		/// <param name="resolveValueReferencesArg">If <see langword="true"/>, references within returned membership rules will be resolved.</param>
		/// <param name="warningsArg">Receives an array of one or several warnings if <paramref name="resolveValueReferencesArg"/> is <see langword="true"/>.</param>
		/// <returns>
		/// The membership rules.
		/// </returns>
		public IAdmBusinessUnitMembershipRules GetMembershipRulesEx(bool resolveValueReferencesArg, out string[] warningsArg)
		{
			// The warnings stay null unless references are resolved.
			warningsArg = null;
			IAdmBusinessUnitMembershipRules rules = GetMembershipRules();
			if (resolveValueReferencesArg)
			{
				return AdmBusinessUnitHelper.ResolveValueReferences(this, rules, out warningsArg);
			}
			return rules;
		}

		/// <summary>
		/// Returns an array of GUIDs of business unit members.
		/// </summary>
		/// <param name="rulesArg">The membership rules applied to this business unit.</param>
		/// <returns>The array of GUIDs of business unit members.</returns>
		public object[] GetMemberGuids(IAdmBusinessUnitMembershipRules rulesArg)
		{
			ExceptionHelper.ThrowIfNull(rulesArg, "rulesArg");
			// The token is CancellationToken.None, so the member calculation cannot be cancelled
			// and may take time for large units.
			return AdmBusinessUnitHelper.GetMemberListBuilder(this, rulesArg, CancellationToken.None).BuildMemberGuids();
		}

		/// <summary>
		/// Returns column settings for this business unit.
		/// </summary>
		/// <returns>The column settings.</returns>
		public IAdmColumnSettings GetColumnSettings()
		{
			return AdmBusinessUnitHelper.ReadColumnSettings(this);
		}

		/// <summary>
		/// Sets column settings for this business unit.
		/// </summary>
		/// <param name="settingsArg">The column settings.</param>
		public void SetColumnSettings(IAdmColumnSettings settingsArg)
		{
			AdmBusinessUnitHelper.WriteColumnSettings(this, settingsArg);
		}

		/// <summary>
		/// Prepares a search object, using which you can find all business unit members.
		/// </summary>
		/// <returns>
		/// A search object.
		/// </returns>
		/// <remarks>
		/// This method is useful when a client application wants to get the X500 objects of all business unit members.
		/// The best solution is to execute a search against each container which can have members of this business unit.
		/// Therefore this method prepares the search parameters that can be further passed to the <see cref="IAdmContainer.Search(object,object,object,object,object,object)"/>
		/// method or used to create an ADO command which executes the search.
		/// </remarks>
		public object FindMembers()
		{
			SearchParameters searchParams = AdmBusinessUnitHelper.GetFindMembersSearchParams(this, null);

			// The search is built with the caller's client context, so the results reflect that
			// client's permissions and connection.
			return DirectorySearcherBuilder
				.WithParameters(searchParams, ObjectInfo.ClientContext, pipelined: false)
				.Build();
		}

		/// <summary>
		/// Prepares a search object, using which you can find all business unit members.
		/// </summary>
		/// <param name="rulesArg">The membership rules which will be applied to this business unit.</param>
		/// <returns>A search object.</returns>
		public object FindMembers2(IAdmBusinessUnitMembershipRules rulesArg)
		{
			ExceptionHelper.ThrowIfNull(rulesArg, "rulesArg");

			SearchParameters searchParams = AdmBusinessUnitHelper.GetFindMembersSearchParams(this, rulesArg);

			return DirectorySearcherBuilder
				.WithParameters(searchParams, ObjectInfo.ClientContext, pipelined: false)
				.Build();
		}

		/// <summary>
		/// Returns the subcollection of input DNs that correspond to members of this business unit.
		/// </summary>
		/// <param name="dns">The collection of DNs.</param>
		/// <returns>The subcollection of input DNs that correspond to members of this business unit.</returns>
		public ICollection<string> FilterByMembership(ICollection<string> dns)
		{
			// Both a null and an empty DN collection are rejected before membership is computed.
			ExceptionHelper.ThrowIfNullOrEmpty(dns, "dns");
			return AdmBusinessUnitHelper.FilterByMembership(this, dns);
		}

		/// <summary>
		/// Returns <see langword="true"/> if this business unit can contain objects in the specified domain.
		/// </summary>
		/// <param name="domainName">The domain name to check.</param>
		/// <returns><see langword="true"/> if this business unit can contain objects in the specified domain.</returns>
		public bool CanHaveObjectsInDomain(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));
			return AdmBusinessUnitHelper.CanHaveObjectsInDomain(this, domainName);
		}

		#endregion


		/// <summary>
		/// Creates an object of the pipelined class associated with this COM class.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmBusinessUnitPipelined(this);
		}

		/// <summary>
		/// Adds own (custom) property handlers.
		/// </summary>
		/// <param name="handlers">The property handler collection.</param>
		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);
			// The base handlers are added first, then this class's, so the collections keep that
			// order.
			handlers.Add(customPropertyHandlers);
		}


		/// <summary>
		/// Handles the special property <c>adm-BusinessUnitMembersGuid</c>.
		/// </summary>
		private class AdmBusinessUnitMembersGuidPropertyHandler : SingleCustomPropertyHandler
		{
			/// <summary>
			/// adm-BusinessUnitMembersGuid is read only. Its value is computed on read and returned
			/// as octet strings.
			/// </summary>
			public AdmBusinessUnitMembersGuidPropertyHandler()
				: base("adm-BusinessUnitMembersGuid", true, ADSTYPEENUM.ADSTYPE_OCTET_STRING)
			{
			}


			/// <summary>
			/// Should be overridden to provide your own logic for obtaining values of the current property.
			/// </summary>
			/// <param name="context">Current property read context.</param>
			/// <returns>Current property values.</returns>
			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				ExceptionHelper.ThrowIfNull(context, nameof(context));

				// An unbound object has no directory identity to evaluate membership against, so
				// the property reads as absent.
				if (!context.TargetObject.ObjectInfo.Bound)
				{
					return null;
				}

				object[] guids = AdmBusinessUnitHelper
					.GetMemberListBuilder((IAdmBusinessUnit)context.TargetObject)
					.BuildMemberGuids();

				// An empty member list is reported as no values, the same as an absent property,
				// rather than as an empty array.
				if (guids == null || guids.Length == 0)
				{
					return null;
				}

				return guids;
			}
		}
	}
}
