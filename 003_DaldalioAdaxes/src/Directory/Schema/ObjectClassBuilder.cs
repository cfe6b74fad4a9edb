namespace Daldalio.Adaxes.Directory.Schema {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// <para>Provides helper methods to create, modify and obtain information about an instance of directory schema
	/// object class on server side.
	/// </para>
	/// <para>The class is the in-work, modifiable variant of the immutable <see cref="ObjectClass"/> class that
	/// represents the directory schema object class on client side.
	/// </para>
	/// <para>When finishing all changes, you must obtain the resulting <see cref="ObjectClass"/> variant, calling
	/// the <see cref="Build"/> method.</para>
	/// </summary>
	public class ObjectClassBuilder : DirectorySchemaItemBuilder {
		/// <summary>
		/// Keys match without regard to case, so "User" and "user" both find the "User" display
		/// name. Names absent from this table get no display name here, and GetDisplayNameSafe
		/// builds one from the class name instead.
		/// </summary>
		private static readonly Dictionary<string, string> wellKnownDisplayNames =
			new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
				{ "organizationalUnit", "Organizational unit" },
				{ "container", "Container" },
				{ "user", "User" },
				{ "inetOrgPerson", "InetOrgPerson" },
				{ "computer", "Computer" },
				{ "group", "Group" },
				{ "domainDns", "Domain" },
				{ "contact", "Contact" },
				{ "adm-RoomMailbox", "Room mailbox" },
				{ "adm-EquipmentMailbox", "Equipment mailbox" },
				{ "adm-LinkedMailbox", "Linked mailbox" },
				{ "adm-PublicFolderMailbox", "Public folder mailbox" },
				{ "adm-SystemMailbox", "System mailbox" },
				{ "printQueue", "Printer" },
				{ "volume", "Shared folder" },
				{ "msDS-ManagedServiceAccount", "Managed service account" },
				{ "msDS-GroupManagedServiceAccount", "Group managed service account" },
				{ "msDS-DelegatedManagedServiceAccount", "Delegated managed service account" },
				{ "adm-Report", "Report" },
				{ "adm-ReportOverview", "Report overview" },
				{ "adm-ReportScheduledTask", "Report scheduled task" },
				{ "adm-Role", "Security role" },
				{ "adm-BusinessRule", "Business rule" },
				{ "adm-PropertyPattern", "Property pattern" },
				{ "adm-CustomCommand", "Custom command" },
				{ "adm-ScheduledTask", "Scheduled task" },
				{ "adm-BusinessUnit", "Business unit" },
				{ "adm-ApprovalRequest", "Approval request" },
				{ "adm-PasswordSelfServicePolicy", "Password self-service policy" },
				{ "adm-ManagedDomain", "Managed domain" },
				{ "adm-O365Tenant", "Microsoft 365 tenant" },
				{ "adm-WebUITypeConfiguration", "Web interface configuration" },
				{ "adm-WebUICommonSignInConfiguration", "Common sign-in page" },
				{ "adm-ReportCategory", "Report category" }
			};

		/// <summary>
		/// Stays null for classes not in the well-known table until SetDisplayName is called.
		/// Readers that need a value should use GetDisplayNameSafe.
		/// </summary>
		private string displayName;
		/// <summary>
		/// The name-based constructor never assigns this, so the kind starts as the enum default
		/// until SetKind is called.
		/// </summary>
		private ObjectClassKind kind;
		private readonly DirectorySchemaItemRefsBuilder superiors;
		private readonly DirectorySchemaItemRefsBuilder requiredAttributes;
		private readonly DirectorySchemaItemRefsBuilder optionalAttributes;
		private readonly DirectorySchemaItemRefsBuilder possibleSuperiors;
		private readonly DirectorySchemaItemRefsBuilder possibleInferiors;
		private readonly DirectorySchemaItemRefsBuilder auxiliaryClasses;
		/// <summary>
		/// Every builder has an RDN attribute; the name-based constructor starts it at "cn".
		/// </summary>
		private DirectorySchemaItemRef rdnAttribute;
		/// <summary>
		/// Bit flags changed only through SetOption. The name-based constructor leaves them at the
		/// default with no bits set.
		/// </summary>
		private ObjectClassOptions options;
		/// <summary>
		/// Fixed at construction; no method of this builder changes it.
		/// </summary>
		private readonly Guid guid;

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectClassBuilder"/> class.
		/// </summary>
		/// <param name="name">A value that represents the new directory schema object class name.</param>
		/// <param name="oid">A value that represents the new directory schema object class object identifier (OID).
		/// </param>
		/// <param name="guid">A value that represents the new directory schema object class GUID.</param>
		public ObjectClassBuilder(string name, string oid, Guid guid) : base(name, oid) {
			this.guid = guid;

			// Each collection starts empty so the Add methods can be called at once without null
			// checks.
			this.superiors = new DirectorySchemaItemRefsBuilder();
			this.requiredAttributes = new DirectorySchemaItemRefsBuilder();
			this.optionalAttributes = new DirectorySchemaItemRefsBuilder();
			this.possibleInferiors = new DirectorySchemaItemRefsBuilder();
			this.possibleSuperiors = new DirectorySchemaItemRefsBuilder();
			this.auxiliaryClasses = new DirectorySchemaItemRefsBuilder();

			// Default naming attribute for new classes. Classes named by another attribute must
			// call SetRdnAttribute.
			this.rdnAttribute = new DirectorySchemaItemRef("cn");

			// A null result is kept as it is, so a class outside the well-known table has no
			// display name until one is set.
			this.displayName = GetWellKnownDisplayName(name);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectClassBuilder"/> class.
		/// </summary>
		/// <param name="objectClass">The instance of the immutable <see cref="ObjectClass"/> class which
		/// the new instance of this class shall be intialized from.</param>
		/// <param name="attributeMappings">Mappings from AD unified attribute names to Azure AD unified attribute
		/// names.</param>
		/// <param name="additionalForestNames"><para>The additional directory forest names.</para>
		/// <para>They are used in extended directory schemas.</para></param>
		public ObjectClassBuilder(ObjectClass objectClass, IDictionary<string, string> attributeMappings = null,
			string[] additionalForestNames = null) : base(objectClass, additionalForestNames) {
			// This check runs after the base constructor has already received objectClass, so it
			// guards only the member reads below.
			ExceptionHelper.ThrowIfNull(objectClass, "objectClass");

			this.guid = objectClass.Guid;
			// Copied as is, even when null or empty; GetDisplayNameSafe covers that case.
			this.displayName = objectClass.DisplayName;

			this.kind = objectClass.Kind;

			// Superiors, possible superiors, possible inferiors and auxiliary classes name
			// classes, not attributes, so they get no attribute mappings. Only the two attribute
			// lists are translated.
			this.superiors = new DirectorySchemaItemRefsBuilder(objectClass.Superiors, null, additionalForestNames);
			// Required and optional attribute names pass through attributeMappings, which maps
			// names from one directory to names in the other.
			this.requiredAttributes = new DirectorySchemaItemRefsBuilder(objectClass.RequiredAttributes,
				attributeMappings, additionalForestNames);
			this.optionalAttributes = new DirectorySchemaItemRefsBuilder(objectClass.OptionalAttributes,
				attributeMappings, additionalForestNames);
			this.possibleSuperiors = new DirectorySchemaItemRefsBuilder(objectClass.PossibleSuperiors, null,
				additionalForestNames);
			this.possibleInferiors = new DirectorySchemaItemRefsBuilder(objectClass.PossibleInferiors, null,
				additionalForestNames);
			this.auxiliaryClasses = new DirectorySchemaItemRefsBuilder(objectClass.AuxiliaryClasses, null,
				additionalForestNames);

			// Taken from the source class without a fallback, unlike the "cn" default set by the
			// other constructor.
			this.rdnAttribute = objectClass.RdnAttribute;
			this.options = objectClass.Options;
		}

		/// <summary>
		/// Gets a value that represents the GUID of the directory schema object claas.
		/// </summary>
		public Guid Guid {
			get { return guid; }
		}

		/// <summary>
		/// <para>Specifies human-readable identifiers of the directory schema.</para>
		/// <para>For instance, the directory schema attribute <c>Organizational unit</c> is the display name of
		/// the directory schema object class <c>organizationalUnit</c>.</para>
		/// </summary>
		public string DisplayName {
			get { return this.displayName; }
		}

		/// <summary>
		/// <para>Gets or sets the value that determines the kind of the directory schema object class.</para>
		/// <para>A type that represents an object class kind of the directory schema.</para>
		/// <para>For instance, a type of <see cref="ObjectClassKind.Structural"/> specifies, that the object class
		/// is structural, type of <see cref="ObjectClassKind.Auxiliary"/> specifies, that the object class
		/// is auxiliary, etc.</para>
		/// </summary>
		public ObjectClassKind Kind {
			get { return this.kind; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema classes that are a superior
		/// of the directory class of the directory schema.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c>
		/// has <c>top</c> as its superior.</para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder Superiors {
			get { return this.superiors; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema attributes that must be set for
		/// any Directory object, that has been created on the basis of this directory schema class.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c>
		/// requires the directory schema attributes <c>objectClass</c> and <c>ou</c> are set to the specified
		/// values during creation.</para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder RequiredAttributes {
			get { return this.requiredAttributes; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema attributes that may be set for
		/// any Directory object, that has been created on the basis of this directory schema class, however, are not
		/// required.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c>
		/// possible attributes contain dozenes of items including <c>url</c>.</para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder OptionalAttributes {
			get { return this.optionalAttributes; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema classes and oids directory
		/// schema class superiors that may be specified in the external representaion of
		/// Adaxes directory structure.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c>
		/// is possible to superior of almost all the directory schema classes with kind of
		/// <see cref="ObjectClassKind.Structural"/>.</para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder PossibleSuperiors {
			get { return this.possibleSuperiors; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema classes and oids of
		/// the directory schema classes that may be inferiors of the directory class
		/// of the directory schema.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c> may
		/// have almost any directory schema class with kind of <see cref="ObjectClassKind.Structural"/> as its
		/// inferior.</para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder PossibleInferiors {
			get { return this.possibleInferiors; }
		}

		/// <summary>
		/// <para>Gets a value that represents internal names of the directory schema classes that may be specified
		/// as auxiliary classes for the directory class of the directory schema.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>user</c> supports almopst
		/// any directory schema class with kind of <see cref="ObjectClassKind.Auxiliary"/> as its auxiliary class.
		/// </para>
		/// </summary>
		public DirectorySchemaItemRefsBuilder AuxiliaryClasses {
			get { return this.auxiliaryClasses; }
		}

		/// <summary>
		/// <para>Gets a value that represents the attribute name that is used to compose the relative distinguished
		/// name (RDN) for the class object.</para>
		/// <para>For instance, the Microsoft Active Directory directory schema class <c>organizationalUnit</c> has
		/// the RDN attribute with the value <c>ou</c>.</para>
		/// </summary>
		public DirectorySchemaItemRef RdnAttribute {
			get { return this.rdnAttribute; }
		}

		/// <summary>
		/// <para>Gets a value that specifies additional settings and restrictions for the directory schema class.
		/// </para>
		/// <para>A combination of bitwise flags, definded by the <see cref="ObjectClassOptions"/> enumeration type.
		/// </para>
		/// </summary>
		public ObjectClassOptions Options {
			get { return this.options; }
		}

		#region Setter methods

		/// <summary>
		/// <para>Adds strings that represent internal names of the directory schema attributes to the collection
		/// of strings of the <see cref="RequiredAttributes"/> property value.</para>
		/// </summary>
		/// <param name="attributes">An array of strings, which specifies internal names of the directory schema
		/// attributes to add to the collection of strings of the <see cref="RequiredAttributes"/> property value.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder AddRequiredAttributes(params string[] attributes) {
			// A null array throws here. Elements are passed on unchecked, so null or duplicate
			// names are left to AddItems.
			ExceptionHelper.ThrowIfNull(attributes, "attributes");

			requiredAttributes.AddItems(attributes);

			return this;
		}

		/// <summary>
		/// <para>Adds strings that represent internal names of the directory schema attributes to the collection
		/// of strings of the <see cref="OptionalAttributes"/> property value.</para>
		/// </summary>
		/// <param name="attributes">An array of strings, which specifies internal names of the directory schema
		/// attributes to add to the collection of strings of the <see cref="OptionalAttributes"/> property value.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder AddOptionalAttributes(params string[] attributes) {
			ExceptionHelper.ThrowIfNull(attributes, "attributes");

			optionalAttributes.AddItems(attributes);

			return this;
		}

		/// <summary>
		/// <para>Adds strings that represent internal names of the directory schema object classes
		/// to the collection of strings of the <see cref="PossibleInferiors"/> property value.</para>
		/// </summary>
		/// <param name="objectClasses">An array of strings, which specifies internal names of the directory schema
		/// object classes to add to the collection
		/// of strings of the <see cref="PossibleInferiors"/> property value.</param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder AddPossibleInferiors(params string[] objectClasses) {
			ExceptionHelper.ThrowIfNull(objectClasses, "objectClasses");

			this.possibleInferiors.AddItems(objectClasses);

			return this;
		}

		/// <summary>
		/// <para>Adds strings that represent internal names of the directory schema object classes
		/// to the collection of strings of the <see cref="PossibleSuperiors"/> property value.</para>
		/// </summary>
		/// <param name="objectClasses">An array of strings, which specifies internal names of the directory schema
		/// object classes to add to the collection
		/// of strings of the <see cref="PossibleSuperiors"/> property value.</param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder AddPossibleSuperiors(params string[] objectClasses) {
			ExceptionHelper.ThrowIfNull(objectClasses, "objectClasses");

			this.possibleSuperiors.AddItems(objectClasses);

			return this;
		}

		/// <summary>
		/// <para>Adds a string that represents an internal name of a directory schema object class
		/// to the collection of strings of the <see cref="Superiors"/> property value.</para>
		/// </summary>
		/// <param name="value">A string, which specifies the internal name of the directory schema
		/// object class to add to the collection of strings of the <see cref="Superiors"/> property value.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder AddSuperior(string value) {
			// Unlike the array-taking Add methods, this rejects an empty name as well as null.
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

			this.superiors.AddItem(value);

			return this;
		}

		/// <summary>
		/// <para>Sets the value that determines the kind of the directory schema object class.</para>
		/// </summary>
		/// <param name="value">A value that represents an object class kind of the directory schema. For instance,
		/// a type of <see cref="ObjectClassKind.Structural"/> specifies, that the object class
		/// is structural, a type of <see cref="ObjectClassKind.Auxiliary"/> specifies, that the object class
		/// is auxiliary, etc.</param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetKind(ObjectClassKind value) {
			// No check is made that the value is a defined ObjectClassKind member.
			this.kind = value;

			return this;
		}

		/// <summary>
		/// <para>Sets the value that represents the attribute name that is used to compose the relative
		/// distinguished name (RDN) for the class object.</para>
		/// </summary>
		/// <param name="value">A value that represents the attribute name that shall be used to compose the
		/// relative distinguished name (RDN) for the class object.</param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetRdnAttribute(string value) {
			// An empty attribute name is rejected so a class never ends up with a blank naming
			// attribute.
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

			this.rdnAttribute = new DirectorySchemaItemRef(value);

			return this;
		}

		/// <summary>
		/// <para>Safely gets the value of <see cref="DisplayName"/> property, if it is specified, and generate it
		/// on-the-fly from <see cref="Name"/> property, otherwise.</para>
		/// </summary>
		/// <returns>The <see cref="DisplayName"/> property value, if it is specified, and the value generated
		/// on-the-fly from <see cref="Name"/> property, otherwise.</returns>
		public string GetDisplayNameSafe() {
			// The stored value is not changed; a generated name is built again on every call.
			return
				!String.IsNullOrEmpty(displayName) ?
					displayName : ConvertNameToDisplayName(Name);
		}

		#endregion Setter methods

		#region Specific setter methods

		/// <summary>
		/// <para>Sets the value that represents the human-readable identifier of the directory schema.</para>
		/// </summary>
		/// <param name="value">A value that represents the human-readable identifier of the directory schema class.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetDisplayName(string value) {
			// Null or empty is accepted and makes GetDisplayNameSafe fall back to a name built
			// from Name.
			this.displayName = value;

			return this;
		}

		/// <summary>
		/// <para>Switches on or off the <see cref="ObjectClassOptions.IsDefunct"/> flag in the value of the
		/// <see cref="Options"/> property.</para>
		/// </summary>
		/// <param name="value">If <see langword="true"/>, the <see cref="ObjectClassOptions.IsDefunct"/> flag in
		/// the value of the <see cref="Options"/> property will be switched on, otherwise it will be switched off.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetIsDefunct(bool value) {
			return SetOption(ObjectClassOptions.IsDefunct, value);
		}

		/// <summary>
		/// <para>Switches on or off the <see cref="ObjectClassOptions.IsSystemOnly"/> flag in the value of the
		/// <see cref="Options"/> property.</para>
		/// </summary>
		/// <param name="value">If <see langword="true"/>, the <see cref="ObjectClassOptions.IsSystemOnly"/> flag in
		/// the value of the <see cref="Options"/> property will be switched on, otherwise it will be switched off.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetIsSystemOnly(bool value) {
			return SetOption(ObjectClassOptions.IsSystemOnly, value);
		}

		/// <summary>
		/// <para>Switches on or off the <see cref="ObjectClassOptions.IsArtificial"/> flag in the value of the
		/// <see cref="Options"/> property.</para>
		/// </summary>
		/// <param name="value">If <see langword="true"/>, the <see cref="ObjectClassOptions.IsArtificial"/> flag in
		/// the value of the <see cref="Options"/> property will be switched on, otherwise it will be switched off.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetIsArtificial(bool value) {
			return SetOption(ObjectClassOptions.IsArtificial, value);
		}

		/// <summary>
		/// <para>Switches on or off the <see cref="ObjectClassOptions.IsNonCreatable"/> flag in the value of the
		/// <see cref="Options"/> property.</para>
		/// </summary>
		/// <param name="value">If <see langword="true"/>, the <see cref="ObjectClassOptions.IsNonCreatable"/> flag in
		/// the value of the <see cref="Options"/> property will be switched on, otherwise it will be switched off.
		/// </param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder SetNonCreatable(bool value) {
			return SetOption(ObjectClassOptions.IsNonCreatable, value);
		}

		/// <summary>
		/// <para>Adds the specified directory forest name or directory forest names
		/// to the collection, returned in the value of the <see cref="Forests"/> property.
		/// </para>
		/// </summary>
		/// <param name="forestsToAdd">A value that represents a set of a directory forest name or directory
		/// forest names to add.</param>
		public ObjectClassBuilder AddForests(params string[] forestsToAdd) {
			// A null array throws. An empty array is passed on and adds nothing.
			ExceptionHelper.ThrowIfNull(forestsToAdd, "forestsToAdd");

			AddForestsCore(forestsToAdd);

			return this;
		}

		/// <summary>
		/// <para>Removes the specified directory forest name or directory forest names
		/// from the collection, returned in the value of the <see cref="Forests"/> property.
		/// </para>
		/// </summary>
		/// <param name="forestsToRemove">A value that represents a set of a directory forest name or directory
		/// forest names to remove.</param>
		public ObjectClassBuilder RemoveForests(params string[] forestsToRemove) {
			ExceptionHelper.ThrowIfNull(forestsToRemove, "forestsToRemove");

			RemoveForestsCore(forestsToRemove);

			return this;
		}

		/// <summary>
		/// <para>Merges the state of this instance with the specified instance of the <see cref="ObjectClass"/>
		/// class and with the specified directory forest names.</para>
		/// </summary>
		/// <param name="other">The instance of the <see cref="ObjectClass"/> class, which state the state of this
		/// instance shall be merged with.</param>
		/// <param name="attributeMappings">Mappings from AD unified attribute names to Azure AD unified attribute
		/// names.</param>
		/// <param name="additionalForestNames">A value that represents a set of a directory forest name or directory
		/// forest names to merge with. If it is <see langword="null"/>, no mergins shall be performed by this
		/// parameter.</param>
		/// <returns>The current instance of the <see cref="ObjectClassBuilder"/> class.</returns>
		public ObjectClassBuilder MergeWith(ObjectClass other, IDictionary<string, string> attributeMappings = null,
			string[] additionalForestNames = null) {
			ExceptionHelper.ThrowIfNull(other, "other");

			// Superiors and the other class lists merge without mappings; only the attribute lists
			// below are translated.
			this.superiors.MergeWith(other.Superiors, null, additionalForestNames);

			// The lists are merged into the current collections, not replaced, so what was here
			// before stays.
			this.requiredAttributes.MergeWith(other.RequiredAttributes, attributeMappings, additionalForestNames);
			this.optionalAttributes.MergeWith(other.OptionalAttributes, attributeMappings, additionalForestNames);

			this.possibleSuperiors.MergeWith(other.PossibleSuperiors, null, additionalForestNames);
			this.possibleInferiors.MergeWith(other.PossibleInferiors, null, additionalForestNames);
			this.auxiliaryClasses.MergeWith(other.AuxiliaryClasses, null, additionalForestNames);

			// Forests of the other class are added only when it has any, so an absent list and an
			// empty list both leave this builder's forests as they are.
			if((other.Forests != null) && (other.Forests.Count > 0)) {
				AddForestsCore(other.Forests.ToArray());
			}

			// Extra forest names are added after those of the other class. A null or empty array
			// adds nothing.
			if((additionalForestNames != null) && (additionalForestNames.Length > 0)) {
				AddForestsCore(additionalForestNames);
			}

			return this;
		}

		/// <summary>
		/// <para>Returns the immutable <see cref="ObjectClass"/> class instance, which state has been initialized
		/// by the state of this instance.</para>
		/// </summary>
		/// <param name="context">A reference to the <see cref="BuildSchemaContext"/> type instance that represents
		/// options of control of directory schema building.</param>
		/// <returns>A value that represents the immutable <see cref="ObjectClass"/> class instance, which state
		/// has been initialized by the state of this instance.</returns>
		public ObjectClass Build(BuildSchemaContext context) {
			// Every call makes a new ObjectClass from the current state, so later changes to the
			// builder do not reach a class already built.
			return new ObjectClass(this, context);
		}

		#endregion Specific setter methods

		/// <summary>
		/// Returns null for an unknown name. A null name throws, because Dictionary.TryGetValue
		/// rejects null keys.
		/// </summary>
		internal static string GetWellKnownDisplayName(string name) {
			string nameOrOid;

			if(ObjectClassBuilder.wellKnownDisplayNames.TryGetValue(name, out nameOrOid)) {
				return nameOrOid;
			}

			return null;
		}

		/// <summary>
		/// Setting ORs the flag in and clearing ANDs its complement, so other bits stay as they
		/// are. For example, IsDefunct set with IsSystemOnly already on keeps both flags.
		/// </summary>
		private ObjectClassBuilder SetOption(ObjectClassOptions optionToSet, bool value) {
			if(value) {
				this.options |= optionToSet;
			} else {
				this.options &= ~optionToSet;
			}

			return this;
		}
	}

	/// <summary>
	/// Holds the class being extended and its auxiliary classes. The values are stored exactly as
	/// given, without null checks.
	/// </summary>
	class ObjectClassExtensionInfo {
		private readonly string extendingClass;
		private readonly IReadOnlyList<string> auxilaryObjectClasses;

		public ObjectClassExtensionInfo(string extendingClass, IReadOnlyList<string> auxilaryObjectClasses) {
			this.extendingClass = extendingClass;
			this.auxilaryObjectClasses = auxilaryObjectClasses;
		}

		public string ExtendingClass {
			get { return extendingClass; }
		}

		public IReadOnlyList<string> AuxilaryObjectClasses {
			get { return auxilaryObjectClasses; }
		}
	}
} // end namespace
