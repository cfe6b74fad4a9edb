/*
 * Collects everything needed to create an AttributeType: name, display name, GUID, syntax
 * identifier, value ranges, and two separate option flag sets, one for Azure AD and one for
 * on-premise directories. Setters return the builder so calls can be chained. Each option setter
 * goes through SetOption, which changes only the flag sets selected by its DirectoryTypes
 * argument. ApplyHardCodedRules then overrides options by matching Name against fixed,
 * case-insensitive name sets in HardCodedRules, so Name should be final before it runs. Build
 * passes the builder to the AttributeType constructor, which copies these values and resolves the
 * syntax through the BuildSchemaContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema
{
	public class AttributeTypeBuilder : DirectorySchemaItemBuilder
	{
		/// <summary>
		/// Combines four flags; ShouldCopy and ShowInAdvancedViewOnly are not part of it. Neither
		/// constructor here applies this value. A builder created from a name starts with both
		/// option sets at the enum's default, and one copied from an AttributeType keeps that
		/// type's sets.
		/// </summary>
		public const AttributeTypeOptions DefaultOptions =
				AttributeTypeOptions.SingleValued
				| AttributeTypeOptions.CanRead
				| AttributeTypeOptions.CanWrite
				| AttributeTypeOptions.CanWriteOnCreate;

		/// <summary>
		/// Null unless SetDisplayName is called or the value is copied from an AttributeType;
		/// GetDisplayNameSafe derives a name from Name when it is null.
		/// </summary>
		private string displayName;
		private Guid guid;
		private SyntaxIdentifier syntaxId;
		/// <summary>
		/// Azure AD and on-premise flags are kept apart so a rule can target one kind of directory.
		/// AttributeType later exposes their bitwise OR as Options, so a flag set in either one
		/// reads as true there.
		/// </summary>
		private AttributeTypeOptions optionsAzureAD;
		private AttributeTypeOptions optionsOnPremise;
		/// <summary>
		/// Either bound may be null; SetRanges always replaces both together.
		/// </summary>
		private int? rangeLower;
		private int? rangeUpper;
		
		public AttributeTypeBuilder(string name, string oid, Guid guid)
			:base(name, oid)
		{
			this.guid = guid;
		}

		/// <summary>
		/// Copies an existing AttributeType so it can be edited or merged. The syntax is taken
		/// through GetSyntaxId rather than the Syntax property, because that property throws while
		/// the non-serialized syntax object is null, for example right after deserialization.
		/// </summary>
		public AttributeTypeBuilder(AttributeType attributeType, string[] additionalForestNames = null) 
			: base(attributeType, additionalForestNames)
		{
			ExceptionHelper.ThrowIfNull(attributeType, nameof(attributeType));

			this.displayName = attributeType.DisplayName;
			this.guid        = attributeType.Guid;

			this.syntaxId = attributeType.GetSyntaxId();

			this.optionsAzureAD  = attributeType.OptionsAzureAD;
			this.optionsOnPremise = attributeType.OptionsOnPremise;

			this.rangeLower = attributeType.RangeLower;
			this.rangeUpper = attributeType.RangeUpper;
		}

		#region Public read-only properties

		/// <summary>
		/// DisplayName (LDAP DisplayName property) is derived from cn (LDAP CommonName property).
		/// For example, Active Directory Domain Services does not have cn equal to accountExpires, but has DisplayName equal to Account-Expires
		/// </summary>
		/// <remarks>see https://msdn.microsoft.com/en-us/library/ms680994.aspx and http://msdn.microsoft.com/en-us/library/ms684030.aspx </remarks>
		public string DisplayName => displayName;
		
		public SyntaxIdentifier SyntaxId => syntaxId;

		public Guid Guid => guid;

		/// <summary>
		/// The setter replaces the whole Azure AD flag set at once; to change a single flag, use
		/// the Set methods, which go through SetOption and leave other flags alone.
		/// </summary>
		public AttributeTypeOptions OptionsAzureAD
		{
			get => optionsAzureAD;
			set => optionsAzureAD = value;
		}

		public AttributeTypeOptions OptionsOnPremise
		{
			get => optionsOnPremise;
			set => optionsOnPremise = value;
		}

		public int? RangeLower => rangeLower;

		public int? RangeUpper => rangeUpper;

		#endregion

		/// <summary>
		/// Rename before calling ApplyHardCodedRules, because every rule there looks up Name.
		/// </summary>
		public AttributeTypeBuilder SetName(string name)
		{
			Name = name;
			return this;
		}

		/// <summary>
		/// Folds another attribute into this builder. Option flags are OR-ed in per directory kind,
		/// so a flag set in either attribute stays set and none is cleared. Forests from the other
		/// item and from additionalForestNames are added. This builder's display name, GUID, syntax
		/// and ranges are kept as they are.
		/// </summary>
		public AttributeTypeBuilder MergeWith(AttributeType other, string[] additionalForestNames = null)
		{
			optionsAzureAD  |= other.OptionsAzureAD;
			optionsOnPremise |= other.OptionsOnPremise;

			if (other.Forests != null && other.Forests.Count > 0)
				AddForestsCore(other.Forests.ToArray());

			if (additionalForestNames != null && additionalForestNames.Length > 0)
				AddForestsCore(additionalForestNames);

			return this;
		}

		/// <summary>
		/// Selects a syntax by type alone, with options zero. If the context has no entry for that
		/// identifier, BuildSchemaContext.GetSyntax tries the base syntax type and finally returns
		/// Syntax.Unknown.
		/// </summary>
		public AttributeTypeBuilder SetSyntax(SyntaxType value)
		{
			syntaxId = new SyntaxIdentifier(value,0);

			return this;
		}

		public AttributeTypeBuilder SetSyntaxId(SyntaxIdentifier value)
		{
			syntaxId = value;

			return this;
		}

		/// <summary>
		/// Like the other option setters, this changes only the flag sets named in directoryTypes.
		/// For example, SetSingleValued(false, DirectoryTypes.AzureAD) clears the flag for Azure AD
		/// while the on-premise set keeps it, so AttributeType.SingleValued still returns true.
		/// </summary>
		public AttributeTypeBuilder SetSingleValued(bool value, DirectoryTypes directoryTypes)
		{
			return SetOption(AttributeTypeOptions.SingleValued, value, directoryTypes);
		}
		
		public AttributeTypeBuilder SetCanWrite(bool value, DirectoryTypes directoryTypes)
		{
			return SetOption(AttributeTypeOptions.CanWrite, value, directoryTypes);
		}

		public AttributeTypeBuilder SetCanWriteOnCreate(bool value, DirectoryTypes directoryTypes)
		{
			return SetOption(AttributeTypeOptions.CanWriteOnCreate, value, directoryTypes);
		}

		public AttributeTypeBuilder SetShouldCopy(bool value, DirectoryTypes directoryTypes)
		{
			return SetOption(AttributeTypeOptions.ShouldCopy, value, directoryTypes);
		}

		public AttributeTypeBuilder SetShowInAdvancedViewOnly(bool value, DirectoryTypes directoryTypes)
		{
			return SetOption(AttributeTypeOptions.ShowInAdvancedViewOnly, value, directoryTypes);
		}

		/// <summary>
		/// Both bounds are always replaced. SetRanges() with no arguments clears both to null, and
		/// SetRanges(1) sets the lower bound to 1 and clears the upper one.
		/// </summary>
		public AttributeTypeBuilder SetRanges(int? rangeLowerValue = null, int? rangeUpperValue = null)
		{
			this.rangeLower = rangeLowerValue;
			this.rangeUpper = rangeUpperValue;

			return this;
		}

		public AttributeTypeBuilder SetDisplayName(string value)
		{
			displayName = value;
			return this;
		}

		/// <summary>
		/// Forest handling is done by the base builder's core methods; this wrapper only keeps the
		/// chain typed as AttributeTypeBuilder.
		/// </summary>
		public AttributeTypeBuilder AddForests(params string[] forestsToAdd)
		{
			AddForestsCore(forestsToAdd);
			return this;
		}

		public AttributeTypeBuilder RemoveForests(params string[] forestsToRemove)
		{
			RemoveForestsCore(forestsToRemove);
			return this;
		}
		
		/// <summary>
		/// Each call creates a new AttributeType from the builder's current state, and the syntax
		/// is looked up in the context at that moment.
		/// </summary>
		public AttributeType Build(BuildSchemaContext context)
		{
			return new AttributeType(this, context);
		}

		/// <summary>
		/// Overrides options for well-known attribute names, only in the flag sets selected by
		/// directoryTypes. The order of steps matters: the read-only or writable choice runs before
		/// the write-on-create list. So a name in both ReadOnly and WritableOnCreate, such as
		/// homeMDB, ends with CanWrite false and CanWriteOnCreate true. Apart from the visibility
		/// step, names in no list keep their flags.
		/// </summary>
		public void ApplyHardCodedRules(DirectoryTypes directoryTypes)
		{
			#region hardcoded-rules

			#region singleValued
			{
				if (HardCodedRules.SingleValued.Contains(Name))
					SetSingleValued(true, directoryTypes);
			}
			#endregion // singleValued

			#region options
			{
				// not readable attributes
				if (HardCodedRules.NonReadable.Contains(Name))
				{
					// This step only clears CanRead; no rule in this method turns it on.
					SetOption(AttributeTypeOptions.CanRead, false, directoryTypes);
				}

				// not writeable attributes
				if (HardCodedRules.ReadOnly.Contains(Name))
				{
					// ReadOnly wins over Writable because of the else-if; a name in ReadOnly loses
					// both write flags.
					SetCanWrite(false, directoryTypes);
					SetCanWriteOnCreate(false, directoryTypes);
				}
				else if (HardCodedRules.Writable.Contains(Name))
				{
					// Writable holds only name, so this grants both write flags to that attribute
					// alone.
					SetCanWrite(true, directoryTypes);
					SetCanWriteOnCreate(true, directoryTypes);						
				}

				if (HardCodedRules.WritableOnCreate.Contains(Name))
				{
					SetCanWriteOnCreate(true, directoryTypes);
				}
			}
			#endregion // options

			#region copy attributes

			{
				/*
				 "primaryGroupID" - depends on other attributes and need to be replaced during object copy process in any way
				 "msExchHomeServerName" - this attribute can take invalid value in case of Exchange absence on destination environment
				 other - just cannot be set during create
				*/
				if (HardCodedRules.IgnoreOnCopy.Contains(Name))
				{
					// IgnoreOnCopy is checked first, so a name in both copy lists is not copied.
					// Names in neither list keep the ShouldCopy value they already had.
					SetShouldCopy(false, directoryTypes);
				}
				else if (HardCodedRules.ForceCopy.Contains(Name))
				{
					SetShouldCopy(true, directoryTypes);
				}
			}
			#endregion // copy attributes

			#region visibility

			// Every name outside NonAdvancedView is marked advanced-view-only. A name in the list
			// is left as it was rather than cleared, so a flag already set stays set.
			if (!HardCodedRules.NonAdvancedView.Contains(Name))
				SetShowInAdvancedViewOnly(true, directoryTypes);

			#endregion // visibility

			#endregion // hardcoded-rules
		}

		#region hardcoded-rules

		/// <summary>
		/// Lookup tables for ApplyHardCodedRules, built once when the class is first used. Every
		/// set uses StringComparer.OrdinalIgnoreCase, so SAMACCOUNTNAME matches sAMAccountName. A
		/// name may appear in several sets, because each set is consulted by its own step.
		/// </summary>
		private static class HardCodedRules
		{
			#region singleValued
			public static readonly HashSet<string> SingleValued = CreateSingleValued();
			private static HashSet<string> CreateSingleValued()
			{
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"description"
				};


				return names;
			}
			#endregion // singleValued

			#region NonReadable
			public static readonly HashSet<string> NonReadable = CreateNonReadable();
			private static HashSet<string> CreateNonReadable()
			{
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"unicodePwd"
				};

				return names;
			}
			#endregion // NonReadable

			#region ReadOnly
			public static readonly HashSet<string> ReadOnly = CreateReadOnly();
			private static HashSet<string> CreateReadOnly()
			{
				// These names lose both write flags. adm-AzureGroupType and homeMDB are also in
				// WritableOnCreate, which turns CanWriteOnCreate back on after this list is
				// applied.
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					// Attributes that are system-maintained only for an Active Directory Domain
					"lastLogon",      
					"lastLogoff",     
					"lastLogonTimestamp", 
					"logonCount",     
					"isCriticalSystemObject", 
					"sAMAccountType", 
					"objectCategory", 
					
					// Attributes that are system-maintained only for an Azure Active Directory
					"adm-AzureId",
					"onPremisesObjectGuid",
					"onPremisesDomainName",
					"onPremisesImmutableId",
					"onPremisesSyncEnabled",
					"onPremisesSecurityIdentifier",
					"onPremisesLastSyncDateTime",

					// Attributes which are marked as not changeble in DirSync sheme for exchange environment
					"msExchRecipientTypeDetails",
					"homeMDB", // would rather be hidden

					"adm-AzureGroupType",
					"adm-SyncPendingProperties",

					"renewedDateTime",
					"expirationDateTime",

					"adm-GroupMembershipLastUpdateDate",
					"adm-GroupMembershipLastUpdateDuration",
					"adm-GroupMembershipUpdateScheduleDescription",
					"adm-GroupMembershipUpdateRecurrenceType",

					"adm-DirectoryType",
					"adm-O365LastKnownAssociatedTenantId",
					"adm-O365ObjectId",
					"adm-O365ExchangeObjectId",
					"adm-O365ExchangeRecipientType",
					"adm-O365ExchangeRecipientTypeDetails"
				};
				return names;
			}
			#endregion // ReadOnly

			#region WritableOnCreate
			public static readonly HashSet<string> WritableOnCreate = CreateWritableOnCreate();
			private static HashSet<string> CreateWritableOnCreate()
			{
				// Applied after the ReadOnly and Writable step, so it can re-enable creation-time
				// writes for names that ReadOnly has just blocked.
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"adm-AzureGroupType",
					"msDS-ManagedPasswordInterval",
					"homeMDB"  // exchange's sheme makes this attribute not writable
				};

				return names;
			}
			#endregion // WritableOnCreate

			#region Writable

			public static readonly HashSet<string> Writable = CreateWritable();
			private static HashSet<string> CreateWritable()
			{
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					"name" // "name" is usually a system attribute (naming attribute)
				};

				return names;
			}
			#endregion // Writable

			#region copy attributes
			public static readonly HashSet<string> IgnoreOnCopy = CreateIgnoreOnCopy();
			private static HashSet<string> CreateIgnoreOnCopy()
			{
				// Checked before ForceCopy in ApplyHardCodedRules, so a name listed here is not
				// copied even if it also appears in ForceCopy.
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					// "primaryGroupID" - depends from other attributes and need to be replaced during object copy process on any way
					// "msExchHomeServerName" - this attribute can takes invalid value in case of Exchange absence on destination environment
					// other - just can't be set during create
					"primaryGroupID", 
					"msExchHomeServerName", 

					"showInAddressBook",
					"msExchUserAccountControl",
					"mDBUseDefaults",
					"garbageCollPeriod",
					"adm-ActivityScopeItems",
					"adm-PropertyPatternItems",
					"adm-ConditionedActions",

					// syncroot-attributes are not copied for the root of folders - sync works better that way
					// however, syncroot-attr are copied for the folders of dept-subdepts structure
					// so it is politically correct to set "ShouldCopy" property to false of such attributes
					"adm-SyncRootOwnerDN", "adm-SyncRootLastAccessTime", "adm-SyncRootLastChangeOwnerTime"
				};

				return names;
			}

			public static readonly HashSet<string> ForceCopy = CreateForceCopy();
			private static HashSet<string> CreateForceCopy()
			{
				// These names get ShouldCopy true whatever value they had before, unless they also
				// appear in IgnoreOnCopy.
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					// Since these attributes aren't considered as a system, they are redundantly
					// excluded from ShouldCopy list in the AD schema cache.
					"sAMAccountName",
					"givenName",
					"sn",
					"displayName",
					"description",
					"info",
					"location",
					"homePostalAddress",
					"otherFacsimileTelephoneNumber",
					"facsimileTelephoneNumber",
					"physicalDeliveryOfficeName",
					"flags",
					"groupType",
					"streetAddress",
					"uNCName",
					"desktopProfile",
					"printerName",
					"serverName",
					"shortServerName",
					"versionNumber",
					"ou",

					"title",
				};

				return names;
			}
			#endregion // copy attributes

			#region visibility

			public static readonly HashSet<string> NonAdvancedView = CreateNonAdvancedView();

			private static HashSet<string> CreateNonAdvancedView()
			{
				// Names that are left out of the advanced-view-only marking. The collection
				// initializer and the later Add calls both use HashSet.Add, so a repeated name is
				// ignored rather than throwing.
				var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
				{
					// Domain Services

					"info",
					"notes",
					"streetAddress",
					"homePostalAddress",
					"assistant",
					"audio",
					"businessCategory",
					"bytesPerMinute",
					"carLicense",
					"codePage",
					"cn",
					"company",
					"c",
					"defaultGroup",
					"defaultPriority",
					"department",
					"departmentNumber",
					"description",
					"destinationIndicator",
					"displayName",
					"division",
					"documentAuthor",
					"documentIdentifier",
					"documentLocation",
					"documentPublisher",
					"documentTitle",
					"documentVersion",
					"dc",
					"driverName",
					"driverVersion",
					"mail",
					"employeeID",
					"employeeNumber",
					"employeeType",
					"facsimileTelephoneNumber",
					"generationQualifier",
					"givenName",
					"groupType",
					"homeDirectory",
					"homeDrive",
					"houseIdentifier",
					"host",
					"initials",
					"internationalISDNNumber",
					"memberOf",
					"jpegPhoto",
					"labeledURI",
					"lastLogonTimestamp",
					"localeID",
					"l",
					"location",
					"logonHours",
					"thumbnailLogo",
					"machineRole",
					"managedBy",
					"managedObjects",
					"manager",
					"member",
					"operatingSystem",
					"operatingSystemHotfix",
					"operatingSystemServicePack",
					"operatingSystemVersion",
					"ou",
					"otherMailbox",
					"middleName",
					"owner",
					"personalTitle",
					"otherFacsimileTelephoneNumber",
					"otherHomePhone",
					"homePhone",
					"ipPhone",
					"otherIpPhone",
					"primaryInternationalISDNNumber",
					"otherMobile",
					"mobile",
					"otherTelephone",
					"otherPager",
					"pager",
					"photo",
					"physicalDeliveryOfficeName",
					"physicalLocationObject",
					"thumbnailPhoto",
					"portName",
					"postOfficeBox",
					"postalAddress",
					"postalCode",
					"preferredDeliveryMethod",
					"preferredLanguage",
					"printAttributes",
					"printBinNames",
					"printCollate",
					"printColor",
					"printDuplexSupported",
					"printEndTime",
					"printFormName",
					"printKeepPrintedJobs",
					"printLanguage",
					"printMACAddress",
					"printMaxCopies",
					"printMaxResolutionSupported",
					"printMaxXExtent",
					"printMaxYExtent",
					"printMediaReady",
					"printMediaSupported",
					"printMemory",
					"printMinXExtent",
					"printMinYExtent",
					"printNetworkAddress",
					"printNotify",
					"printNumberUp",
					"printOrientationsSupported",
					"printOwner",
					"printPagesPerMinute",
					"printRate",
					"printRateUnit",
					"printSeparatorFile",
					"printShareName",
					"printSpooling",
					"printStaplingSupported",
					"printStartTime",
					"printStatus",
					"printerName",
					"priority",
					"name",
					"registeredAddress",
					"directReports",
					"roomNumber",
					"secretary",
					"seeAlso",
					"st",
					"street",
					"sn",
					"telephoneNumber",
					"teletexTerminalIdentifier",
					"telexNumber",
					"primaryTelexNumber",
					"co",
					"title",
					"uid",
					"userAccountControl",
					"comment",
					"userParameters",
					"userPrincipalName",
					"sAMAccountName",
					"userSharedFolder",
					"userSharedFolderOther",
					"versionNumber",
					"whenChanged",
					"whenCreated",
					"wWWHomePage",
					"Url",
					"o",
					"anr",

					// Exchange
					"mailNickname",
					"homeMDB",
					"textEncodedORAddress",
					"extensionAttribute1",
					"extensionAttribute2",
					"extensionAttribute3",
					"extensionAttribute4",
					"extensionAttribute5",
					"extensionAttribute6",
					"extensionAttribute7",
					"extensionAttribute8",
					"extensionAttribute9",
					"extensionAttribute10",
					"extensionAttribute11",
					"extensionAttribute12",
					"extensionAttribute13",
					"extensionAttribute14",
					"extensionAttribute15",
					"altRecipient",
					"displayNamePrintable",

					"gPLink",


					"proxyAddresses", // Exchange + AzureAD

					// Internal
					"adm-DomainDN",
					"adm-ParentDN",

					// Password control
					"accountExpires"
				};

				// Merges in a shared list of custom attribute names from Ldap.AttributeNames;
				// UnionWith skips names already present.
				names.UnionWith(Ldap.AttributeNames.AdaxesCustomAttributes);

				#region OnPremise
				names.Add("adm-ManagedByList");
				names.Add("adm-AzureGroupType");
				names.Add("adm-CanNotChangePassword");
				names.Add("adm-Guest");
				names.Add("adm-O365AccountBlocked");
				names.Add("adm-ProtectedFromDeletion");
				#endregion // OnPremise

				#region AzureAD
				names.Add("allowExternalSenders");
				names.Add("autoSubscribeNewMembers");
				names.Add("hideFromOutlookClients");

				names.Add("isCriticalSystemObject");
				names.Add("msExchHideFromAddressLists");

				names.Add("ageGroup");
				names.Add("employeeHireDate");
				names.Add("visibility");
				#endregion // AzureAD

				return names;
			}
			#endregion visibility
		}
		#endregion // hardcoded-rules

		/// <summary>
		/// The AttributeType constructor calls this. An explicit display name wins; otherwise one
		/// is derived from Name, so a built type gets a display name even when none was set.
		/// </summary>
		public string GetDisplayNameSafe()
		{
			return displayName ?? DirectorySchemaItemBuilder.ConvertNameToDisplayName(Name);
		}

		/// <summary>
		/// Sets or clears one flag in each option set whose DirectoryTypes bit is present. For
		/// example, setting CanWrite to false with only the on-premise bit removes it from
		/// optionsOnPremise with AND NOT and leaves optionsAzureAD untouched; setting it true ORs
		/// it in. If neither bit is present, nothing changes. Other flags keep their values, since
		/// only optionToSet is OR-ed in or masked out.
		/// </summary>
		private AttributeTypeBuilder SetOption(AttributeTypeOptions optionToSet, bool value, DirectoryTypes directoryTypes = DirectoryTypes.All)
		{
			if (value)
			{
				// Add into hash or set
				if ((directoryTypes & DirectoryTypes.AzureAD) != 0)
				{
					optionsAzureAD |= optionToSet;
				}

				if ((directoryTypes & DirectoryTypes.OnPremise) != 0)
				{
					optionsOnPremise |= optionToSet;
				}
			}
			else
			{
				// Remove from hash or set
				if ((directoryTypes & DirectoryTypes.AzureAD) != 0)
				{
					optionsAzureAD = optionsAzureAD & ~optionToSet;
				}

				if ((directoryTypes & DirectoryTypes.OnPremise) != 0)
				{
					optionsOnPremise = optionsOnPremise & ~optionToSet;
				}
			}

			return this;
		}
	}
}
