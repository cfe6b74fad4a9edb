using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Resources;
using System.Threading;

namespace Daldalio.Adaxes.Directory.ServerInfo
{
	/// <summary>
	/// Answers schema questions about object classes and attributes over one schema instance
	/// supplied at construction.
	/// </summary>
	public class NtdsSchemaQuery
	{
		#region Attributes
		/// <summary>
		/// Lazily built sets shared by all instances; they compare names case-insensitively.
		/// </summary>
		static HashSet<string> defaultUIAttributes;
		static HashSet<string> adaxesCustomAttributes;
		static HashSet<string> adaxesCalculatedAttributes;
		#endregion

		#region private members
		private INtdsSchema schema;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="NtdsSchemaQuery"/> class.
		/// </summary>
		/// <param name="schema">The schema the instance will use to query data on schema. Cannot be null.</param>
		/// <exception cref="ArgumentNullException">Parameter <b>schema</b> is null.</exception>
		public NtdsSchemaQuery(INtdsSchema schema)
		{
			if (schema == null)
			{
				throw new ArgumentNullException("schema");
			}

			this.schema = schema;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets default Active Directory User Interface attribute names.
		/// </summary>
		/// <remarks>
		/// Some attributes in the set <b>Default Active Directory User Interface</b> do not exist in schema.
		/// </remarks>
		public static HashSet<string> DefaultUiAttributes
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
			get
			{
				if (defaultUIAttributes == null)
				{
					var tempDefaultUiAttributes = CreateDefaultUIAttributes();
					// Several threads may build a set at once; CompareExchange keeps only the
					// first one stored, so every caller sees the same instance.
					Interlocked.CompareExchange(ref defaultUIAttributes, tempDefaultUiAttributes, null);
				}

				return NtdsSchemaQuery.defaultUIAttributes;
			}
		}

		/// <summary>
		/// Gets custom Adaxes attribute names.
		/// </summary>
		public static HashSet<string> AdaxesCustomAttributes
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
			get
			{
				if (adaxesCustomAttributes == null)
				{
					// This assignment is not guarded like DefaultUiAttributes; concurrent first
					// calls may each build a set, and the last write wins.
					adaxesCustomAttributes = new HashSet<string>(AttributeNames.AdaxesCustomAttributes, StringComparer.OrdinalIgnoreCase);
				}

				return adaxesCustomAttributes;
			}
		}

		/// <summary>
		/// Gets calculated Adaxes attribute names.
		/// </summary>
		public static HashSet<string> AdaxesCalculatedAttributes
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
			get
			{
				if (adaxesCalculatedAttributes == null)
				{
					// Same unguarded lazy assignment as AdaxesCustomAttributes.
					adaxesCalculatedAttributes = new HashSet<string>(AttributeNames.AdaxesCalculatedAttributes, StringComparer.OrdinalIgnoreCase);
				}

				return adaxesCalculatedAttributes;
			}
		}

		private ILdapSchema LdapSchema
		{
			get { return this.schema; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets the list of attributes that can or have to specified for the specified object class.
		/// </summary>
		/// <param name="objectClassName">Object class name to get attribute names for.</param>
		/// <param name="options">The options of the query.</param>
		/// <returns>Array of attribute names.</returns>
		/// <exception cref="SchemaItemNotFoundException"> <b>objectClassName</b> is not in the cache.</exception>
		/// <exception cref="SchemaItemNotFoundException">The structural objectClass cannot be found.</exception>
		/// <exception cref="ArgumentNullException"> <b>objectClassName</b> is null.</exception>
		/// <exception cref="ArgumentException"> <b>objectClassName</b> is empty string.</exception>
		public NtdsAttributeType[] GetAttributes(string objectClassName, SchemaAttributesQueryOptions options)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassName, "objectClassName");
			return GetAttributes(new string[] { objectClassName }, options);
		}

		/// <summary>
		/// Gets the common list of attributes that can or have to specified for all of the given object classes.
		/// </summary>
		/// <param name="objectClassNames">Object class names to get attribute names for. Cannot be empty.</param>
		/// <param name="options">The options of the query.</param>
		/// <returns>Array of attribute names.</returns>
		/// <exception cref="SchemaItemNotFoundException"> <b>objectClassNames</b> is not in the cache.</exception>
		/// <exception cref="SchemaItemNotFoundException"> All inheritance chains of <b>objectClassNames</b> do not contain a structural class.</exception>
		/// <exception cref="ArgumentNullException"> <b>objectClassNames</b> is null.</exception>
		public NtdsAttributeType[] GetAttributes(string[] objectClassNames, SchemaAttributesQueryOptions options)
		{
			if (objectClassNames == null)
			{
				throw new ArgumentNullException("objectClassNames");
			}

			List<NtdsObjectClass> objectClasses;
			Dictionary<NtdsAttributeType, object> attributes;
			NtdsObjectClass mainClass;

			// The array is passed as object[] because NtdsObjectClass.ToArray takes that element
			// type.
			object[] currentObjectClassNames = objectClassNames;
			objectClasses = new List<NtdsObjectClass>(NtdsObjectClass.ToArray(currentObjectClassNames, this.schema));

			attributes = new Dictionary<NtdsAttributeType, object>(128);

			// A missing structural class is not an error here; it only disables the content-rule
			// and RDN steps below.
			try
			{
				mainClass = GetMainObjectClass(objectClassNames);
			}
			catch (SchemaItemNotFoundException)
			{
				mainClass = null;
			}

			// deals wiith content rules
			if ((options & SchemaAttributesQueryOptions.RespectContentRule) != 0)
			{
				// Content rules are looked up only for the main class, and its auxiliary classes
				// are added to the classes examined later.
				LdapContentRule contentRule = null;

				if (mainClass != null)
				{
					foreach (NtdsObjectClass objectClass in mainClass.AuxiliaryClasses)
					{
						objectClasses.Add(objectClass);
					}

					contentRule = this.LdapSchema.TryGetContentRule(mainClass.ObjectIdentifier);
				}


				if (contentRule != null)
				{
					if ((options & SchemaAttributesQueryOptions.GetRequiredAttributes) != 0)
					{
						foreach (LdapAttributeType attribute in contentRule.RequiredAttributes)
						{
							// The dictionary is used as a set; the value is unused, and a
							// duplicate attribute simply overwrites its entry.
							attributes[(NtdsAttributeType)attribute] = null;
						}
					}

					if ((options & SchemaAttributesQueryOptions.GetOptionalAttributes) != 0)
					{
						foreach (LdapAttributeType attribute in contentRule.OptionalAttributes)
						{
							attributes[(NtdsAttributeType)attribute] = null;
						}
					}
				}
			}

			// deals wiith inheritance chains
			if ((options & SchemaAttributesQueryOptions.IncludeSuperiors) != 0)
			{
				// Superiors are collected into a dictionary so each class is visited once, even
				// where inheritance chains share ancestors.
				Dictionary<NtdsObjectClass, object> dictionary = new Dictionary<NtdsObjectClass, object>(32);

				foreach (NtdsObjectClass objectClass in objectClasses)
				{
					CollectSuperiors(objectClass, dictionary);
				}

				// After this the list holds every given class together with all of its superiors,
				// each once and in no set order.
				objectClasses.Clear();
				objectClasses.AddRange(dictionary.Keys);
			}

			// adds all the attributes
			foreach (NtdsObjectClass objectClass in objectClasses)
			{
				if ((options & SchemaAttributesQueryOptions.GetRequiredAttributes) != 0)
				{
					foreach (NtdsAttributeType attribute in objectClass.RequiredAttributes)
					{
						attributes[attribute] = null;
					}
				}

				if ((options & SchemaAttributesQueryOptions.GetOptionalAttributes) != 0)
				{
					foreach (NtdsAttributeType attribute in objectClass.OptionalAttributes)
					{
						attributes[attribute] = null;
					}
				}
			}

			// deals with RDN attribute
			if ((options & SchemaAttributesQueryOptions.TreatRdnAsRequired) != 0 && mainClass != null && mainClass.RdnAttribute != null)
			{
				// The RDN adjustment matters only when exactly one of required or optional
				// attributes is asked for; with both, the RDN attribute is already present either
				// way.
				if ((options & SchemaAttributesQueryOptions.GetOptionalAttributes) == 0 || (options & SchemaAttributesQueryOptions.GetRequiredAttributes) == 0)
				{
					if ((options & SchemaAttributesQueryOptions.GetOptionalAttributes) != 0)
					{
						// With only optional attributes asked for, the RDN attribute is removed
						// because it is treated as required.
						attributes.Remove(mainClass.RdnAttribute);
					}

					if ((options & SchemaAttributesQueryOptions.GetRequiredAttributes) != 0)
					{
						// With only required attributes asked for, the RDN attribute is added even
						// if no class lists it as required.
						attributes[mainClass.RdnAttribute] = null;
					}
				}
			}

			// deals with IncludeOnlyDefaultUIAttributes and DoNotIncludeAdaxesAttributes options
			if ((options & (SchemaAttributesQueryOptions.IncludeOnlyDefaultUIAttributes | SchemaAttributesQueryOptions.DoNotIncludeAdaxesAttributes | SchemaAttributesQueryOptions.IncludeAdaxesCustomAttributes)) != 0)
			{
				List<NtdsAttributeType> attributesToRemove = new List<NtdsAttributeType>();

				foreach (KeyValuePair<NtdsAttributeType, Object> pair in attributes)
				{
					// With IncludeAdaxesCustomAttributes set, a custom attribute is kept even when
					// another filter would remove it.
					if ((options & SchemaAttributesQueryOptions.IncludeAdaxesCustomAttributes) == 0 || !AdaxesCustomAttributes.Contains(pair.Key.Name))
					{
						if ((options & SchemaAttributesQueryOptions.IncludeOnlyDefaultUIAttributes) != 0 && !DefaultUiAttributes.Contains(pair.Key.Name))
						{
							attributesToRemove.Add(pair.Key);
						}
						else if ((options & SchemaAttributesQueryOptions.DoNotIncludeAdaxesAttributes) != 0 && pair.Key.Name.StartsWith("adm-", StringComparison.OrdinalIgnoreCase))
						{
							attributesToRemove.Add(pair.Key);
						}
					}
				}

				// Removal is done after the loop because a dictionary cannot be changed while it
				// is being enumerated.
				foreach (NtdsAttributeType attribute in attributesToRemove)
				{
					attributes.Remove(attribute);
				}
			}

			// Without SortByName the order of the returned attributes is the dictionary's order and is not defined.
			NtdsAttributeType[] array = new NtdsAttributeType[attributes.Count];
			attributes.Keys.CopyTo(array, 0);
			if ((options & SchemaAttributesQueryOptions.SortByName) != 0)
				Array.Sort(array, (x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.Name, y.Name));
			return array;
		}

		/// <summary>
		/// Gets the value indicating whether the attribute is in required attributes list of any of the given object classes.
		/// </summary>
		/// <param name="attributeOidOrName">Name or OID of an attribute in the cache.</param>
		/// <param name="objectClassNames">Names of object classes the attribute will be looked in. Cannot be null.</param>
		/// <returns><b>True</b> if the attribute is in the required attributes list; <b>False</b> otherwise.</returns>
		/// <exception cref="SchemaItemNotFoundException"> <b>attributeOidOrName</b> is not in the cache.</exception>
		/// <exception cref="SchemaItemNotFoundException"> Any item in <b>objectClassNames</b> is not in the cache.</exception>
		/// <exception cref="ArgumentNullException"> <b>attributeOidOrName</b> is null.</exception>
		/// <exception cref="ArgumentException"> <b>attributeOidOrName</b> is empty string.</exception>
		/// <exception cref="ArgumentNullException"> <b>objectClassNames</b> is null.</exception>
		public bool IsRequiredAttribute(string attributeOidOrName, string[] objectClassNames)
		{
			NtdsAttributeType attribute;

			// Every class name must resolve; an unknown one throws before the attribute is looked
			// up.
			object[] currentNames = objectClassNames;
			NtdsObjectClass[] classes = NtdsObjectClass.ToArray(currentNames, this.schema);
			attribute = this.schema.GetAttributeType(attributeOidOrName);

			foreach (NtdsObjectClass objectClass in classes)
			{
				// Only each class's own required list is searched; superiors and content rules are
				// not.
				if (objectClass.RequiredAttributes.Contains(attribute))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the value indicating whether the attribute is human readable.
		/// </summary>
		/// <param name="oidOrName">Name or OID of an attribute in the cache.</param>
		/// <returns><b>True</b> if the attribute is human readable; <b>False</b> otherwise.</returns>
		/// <exception cref="SchemaItemNotFoundException"> OID not found.</exception>
		/// <exception cref="ArgumentNullException"><b>oidOrName</b> is null.</exception>
		/// <exception cref="ArgumentException"><b>oidOrName</b> is empty string.</exception>
		public bool IsHumanReadableAttribute(string oidOrName)
		{
			return this.schema.GetAttributeType(oidOrName).NtdsAttributeSyntax.IsHumanReadable;
		}

		/// <summary>
		/// Gets the main object class out of the given array of object classes.
		/// </summary>
		/// <param name="objectClassNames">The names of the classes to loop up the structural object class base on.</param>
		/// <returns>The structural object class.</returns>
		/// <exception cref="SchemaItemNotFoundException">The structural objectClass cannot be found.</exception>
		public NtdsObjectClass GetMainObjectClass(string[] objectClassNames)
		{
			object[] currentObjectClassNames = objectClassNames;
			return GetMainObjectClass(NtdsObjectClass.ToArray(currentObjectClassNames, this.schema));
		}

		/// <summary>
		/// Gets the main object class out of the given array of object classes.
		/// </summary>
		/// <param name="objectClasses">The classes to loop up the structural object class base on. Cannot    be null.</param>
		/// <returns>The structural object class.</returns>
		/// <exception cref="SchemaItemNotFoundException">The structural objectClass cannot be found.</exception>
		/// <exception cref="ArgumentNullException">Parameter <b>objectClasses</b> is null.</exception>
		public static NtdsObjectClass GetMainObjectClass(IList<NtdsObjectClass> objectClasses)
		{
			if (objectClasses == null)
			{
				throw new ArgumentNullException("objectClasses");
			}

			// The main class is the first structural class in list order that is not a superior of
			// any other class in the list. For example, given top, person and user, where user
			// derives from person, user is returned.
			for (int i = 0; i < objectClasses.Count; ++i)
			{
				if (objectClasses[i].Kind == ObjectClassKind.Structural)
				{
					bool isMain = true;

					for (int j = 0; j < objectClasses.Count; ++j)
					{
						// The second Kind check always holds here because the outer condition
						// already tested it.
						if (i != j && objectClasses[i].Kind == ObjectClassKind.Structural && objectClasses[j].Superiors.Contains(objectClasses[i]))
						{
							isMain = false;
							break;
						}
					}

					if (isMain)
					{
						return objectClasses[i];
					}
				}
			}

			throw new SchemaItemNotFoundException(ServerInfoStrings.ErrorCantFindStructuralObjectclass);
		}
		#endregion

		/// <summary>
		/// Depth-first walk that adds a class and then its superiors; the ContainsKey check stops
		/// revisits, so shared ancestors are added once.
		/// </summary>
		private static void CollectSuperiors(NtdsObjectClass objectClass, Dictionary<NtdsObjectClass, object> accumulator)
		{
			if (!accumulator.ContainsKey(objectClass))
			{
				accumulator.Add(objectClass, null);

				foreach (NtdsObjectClass baseClass in objectClass.Superiors)
				{
					CollectSuperiors(baseClass, accumulator);
				}
			}
		}

		#region Default UI attributes creation
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		static HashSet<string> CreateDefaultUIAttributes()
		{
			// Names are matched case-insensitively; the set may include names that are not in the
			// schema.
			return new HashSet<string>(StringComparer.OrdinalIgnoreCase)
			{
"info","notes","streetAddress","homePostalAddress","assistant","audio","businessCategory","bytesPerMinute","carLicense","codePage","cn","company","c","defaultGroup","defaultPriority","department","departmentNumber","description","destinationIndicator","displayName","division","documentAuthor","documentIdentifier","documentLocation","documentPublisher","documentTitle","documentVersion","dc","driverName","driverVersion","mail","employeeID","employeeNumber","employeeType","facsimileTelephoneNumber","generationQualifier","givenName","groupType","homeDirectory","homeDrive","houseIdentifier","host","initials","internationalISDNNumber","memberOf","jpegPhoto","labeledURI","lastLogonTimestamp","localeID","l","location","logonHours","thumbnailLogo","machineRole","managedBy","managedObjects","manager","member","operatingSystem","operatingSystemHotfix","operatingSystemServicePack","operatingSystemVersion","ou","otherMailbox","middleName","owner","personalTitle","otherFacsimileTelephoneNumber","otherHomePhone","homePhone","ipPhone","otherIpPhone","primaryInternationalISDNNumber","otherMobile","mobile","otherTelephone","otherPager","pager","photo","physicalDeliveryOfficeName","physicalLocationObject","thumbnailPhoto","portName","postOfficeBox","postalAddress","postalCode","preferredDeliveryMethod","preferredLanguage","printAttributes","printBinNames","printCollate","printColor","printDuplexSupported","printEndTime","printFormName","printKeepPrintedJobs","printLanguage","printMACAddress","printMaxCopies","printMaxResolutionSupported","printMaxXExtent","printMaxYExtent","printMediaReady","printMediaSupported","printMemory","printMinXExtent","printMinYExtent","printNetworkAddress","printNotify","printNumberUp","printOrientationsSupported","printOwner","printPagesPerMinute","printRate","printRateUnit","printSeparatorFile","printShareName","printSpooling","printStaplingSupported","printStartTime","printStatus","printerName","priority","name","registeredAddress","directReports","roomNumber","secretary","seeAlso","st","street","sn","telephoneNumber","teletexTerminalIdentifier","telexNumber","primaryTelexNumber","co","title","uid","userAccountControl","comment","userParameters","userPrincipalName","sAMAccountName","userSharedFolder","userSharedFolderOther","versionNumber","whenChanged","whenCreated","wWWHomePage","Url","o","anr","mailNickname","homeMDB","textEncodedORAddress","extensionAttribute1","extensionAttribute2","extensionAttribute3","extensionAttribute4","extensionAttribute5","extensionAttribute6","extensionAttribute7","extensionAttribute8","extensionAttribute9","extensionAttribute10","extensionAttribute11","extensionAttribute12","extensionAttribute13","extensionAttribute14","extensionAttribute15","altRecipient","displayNamePrintable","proxyAddresses","adm-DomainDN","adm-ParentDN","accountExpires"
			};
		}
		#endregion
	}
}
