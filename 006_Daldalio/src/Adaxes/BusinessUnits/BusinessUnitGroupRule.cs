/*
 * Defines a business unit membership rule whose members are the members of one group, either
 * direct members only or nested ones as well. The group is known by a GUID, a DN template or a
 * cached bound object. The setters of Group, GroupDnTemplate and GroupGuid clear the other two,
 * while the getters of Group and GroupGuid bind lazily and cache what they resolve. GroupExists
 * guards each membership call, so a missing, unreachable or non-group target yields no members
 * instead of an error. The membership work itself is delegated to the group's member query
 * interface. The group identity and the direct-only flag are persisted as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Xml;

namespace Daldalio.Adaxes.BusinessUnits
{
	[ComVisible(true)]
	public class BusinessUnitGroupRule : MembershipRuleBase, IAdmBusinessUnitGroupRule
	{
		#region Constants

		private const string attrIncludeDirectMembersOnly = "includeDirectMembersOnly";
		private const string attrGroupGuid = "groupGuid";
		private const string attrGroupDnTemplate = "groupDnTemplate";

		private const string currentVersion = "2.0";
		
		#endregion

		#region Member Variables

		private bool includeDirectMembersOnly;
		private Guid groupGuid;
		/// <summary>
		/// DN template, which may hold value references that ResolveValueReferences replaces.
		/// </summary>
		private string groupDnTemplate;
		private IAdmTop group;
		
		#endregion
		
		#region Constructor

		public BusinessUnitGroupRule()
		{
		}

		public BusinessUnitGroupRule(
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
				return ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP;
			}
		}
		
		#endregion

		#region IAdmBusinessUnitGroupRule Members

		public bool IncludeDirectMembersOnly
		{
			get
			{
				return includeDirectMembersOnly;
			}
			set
			{
				includeDirectMembersOnly = value;
			}
		}

		public IAdmGroup Group
		{
			get
			{
				// Binds from the GUID or the template on first read; the result stays cached until
				// an identifier setter clears it.
				if (group == null)
					group = BindToObject(groupGuid, groupDnTemplate);
				
				if (group == null)
					return null;

				// A bound object that is not a group raises InvalidCastException, which
				// GroupExists turns into false.
				var result = group as IAdmGroup;
				if (result == null)
					throw new InvalidCastException(
						String.Format(CultureInfo.CurrentCulture,
							Strings.ErrorInvalidCastTemplate, group.GetType(), typeof(IAdmGroup)));

				return result;
			}
			set
			{
				groupGuid = Guid.Empty;
				groupDnTemplate = String.Empty;

				// Stored in the form that matches this rule's pipelined mode.
				group = (IAdmTop) AdsiHelper.GetPipelined(value, Pipelined);
			}
		}

		public string GroupDnTemplate
		{
			get
			{
				return groupDnTemplate;
			}
			set
			{
				groupDnTemplate = value;
				// Setting an empty template keeps the GUID and the cached group, so it does not
				// erase the current group.
				if (!String.IsNullOrEmpty(groupDnTemplate))
				{
					group = null;
					groupGuid = Guid.Empty;
				}
			}
		}

		#endregion

		#region GroupPath member

		public string GroupPath
		{
			get
			{
				// Reading this may bind the group through GroupGuid to learn its GUID.
				if (GroupGuid == Guid.Empty)
					return null;
				return new AdsPath(GroupGuid).ToString();
			}
			set
			{
				AdsPath path = new AdsPath(value);
				// A GUID path is taken as is. Any other path is bound without a client context
				// only to read the object's GUID, and only that GUID is kept.
				if (path.PathType == AdsPathType.Guid)
					GroupGuid = path.Guid;
				else
				{
					IAdmObject group = AdmObjectBinder.BindToObject(path, null, false, null);
					GroupGuid = group.ObjectInfo.ObjectGuid;
				}
			}
		}
		
		#endregion

		#region IAdmBusinessUnitMembershipRule members

		public override bool IsObjectAffected(IAdmTop obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			if (!GroupExists())
				return false;
			
			try
			{
				IAdmObject admObj = (IAdmObject) AdsiHelper.GetPipelined(obj, false);

				// Checks the object's list of group GUIDs, either direct only or including
				// nesting, for this group's GUID.
				string groupAttr = IncludeDirectMembersOnly ? "adm-DirectMemberOfGuid" : "adm-MemberOfGuid";

				byte[][] groupsOfObj = AdsiHelper.GetAttributeValues<byte[]>(admObj, groupAttr, false);
				// An object with no such values belongs to no group.
				if (groupsOfObj == null)
					return false;

				foreach (byte[] group in groupsOfObj)
				{
					Guid guid = new Guid(group);
					if (GroupGuid.Equals(guid))
						return true;
				}
			}
			catch (Adsi.Exceptions.DirectoryObjectNotFoundException)
			{
				// we should return false if some of selected group members are inaccessible
			}

			return false;
		}

		public override ICollection<string> FilterByMembership(ICollection<string> dns)
		{
			if (dns == null)
			{
				throw new ArgumentNullException("dns");
			}

			// A missing group gives an empty result rather than an exception.
			if (!GroupExists())
				return new List<string>();
			
			var group = (IDirectoryGroupMemberQueries)AdsiHelper.GetPipelined(this.Group, false);
			return group.FilterByMembership(dns, IncludeDirectMembersOnly);
		}

		public override bool CanHaveObjectsInDomain(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");
						
			if (!GroupExists())
				return false;

			var group = (IDirectoryGroupMemberQueries)AdsiHelper.GetPipelined(this.Group, false);
			return group.CanHaveMembersInDomain(domainName);
		}

		public override void IncludeMembers(IAdmBusinessUnitMemberListBuilder builder, BusinessUnitIncludeMembersOptions options, CancellationToken cancellationToken)
		{
			if (builder == null)
			{
				throw new ArgumentNullException("builder");
			}

			// A rule with no identifier at all throws. A configured group that cannot be found
			// just adds nothing.
			if (groupGuid == Guid.Empty
				&& String.IsNullOrEmpty(GroupDnTemplate)
				&& group == null
			)
			{
				throw new InvalidOperationException();
			}

			if (!GroupExists())
				return;

			cancellationToken.ThrowIfCancellationRequested();
			IDictionary<Guid, AdsPath> members =
				((IDirectoryGroupMemberQueries)AdsiHelper.GetPipelined(this.Group, false))
					.GetMembers(IncludeDirectMembersOnly, true, true, cancellationToken);

			BusinessUnitMemberListBuilder advBuilder = builder as BusinessUnitMemberListBuilder;
			foreach (var member in members)
			{
				cancellationToken.ThrowIfCancellationRequested();
				if (Exclude)
				{
					// Exclude rules remove each member unless the options ask to treat them as
					// include rules; null options count as not asking.
					if (options?.TreatExcludeRulesAsInclude != true)
					{
						builder.Exclude(member.Key.ToByteArray());
						continue;
					}
				}

				// The concrete builder takes the AdsPath directly. Other builders get its string
				// form, or null when no path was returned.
				if (advBuilder != null)
					advBuilder.IncludeWithAdsPath(member.Key.ToByteArray(), member.Value);
				else
					builder.Include(member.Key.ToByteArray(), member.Value == null ? null : member.Value.ToString());
			}
		}

		public override IAdmBusinessUnitMembershipRule ResolveValueReferences(out string[] warningsArg)
		{
			warningsArg = null;

			// The work is done on a copy, so this rule keeps its unresolved template.
			BusinessUnitGroupRule result = (BusinessUnitGroupRule) MemberwiseClone(false);

			if (!String.IsNullOrEmpty(GroupDnTemplate))
			{
				List<string> warnings = new List<string>();
				// Setting the template on the copy also clears the copy's cached group and GUID,
				// so the copy binds from the resolved DN.
				result.GroupDnTemplate = ResolveDnValueReferences(GroupDnTemplate, warnings);
				// Warnings stay null when resolution produced none.
				if (warnings.Count > 0)
					warningsArg = warnings.ToArray();
			}

			return result;
		}
		
		#endregion

		#region ReadXml

		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			
			// Attributes of the current element are read before base.ReadXml processes the rest.
			IncludeDirectMembersOnly = XmlSerializationHelper.ReadBoolAttribute(reader, attrIncludeDirectMembersOnly, null, true);
			string groupDnTemplateArg = XmlSerializationHelper.ReadStringAttribute(reader, attrGroupDnTemplate, null, false);
			// A non-empty template wins. Otherwise the GUID attribute is used, and assigning it
			// clears any template.
			if (!String.IsNullOrEmpty(groupDnTemplateArg))
				GroupDnTemplate = groupDnTemplateArg;
			else
				GroupGuid = XmlSerializationHelper.ReadGuidAttribute(reader, attrGroupGuid, null, true);	
			
			base.ReadXml(reader);
		}

		#endregion

		#region WriteXml

		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);
			XmlSerializationHelper.WriteBoolAttribute(writer, attrIncludeDirectMembersOnly, null, IncludeDirectMembersOnly);

			// The GUID attribute is always written. With a template it holds Guid.Empty, which
			// ReadXml ignores because it checks the template first.
			Guid path = Guid.Empty;
			if (!String.IsNullOrEmpty(GroupDnTemplate))
				writer.WriteAttributeString(attrGroupDnTemplate, null, GroupDnTemplate);
			else
				path = GroupGuid;
			XmlSerializationHelper.WriteGuidAttribute(writer, attrGroupGuid, null, path);
			
			base.WriteXml(writer);
		}
		#endregion

		internal Guid GroupGuid
		{
			get
			{
				// Resolves and caches the GUID from the cached group, first binding from the
				// template if needed. With neither a group nor a template, Guid.Empty is returned.
				if (groupGuid == Guid.Empty)
				{
					if (group == null && !String.IsNullOrEmpty(GroupDnTemplate))
					{
						group = BindToObject(Guid.Empty, GroupDnTemplate);
					}

					if (group != null)
					{
						IAdmObject groupObj = (IAdmObject) AdsiHelper.GetPipelined(group, false);
						groupGuid = groupObj.ObjectInfo.ObjectGuid;
					}
				}
				return groupGuid;
			}
			set
			{
				// Clears the template to null, whereas the Group setter uses an empty string.
				group = null;
				groupDnTemplate = null;
				groupGuid = value;
			}
		}

		/// <summary>
		/// A cached object counts as existing without any rebind when it is a group; when nothing
		/// is cached, binding errors, bad DNs and non-group objects all give false.
		/// </summary>
		private bool GroupExists()
		{
			if (group != null)
				return group is IAdmGroup;

			try
			{
				return Group != null;
			}
			catch (COMException ex)
			{
				// The listed COM error codes mean the group cannot be bound and count as not
				// existing; any other COM error propagates.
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
			catch (Ldap.InvalidDNException)
			{
				return false;
			}
			catch (InvalidCastException)
			{
				return false;
			}
		}
	}
}
