/*
 * Describes the generic directory object type: it maps friendly property names to LDAP attributes
 * through value processors and flags, registers identity resolvers, maps filter criteria names to
 * LDAP attribute names, and supplies a factory that builds ADObject instances. The factory checks
 * a search result's objectClass values against a lazily built, case-insensitive set before an
 * instance is accepted. Subclasses override the Add* hooks, call the base version first and then
 * add their own entries, and replace the set of accepted classes through
 * AddAppropriateObjectTypes.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.ValueProcessors;
using Daldalio.Adaxes.PowerShellModule.Resources;

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors
{
	internal class ADObjectTypeDescriptor : ADEntityTypeDescriptor
	{
		/// <summary>
		/// Null here means this generic type defines no extra LDAP filter of its own; subclasses
		/// such as the organizational unit descriptor return a real filter.
		/// </summary>
		public override string FetchObjectLdapFilter => null;
		/// <summary>
		/// A new list is built on each access and reads the virtual StructuralObjectClass, so a
		/// subclass that overrides only StructuralObjectClass still gets its own class here.
		/// </summary>
		public override List<string> FetchObjectTypes => new List<string>(new string[] {StructuralObjectClass});
		public override string StructuralObjectClass => "top";
		public override Type ADEntityType => typeof (ADObject);

		/// <summary>
		/// Resolvers are added in the order GUID, ADObject, DN; subclasses call this base first and
		/// append, so these three always lead the list.
		/// </summary>
		protected override void AddIdentityResolvers(IList<IdentityResolver> container)
		{
			container.Add(new GuidIdentityResolver());
			container.Add(new ADObjectIdentityResolver());
			container.Add(new DNIdentityResolver());
		}

		/// <summary>
		/// Entries are stored with the indexer keyed by PropertyName, so a later entry with the
		/// same name replaces an earlier one instead of throwing. Only DistinguishedName,
		/// ObjectClass, Name and ObjectGUID carry LoadByDefault, and only Description, DisplayName
		/// and ProtectedFromAccidentalDeletion carry HasSetter.
		/// </summary>
		protected override void AddProperties(IDictionary<string, ADPropertyDescriptor> container)
		{
			var dn = new ADPropertyDescriptor("DistinguishedName", typeof(string),
				new StringPropertyValueProcessor("distinguishedName"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[dn.PropertyName] = dn;
			var oc = new ADPropertyDescriptor("ObjectClass", typeof(string),
				new ObjectClassValueProcessor(), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[oc.PropertyName] = oc;
			var cn = new ADPropertyDescriptor("CN", typeof(string),
				new StringPropertyValueProcessor("cn"), ADPropertyFlags.HasGetter);
			container[cn.PropertyName] = cn;
			// Created and Modified read createTimeStamp and modifyTimeStamp, which are separate
			// attributes from whenCreated and whenChanged used further down.
			var created = new ADPropertyDescriptor("Created", typeof(DateTime),
				new DateTimePropertyValueProcessor(DateTimeSyntax.GeneralizedTime, "createTimeStamp"), ADPropertyFlags.HasGetter);
			container[created.PropertyName] = created;
			var description = new ADPropertyDescriptor("Description", typeof(string),
				new StringPropertyValueProcessor("description"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[description.PropertyName] = description;
			var lastKnownParent = new ADPropertyDescriptor("LastKnownParent", typeof(string),
				new StringPropertyValueProcessor("lastKnownParent"), ADPropertyFlags.HasGetter);
			container[lastKnownParent.PropertyName] = lastKnownParent;
			var displayName = new ADPropertyDescriptor("DisplayName", typeof(string),
				new StringPropertyValueProcessor("displayName"), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[displayName.PropertyName] = displayName;
			var modified = new ADPropertyDescriptor("Modified", typeof(DateTime),
				new DateTimePropertyValueProcessor(DateTimeSyntax.GeneralizedTime, "modifyTimeStamp"), ADPropertyFlags.HasGetter);
			container[modified.PropertyName] = modified;
			var objectCategory = new ADPropertyDescriptor("ObjectCategory", typeof(string),
				new StringPropertyValueProcessor("objectCategory"), ADPropertyFlags.HasGetter);
			container[objectCategory.PropertyName] = objectCategory;
			var name = new ADPropertyDescriptor("Name", typeof(string),
				new StringPropertyValueProcessor("name"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[name.PropertyName] = name;
			// The nullable Guid type lets the property be empty when objectGuid is absent.
			var guid = new ADPropertyDescriptor("ObjectGUID", typeof(Guid?),
				new GuidValueProcessor("objectGuid"), ADPropertyFlags.LoadByDefault | ADPropertyFlags.HasGetter);
			container[guid.PropertyName] = guid;
			var deleted = new ADPropertyDescriptor("Deleted", typeof(bool),
				new BooleanPropertyValueProcessor("isDeleted"), ADPropertyFlags.HasGetter);
			container[deleted.PropertyName] = deleted;
			var protectionStatus = new ADPropertyDescriptor("ProtectedFromAccidentalDeletion", typeof(bool),
				new ProtectedFromAccidentalDeletionPropertyValueProcessor(), ADPropertyFlags.HasGetter | ADPropertyFlags.HasSetter);
			container[protectionStatus.PropertyName] = protectionStatus;
			// The value is read as an Int32 from adm-DirectoryType but the property is exposed
			// with the DirectoryType enum type.
			var directoryType = new ADPropertyDescriptor("DirectoryType", typeof(Daldalio.Adaxes.Directory.DirectoryType),
				new Int32PropertyValueProcessor("adm-DirectoryType"), ADPropertyFlags.HasGetter);
			container[directoryType.PropertyName] = directoryType;
			var adsPath = new ADPropertyDescriptor("AdsPath", typeof(string), new AdspathPropertyValueProcessor(),
				ADPropertyFlags.HasGetter);
			container[adsPath.PropertyName] = adsPath;

			var whenChanged = new ADPropertyDescriptor("WhenChanged", typeof(DateTime),
				new DateTimePropertyValueProcessor(DateTimeSyntax.GeneralizedTime, "whenChanged"), ADPropertyFlags.HasGetter);
			container[whenChanged.PropertyName] = whenChanged;

			var whenCreated = new ADPropertyDescriptor("WhenCreated", typeof(DateTime),
				new DateTimePropertyValueProcessor(DateTimeSyntax.GeneralizedTime, "whenCreated"), ADPropertyFlags.HasGetter);
			container[whenCreated.PropertyName] = whenCreated;
		}

		protected override ADEntityFactory CreateObjectFactory() => new ADObjectFactory(this);

		/// <summary>
		/// Criteria keys match the property names above, with a few differences:
		/// ProtectedFromAccidentalDeletion filters on adm-ProtectedFromDeletion, AdsPath gets
		/// ErrorNotSupportCriteriaItemAdjustment instead of a simple mapping, and DirectoryType has
		/// no entry.
		/// </summary>
		protected override void AddCriteriaItemAdjustments(IDictionary<string, BaseSimpleCriteriaItemAdjustment> container)
		{
			container["DistinguishedName"] = new SimpleCriteriaItemAdjustment("distinguishedName");
			container["ObjectClass"] = new SimpleCriteriaItemAdjustment("objectClass");
			container["CN"] = new SimpleCriteriaItemAdjustment("cn");
			container["Created"] = new SimpleCriteriaItemAdjustment("createTimeStamp");
			container["Description"] = new SimpleCriteriaItemAdjustment("description");
			container["LastKnownParent"] = new SimpleCriteriaItemAdjustment("lastKnownParent");
			container["DisplayName"] = new SimpleCriteriaItemAdjustment("displayName");
			container["Modified"] = new SimpleCriteriaItemAdjustment("modifyTimeStamp");
			container["ObjectCategory"] = new SimpleCriteriaItemAdjustment("objectCategory");
			container["Name"] = new SimpleCriteriaItemAdjustment("name");
			container["ObjectGUID"] = new SimpleCriteriaItemAdjustment("objectGuid");
			container["Deleted"] = new SimpleCriteriaItemAdjustment("isDeleted");
			container["ProtectedFromAccidentalDeletion"] = new SimpleCriteriaItemAdjustment("adm-ProtectedFromDeletion");
			container["AdsPath"] = new ErrorNotSupportCriteriaItemAdjustment("adspath");
			container["WhenChanged"] = new SimpleCriteriaItemAdjustment("whenChanged");
			container["WhenCreated"] = new SimpleCriteriaItemAdjustment("whenCreated");
		}

		protected class ADObjectFactory : ADEntityFactory
		{
			public ADObjectFactory(ADObjectTypeDescriptor typeDescriptor) : base(typeDescriptor)
			{
			}

			/// <summary>
			/// Builds the set once on first use. If two threads race, each fills its own set, but
			/// CompareExchange publishes only the first, and both return the field, so every caller
			/// sees the same instance.
			/// </summary>
			private HashSet<string> AppropriateObjectTypes
			{
				get
				{
					if (appropriateObjectTypes == null)
					{
						// Ordinal ignore-case comparison means an objectClass value of "User"
						// matches "user".
						var tempValue = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
						AddAppropriateObjectTypes(tempValue);
						System.Threading.Interlocked.CompareExchange(ref appropriateObjectTypes, tempValue, null);
					}

					return this.appropriateObjectTypes;
				}
			}

			public override ADEntity CreateInstance(AdsPath adsPath) => new ADObject(adsPath);

			/// <summary>
			/// The base accepts "top"; the overrides shown do not call base, so their sets hold
			/// only their own classes and no longer accept "top".
			/// </summary>
			protected virtual void AddAppropriateObjectTypes(HashSet<string> container)
			{
				container.Add("top");
			}

			/// <summary>
			/// One matching objectClass value is enough. For values top, person, user: this factory
			/// accepts on "top", the principal factory accepts on "user", and the organizational
			/// unit factory throws the incorrect-template error.
			/// </summary>
			protected override void ValidateSearchResult(AdmSearchResult searchResult)
			{
				if (searchResult.Properties.Contains("objectClass"))
				{
					foreach (var o in searchResult.Properties["objectClass"].Values)
					{
						if (AppropriateObjectTypes.Contains((string) o))
						{
							return;
						}
					}

					// For example - cannot create ADPrincipal, because the templte is ADOrganizationalUnit 
					throw new InvalidSearchResultException(string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorCreateADObjectTypeIncorrectTemplate, TypeDescriptor.ADEntityType.FullName, searchResult.AdsPath.DN));
				}

				// Reached only when the result has no objectClass attribute at all, which raises a
				// different message naming the missing attribute.
				throw new InvalidSearchResultException(string.Format(CultureInfo.CurrentCulture,
					Strings.ErrorCreateADObjectUnavailableObjectClassTemplate, TypeDescriptor.ADEntityType.FullName, "objectClass", searchResult.AdsPath.DN));
			}

			/// <summary>
			/// Stays null until AppropriateObjectTypes is first read.
			/// </summary>
			private HashSet<string> appropriateObjectTypes;
		}
	}
}
