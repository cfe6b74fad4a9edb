/*
 * Describes organizational units by extending the generic object descriptor. It sets the
 * structural class to organizationalUnit and filters fetched objects by objectCategory. It adds
 * address and management properties and their filter criteria. Its factory creates
 * ADOrganizationalUnit instances and accepts only search results whose objectClass includes
 * organizationalUnit.
 */
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;

using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
	internal class ADOrganizationalUnitTypeDescriptor : ADObjectTypeDescriptor
	{
		public override string StructuralObjectClass => "organizationalUnit";
		/// <summary>
		/// Built anew on each access as an equality filter on objectCategory with the value
		/// organizationalUnit.
		/// </summary>
		public override string FetchObjectLdapFilter => FilterBuilder.Create("objectCategory", "organizationalUnit");
		public override List<string> FetchObjectTypes => new List<string>(new string[] {StructuralObjectClass});
		public override Type ADEntityType => typeof (ADOrganizationalUnit);

		/// <summary>
		/// The base runs first, so every generic object property is present. The names added here
		/// differ from the base names, so nothing inherited is replaced. Country uses a processor
		/// that takes no attribute name, while its criterion below maps to "c".
		/// </summary>
		protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
		{
			base.AddProperties(container);
			var city = new ADPropertyDescriptor("City", typeof(string),
				new StringPropertyValueProcessor("l"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[city.PropertyName] = city;
			var country = new ADPropertyDescriptor("Country", typeof(string),
				new CountryPropertyValueProcessor(), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[country.PropertyName] = country;
			var linkedGroupPolicyObjects = new ADPropertyDescriptor("LinkedGroupPolicyObjects", typeof (string),
				new GroupPolicyLinkPropertyValueProcessor("gPLink"), ADPropertyFlags.HasGetter);
			container[linkedGroupPolicyObjects.PropertyName] = linkedGroupPolicyObjects;
			// ManagedBy, ManagedByList and Owners each get the descriptor registered for
			// ADPrincipal, looked up at call time. The cast to ADObjectTypeDescriptor holds
			// because ADPrincipalTypeDescriptor derives from it.
			var managedBy = new ADPropertyDescriptor("ManagedBy", typeof(string),
				new DNPropertyValueProcessor("managedBy", (ADObjectTypeDescriptor) ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADPrincipal))),
				ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[managedBy.PropertyName] = managedBy;
			var managedByList = new ADPropertyDescriptor("ManagedByList", typeof(string),
				new DNPropertyValueProcessor("adm-ManagedByList", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[managedByList.PropertyName] = managedByList;
			var postalCode = new ADPropertyDescriptor("PostalCode", typeof(string),
				new StringPropertyValueProcessor("postalCode"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[postalCode.PropertyName] = postalCode;
			var state = new ADPropertyDescriptor("State", typeof(string),
				new StringPropertyValueProcessor("st"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[state.PropertyName] = state;
			var streetAddress = new ADPropertyDescriptor("StreetAddress", typeof(string),
				new StringPropertyValueProcessor("street"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[streetAddress.PropertyName] = streetAddress;
			var owners = new ADPropertyDescriptor("Owners", typeof(string),
				new DNPropertyValueProcessor("adm-Owners", (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADPrincipal))), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[owners.PropertyName] = owners;
		}

		protected override ADEntityFactory CreateObjectFactory() => new ADOrganizationalUnitFactory(this);

		/// <summary>
		/// Base criteria come first; the LDAP names here mirror the attributes the properties above
		/// read, with Country mapped to "c".
		/// </summary>
		protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
		{
			base.AddCriteriaItemAdjustments(container);
			container["City"] = new SimpleCriteriaItemAdjustment("l");
			container["Country"] = new SimpleCriteriaItemAdjustment("c");
			container["LinkedGroupPolicyObjects"] = new SimpleCriteriaItemAdjustment("gPLink");
			container["ManagedBy"] = new SimpleCriteriaItemAdjustment("managedBy");
			container["ManagedByList"] = new SimpleCriteriaItemAdjustment("adm-ManagedByList");
			container["PostalCode"] = new SimpleCriteriaItemAdjustment("postalCode");
			container["State"] = new SimpleCriteriaItemAdjustment("st");
			container["StreetAddress"] = new SimpleCriteriaItemAdjustment("street");
			container["Owners"] = new SimpleCriteriaItemAdjustment("adm-Owners");
		}

		private class ADOrganizationalUnitFactory : ADObjectFactory
		{
			public ADOrganizationalUnitFactory(ADObjectTypeDescriptor typeDescriptor) : base(typeDescriptor)
			{
			}

			public override ADEntity CreateInstance(AdsPath adsPath) => new ADOrganizationalUnit(adsPath);

			/// <summary>
			/// Base is not called, so the accepted set holds only organizationalUnit. A result
			/// whose objectClass values are just top fails validation with this factory.
			/// </summary>
			protected override void AddAppropriateObjectTypes(HashSet<string> container)
			{
				container.Add("organizationalUnit");
			}
		}
	}
}
