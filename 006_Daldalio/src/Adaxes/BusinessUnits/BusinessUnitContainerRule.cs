/*
 * Defines a business unit membership rule that selects objects by where they sit under one
 * directory container, optionally limited to given object types. The container can be given as a
 * path, a DN template or a bound object. The BaseObjectPath override and the Container setter each
 * clear the other sources so that only one stays in effect, and Container binds lazily from the
 * path. Membership is answered three ways: GetCriteriaForSearch builds search criteria,
 * IsObjectAffected tests one object for descent, and FilterByMembershipCore compares DNs when the
 * base path is a DN. ReadXml and WriteXml persist the object types after the base rule data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
	[ComVisible(true)]
	public class BusinessUnitContainerRule : BusinessUnitQueryRule, IAdmBusinessUnitContainerRule
	{
		#region Constants

		private const string tagObjectType = "objectType";
		private const string currentVersion = "1.0";

		#endregion

		#region Member Variables

		/// <summary>
		/// Cached bound container. The Container getter fills it from BaseObjectPath, or it is set
		/// directly, and it is reset whenever a new path is assigned.
		/// </summary>
		private IADsContainer container;
		/// <summary>
		/// Object type names. Null or empty means GetCriteriaForSearch adds no type filter.
		/// </summary>
		private string[] objectTypes;

		#endregion
		
		#region Constructor

		public BusinessUnitContainerRule()
		{
		}

		public BusinessUnitContainerRule(
			IAdmObject objectToResolveValueReferences,
			IAdmBusinessUnitMembershipRules parentList,
			ClientContext clientContext,
			bool pipelined
		) : base(objectToResolveValueReferences, parentList, clientContext, pipelined)
		{
		}

		#endregion

		#region Implement BaseRule

		public override ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM Type
		{
			get
			{
				return ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER;
			}
		}
		
		#endregion

		#region IADmBusinessUnitContainerRule Members

		public IADsContainer Container	
		{
			get
			{
				// Binding is done once per path. An empty path leaves the result null instead of
				// throwing.
				if (container == null)
				{
					string path = BaseObjectPath;
					if (!String.IsNullOrEmpty(path))
					{
						container = (IADsContainer)AdmObjectBinder.BindToObject(path, this.ClientContext, Pipelined, null);
					}
				}

				return container;					
			}
			set
			{
				// Path and template are cleared through the base setter so the new object becomes
				// the only source, and BaseObjectPath then reports that object's ADsPath.
				base.BaseObjectPath = null;
				ContainerDnTemplate = String.Empty;
				container = value;
			}
		}

		public string ContainerDnTemplate
		{
			get
			{
				return BaseObjectDnTemplate;
			}
			set
			{
				BaseObjectDnTemplate = value;
			}
		}
		
		public string ContainerPath
		{
			get
			{
				return BaseObjectPath;
			}
			set
			{
				BaseObjectPath = value;
			}
		}

		public string[] ObjectTypes
		{
			get
			{
				return objectTypes;
			}
			set
			{
				objectTypes = value;
			}
		}
		
		#endregion

		#region BaseObjectPath member

		public override string BaseObjectPath
		{
			get
			{
				// When only a bound object was given, its ADsPath is copied into the base path and
				// reused by later reads.
				if (String.IsNullOrEmpty(base.BaseObjectPath) && (container != null))
					base.BaseObjectPath = ((IADs)container).ADsPath;
				return base.BaseObjectPath;
			}
			set
			{
				// Assigning a path drops the template and the cached object, so Container rebinds
				// from the new path on its next read.
				BaseObjectDnTemplate = String.Empty;
				container = null;
				
				base.BaseObjectPath = value;
			}
		}

		#endregion

		#region IAdmBusinessUnitQueryRule members

		public override Criteria GetCriteriaForSearch()
		{
			SimpleCriteriaItem scope = null;
			// Only subtree scope adds the GUID term, which keeps the container itself out of the
			// results while its descendants still match.
			if (Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
			{
				// searching for groups in scope containing container GUID is extremely slow and not necessary
				// because container can directly have only object inside, not the groups of objects
				try
				{
					IADs container = (IADs)Container;
					// With no container path at all, the rule matches nothing.
					if (container == null)
						return Criteria.CreateVoid();
					byte[] containerGuid = (byte[])container.Get("objectGuid");

					scope = new SimpleCriteriaItem();
					scope.SetProperty("objectGuid").
						SetComparisonOperator("ne").
						AddValue(containerGuid);
				}
				catch (Exception)
				{
					// the rule is invalid so we don't care about it
					// and will return generic criteria
				}
			}

			CompoundCriteriaItem item = new CompoundCriteriaItem();
			item.SetLogicalOperator(LogicalOperator.And);
			if (scope != null)
				item.Add(scope);

			// Example: types {"user","group"} add one term matching adm-SearchAttrObjectType equal
			// to either value, ANDed with the GUID term if one was added.
			if (!Utils.CollectionExtensions.IsNullOrEmpty(objectTypes))
			{
				item.Add(new SimpleCriteriaItem()
					.SetProperty("adm-SearchAttrObjectType")
					.SetComparisonOperator("eq")
					.SetValueLogicalOperator(LogicalOperator.Or)
					.AddValues(objectTypes)
					);
			}

			Criteria criteria = new Criteria().AddType("*", item);
			return criteria;
		}

		public override bool IsObjectAffected(IAdmTop obj)
		{
			ExceptionHelper.ThrowIfNull(obj, "obj");
			
			IAdmObject containerObj;
			try
			{
				// Binding failures with the listed COM error codes mean the container cannot be
				// reached, so no object counts as affected; any other COM error propagates.
				containerObj = (IAdmObject) this.Container;
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode == ComHresult.FromWin32(8240) ||
				    ex.ErrorCode == ComHresult.FromWin32(8242) ||
				    ex.ErrorCode == ComHresult.FromWin32(8207) ||
				    ex.ErrorCode == ComHresult.FromWin32(8250) ||
				    ex.ErrorCode == -2147463167)
				{
					return false;
				}
				else
					throw;
			}

			if (containerObj == null)
				return false;

			// The descendant test uses the container's GUID together with the rule's scope.
			return AdsiHelper.IsObjectDescendant(containerObj.ObjectInfo.ObjectGuid.ToByteArray(), (IAdmObject) obj, Scope);
		}

		#endregion

		#region Implement MemberListBuilderBase

		protected override ICollection<string> FilterByMembershipCore(ICollection<string> dns, AdsPath baseObjectPath, Criteria searchCriteria)
		{
			if (dns == null)
			{
				throw new ArgumentNullException("dns");
			}

			if (baseObjectPath != null && baseObjectPath.PathType == AdsPathType.DN)
			{
				// perform the "special" fast check when BaseObjectPath is specified by DN
				DN containerDn = new DN(baseObjectPath.DN);
				// Example: for container OU=Sales,DC=x with one-level scope, CN=A,OU=Sales,DC=x is
				// kept but CN=B,OU=East,OU=Sales,DC=x is not; subtree scope would keep both. Input
				// order is preserved, and DNs that fail to parse are dropped.
				var filteredDns = new List<string>();
				foreach (string dn in dns)
				{
					DN objectDN;
					try
					{
						objectDN = new DN(dn);
					}
					catch (Exception)
					{
						// invalid passed DN, skip it
						continue;
					}

					bool match;
					switch (Scope)
					{
						case ADS_SCOPEENUM.ADS_SCOPE_BASE:
							match = objectDN.Equals(containerDn);
							break;
							
						case ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL:
							match = objectDN.Parent.Equals(containerDn);
							break;

						case ADS_SCOPEENUM.ADS_SCOPE_SUBTREE:
							match = objectDN.IsDescendantOf(containerDn);
							break;
						
						// Unrecognized scopes match nothing.
						default:
							match = false;
							break;
					}

					if (match)
					{
						filteredDns.Add(dn);
					}
				}

				return filteredDns;
			}
			else
			{
				// fallback to the searching when BaseObjectPath is specified by path, e.g. "ActiveDirectoryDomain=TestDomain,DC=TestDomain"
				return base.FilterByMembershipCore(dns, baseObjectPath, searchCriteria);
			}
		}

		#endregion

		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			
			base.ReadXml(reader);

			List<string> objectTypesArg = null;
			// Reads the consecutive objectType elements that follow the base content; the first
			// element that does not match ends the loop.
			while (reader.IsStartElement(tagObjectType, Constants.AdaxesPersistenceNamespace))
			{
				string objectType = reader.ReadString();
				if (objectTypesArg == null)
					objectTypesArg = new List<string>();  
				objectTypesArg.Add(objectType);
				reader.ReadEndElement();
			}

			// If no element was read, any earlier ObjectTypes value is kept rather than cleared.
			if (objectTypesArg != null)
				objectTypes = objectTypesArg.ToArray();
		}

		public override void WriteXml(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, "writer");
			
			// Write required version attribute.
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			// Type elements are written after the inner content, where ReadXml looks for them
			// after its base content.
			WriteXmlInner(writer);
			
			if (objectTypes != null)
				foreach (string objectType in objectTypes)
					writer.WriteElementString(tagObjectType, Constants.AdaxesPersistenceNamespace, objectType);
		}
	}
}
