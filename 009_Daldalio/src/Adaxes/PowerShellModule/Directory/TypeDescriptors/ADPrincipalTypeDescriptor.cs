/*
 * Describes security principals (groups, users and computers) on top of the generic object
 * descriptor. It appends SID and sAMAccountName identity resolvers, principal properties and their
 * criteria. Its factory accepts a result when any objectClass value is group, user or computer.
 * StructuralObjectClass and FetchObjectLdapFilter are not overridden, so it inherits "top" and the
 * null filter.
 */
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
	internal class ADPrincipalTypeDescriptor : ADObjectTypeDescriptor
	{
		public override Type ADEntityType => typeof (ADPrincipal);

		/// <summary>
		/// The final order is GUID, ADObject, DN, SID, SamAccountName, because the base entries are
		/// added before these two.
		/// </summary>
		protected override void AddIdentityResolvers(IList<IdentityResolver> container)
		{
			base.AddIdentityResolvers(container);
			container.Add(new SidIdentityResolver());

			// Created through a virtual method so a subclass can supply its own resolver while
			// keeping it in last place.
			var samAccountNameIdentityResolver = CreateSamAccountNameIdentityResolver();
			container.Add(samAccountNameIdentityResolver);
		}

		protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
		{
			base.AddProperties(container);

			var samAccountName = new ADPropertyDescriptor("SamAccountName", typeof(string),
				new StringPropertyValueProcessor("sAMAccountName"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[samAccountName.PropertyName] = samAccountName;
			var sid = new ADPropertyDescriptor("SID", typeof(SecurityIdentifier),
				new SidPropertyValueProcessor("objectSid"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[sid.PropertyName] = sid;
			// SIDHistory uses the same processor type as SID but lacks LoadByDefault, unlike
			// SamAccountName and SID.
			var historyOfSid = new ADPropertyDescriptor("SIDHistory", typeof(SecurityIdentifier),
				new SidPropertyValueProcessor("SIDHistory"), ADPropertyFlags.HasGetter);
			container[historyOfSid.PropertyName] = historyOfSid;
			var homePage = new ADPropertyDescriptor("HomePage", typeof(string),
				new StringPropertyValueProcessor("wWWHomePage"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[homePage.PropertyName] = homePage;
			// MemberOf is read as plain strings with only a getter, unlike ManagedBy on
			// organizational units, which uses a DN processor.
			var memberOf = new ADPropertyDescriptor("MemberOf", typeof(string),
				new StringPropertyValueProcessor("memberOf"), ADPropertyFlags.HasGetter);
			container[memberOf.PropertyName] = memberOf;
		}

		protected override ADEntityFactory CreateObjectFactory() => new ADPrincipalFactory(this);

		protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
		{
			base.AddCriteriaItemAdjustments(container);
			container["SamAccountName"] = new SimpleCriteriaItemAdjustment("sAMAccountName");
			container["SID"] = new SimpleCriteriaItemAdjustment("objectSid");
			container["SIDHistory"] = new SimpleCriteriaItemAdjustment("SIDHistory");
			container["HomePage"] = new SimpleCriteriaItemAdjustment("wWWHomePage");
			container["MemberOf"] = new SimpleCriteriaItemAdjustment("memberOf");
		}

		protected virtual SamAccountNameIdentityResolver CreateSamAccountNameIdentityResolver()
		{
			return new SamAccountNameIdentityResolver();
		}

		protected class ADPrincipalFactory : ADObjectFactory
		{
			public ADPrincipalFactory(ADObjectTypeDescriptor typeDescriptor) : base(typeDescriptor)
			{
			}

			public override ADEntity CreateInstance(Daldalio.Adaxes.Adsi.AdsPath adsPath) => new ADPrincipal(adsPath);

			/// <summary>
			/// Base is not called, so "top" alone is rejected. An objectClass list of top, group
			/// passes on group.
			/// </summary>
			protected override void AddAppropriateObjectTypes(HashSet<string> container)
			{
				container.Add("group");
				container.Add("user");
				container.Add("computer");
			}
		}
	}
}
