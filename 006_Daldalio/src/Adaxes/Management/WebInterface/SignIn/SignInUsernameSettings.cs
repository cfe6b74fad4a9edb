using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn.RedirectionConditions;

namespace Daldalio.Adaxes.Management.WebInterface.SignIn
{
	#region SignInUsernameSettings

	/// <summary>
	/// Serialized under its own root and namespace. The attributes and element names below form the
	/// stored XML format, so renaming them breaks settings that are already stored.
	/// </summary>
	[XmlRoot("signInUsernameSettings", Namespace = "http://daldalio.com/adaxes")]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Inherited from old implementation.")]
	public class SignInUsernameSettings :
		Common.ConfigurationSettingsContainer
	{
		#region Data Members

		private bool defaultDomainEnabled;
		private string defaultDomain;
		private string[] usernameProperties;
		private bool exampleTextEnabled;
		private string exampleText;
		private bool rememberUsernameEnabled;

		#endregion Data Members

		#region Properties

		[XmlAttribute(AttributeName = "defaultDomainEnabled")]
		public bool DefaultDomainEnabled
		{
			get => defaultDomainEnabled;
			set => defaultDomainEnabled = value;
		}

		[XmlAttribute(AttributeName = "defaultDomain")]
		public string DefaultDomain
		{
			get => defaultDomain;
			set => defaultDomain = value;
		}

		[XmlElement("usernameProperties", Namespace = "http://daldalio.com/adaxes")]
		public string[] UsernameProperties
		{
			get
			{
				// The getter never returns null. When no list was set it returns an empty array;
				// otherwise it returns a copy, so callers cannot change the stored list through
				// the result.
				return usernameProperties is not null ? (string[])usernameProperties.Clone() : Array.Empty<string>();
			}
			set
			{
				// Null and empty entries are dropped on every assignment, including during XML
				// deserialization. For example, {"mail", "", null, "cn"} is stored as {"mail",
				// "cn"}. A null value stays null, and the getter reports it as empty.
				usernameProperties = value is not null ?
					value
						.Where(item => !string.IsNullOrEmpty(item))
						.ToArray() :
					null;
			}
		}

		[XmlAttribute(AttributeName = "exampleTextEnabled")]
		public bool ExampleTextEnabled
		{
			get => exampleTextEnabled;
			set => exampleTextEnabled = value;
		}

		[XmlAttribute(AttributeName = "exampleText")]
		public string ExampleText
		{
			get => exampleText;
			set => exampleText = value;
		}

		[XmlAttribute(AttributeName = "rememberUsernameEnabled")]
		public bool RememberUsernameEnabled
		{
			get => rememberUsernameEnabled;
			set => rememberUsernameEnabled = value;
		}

		#endregion Properties

		#region Methods

		#region Dto

		/// <summary>
		/// The DTO receives a copy of the username properties, never the stored array.
		/// </summary>
		public SignInUsernameSettingsDto ToDto()
		{
			var dto = new SignInUsernameSettingsDto
			{
				DefaultDomainEnabled = DefaultDomainEnabled,
				DefaultDomain = DefaultDomain,
				UsernameProperties = UsernameProperties,
				ExampleTextEnabled = ExampleTextEnabled,
				ExampleText = ExampleText,
				RememberUsername = RememberUsernameEnabled,
			};

			return dto;
		}

		public void FromDto(SignInUsernameSettingsDto dto)
		{
			DefaultDomainEnabled = dto.DefaultDomainEnabled;
			DefaultDomain = dto.DefaultDomain;
			// A null list from the DTO is kept as null, which the getter then reports as an empty
			// array.
			UsernameProperties = dto.UsernameProperties;
			ExampleTextEnabled = dto.ExampleTextEnabled;
			ExampleText = dto.ExampleText;
			RememberUsernameEnabled = dto.RememberUsername;
		}

		#endregion Dto

		#endregion Methods
	}

	#endregion SignInUsernameSettings

	#region WebInterfaceSelectionRule

	/// <summary>
	/// <para><see cref="T:WebInterfaceSelectionRule" /> is a class representing
	/// a rule used to determine target type of a browser. The rule contains
	/// a target type and a set of conditions to be evaluated to determine whether the
	/// current client matches the guidelines specified in this rule or not.</para>
	/// </summary>
	/// <remarks>
	/// <para>The class is also used to serialize/deserialize the Secure Sign In
	/// configuration instance.</para>
	/// <para>Only classes deriving from <see cref="T:RedirectionConditionBase" />
	/// may be added to the collection.</para>
	/// </remarks>
	public class WebInterfaceSelectionRule :
		Common.ConfigurationSettingsContainer
	{
		#region Data Members

		/// <summary>
		/// The collection is readonly and created once. XML restores it in place through
		/// ConditionsInternal instead of replacing it.
		/// </summary>
		private readonly RedirectionConditions.RedirectionConditionCollection conditions =
			new RedirectionConditions.RedirectionConditionCollection();
		private string webUIType;
		private Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM logicalOperator;

		#endregion Data Members

		#region Properties

		/// <summary>
		/// Gets or sets the target type. The selected rule returns this value to
		/// determine which type of Web Application corresponds to the current client.
		/// </summary>
		/// <value>Type of the target as a string.</value>
		[XmlAttribute(AttributeName = "webUIType")]
		public string WebUIType
		{
			get => webUIType;

			set => webUIType = value;
		}

		/// <summary>
		/// Excluded from XML. The value is stored as a number through LogicalOperatorInternal.
		/// </summary>
		[XmlIgnore]
		public Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM LogicalOperator
		{
			get => logicalOperator;

			set => logicalOperator = value;
		}

		[XmlIgnore]
		public RedirectionConditions.RedirectionConditionCollection Conditions => conditions;

		#region Serialization

		[XmlAttribute(AttributeName = "logicalOperator")]
		public int LogicalOperatorInternal
		{
			// The enum is written as its integer value. On read, any integer is cast back without
			// a range check.
			get => (int)LogicalOperator;
			set => LogicalOperator = (Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM)value;
		}

		[XmlArray(Namespace = "http://daldalio.com/adaxes", ElementName = "conditions")]
		[System.Xml.Serialization.XmlArrayItem("add")]
		public RedirectionConditions.RedirectionConditionHolder[] ConditionsInternal
		{
			// Holders are rebuilt on every get. Assigning them repopulates Conditions from the
			// holders.
			get => Conditions.ToHolders();
			set => Conditions.RestoreFromHolders(value);
		}

		#endregion Serialization

		#endregion Properties

		#region Methods

		#region Dto

		public WebInterfaceSelectionRuleDto ToDto()
		{
			// The DTO array has one slot per condition. A null item leaves its slot null instead
			// of shifting later conditions, so positions match the collection.
			int count = Conditions?.Count ?? 0;
			RedirectionConditionDtoBase[] conditionDtos = new RedirectionConditionDtoBase[count];
			for (int i = 0; i < count; i++)
			{
				var conditionBase = Conditions?.GetItem(i);
				if (conditionBase is not null)
				{
					conditionDtos[i] = conditionBase.ToDto();
				}
			}

			var result = new WebInterfaceSelectionRuleDto
			{
				WebInterface = Guid.TryParse(WebUIType, out var webUIGuid) ? webUIGuid : Guid.Empty,
				LogicalOperator = LogicalOperator,
				Conditions = conditionDtos,
			};

			return result;
		}

		public void FromDto(WebInterfaceSelectionRuleDto dto)
		{
			// Stored in the braced "B" form, "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
			// Guid.TryParse in ToDto accepts this form, so the value round-trips.
			WebUIType = dto.WebInterface.ToString("B");
			LogicalOperator = dto.LogicalOperator;
			// A null condition list leaves the current conditions untouched. An empty array clears
			// them.
			if (dto.Conditions is not null)
			{
				Conditions.Clear();
				foreach (var item in dto.Conditions)
				{
					// The concrete condition class is chosen by the DTO's type. It is filled
					// before it is added, so the collection only ever holds populated conditions.
					var condition = RedirectionConditions.RedirectionConditionCollection.Create(item.Type);
					condition.FromDto(item);
					Conditions.Add(condition);
				}
			}
		}

		#endregion Dto

		#region Overrides

		/// <summary>
		/// Reports the conditions collection as a child, so processing that walks child containers
		/// also reaches each condition.
		/// </summary>
		protected override void AddChildContainers(
		System.Collections.Generic.IList<Common.ConfigurationSettingsContainer> children)
		{
			if (children is null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			children.Add(conditions);
		}

		#endregion Overrides

		#region Serialization Overrides

		#region Xml Serialization

		/// <summary>
		/// Adds only the null check before the base processing.
		/// </summary>
		internal override void BeforeSerialization(IBeforeSerializationContext context)
		{
			if (context is null)
			{
				throw new ArgumentNullException("context");
			}

			base.BeforeSerialization(context);

		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			if (context is null)
			{
				throw new ArgumentNullException("context");
			}

			base.AfterDeserialization(context);
		}

		#endregion Xml Serialization

		#endregion Serialization Overrides

		#endregion Methods
	}

	#endregion WebInterfaceSelectionRule

	#region WebInterfaceSelectionRuleCollection

	/// <summary>
	/// <para><see cref="T:WebInterfaceSelectionRuleCollection" /> represents
	/// a collection of <see cref="T:WebInterfaceSelectionRule" /> instances.</para>
	/// </summary>
	public class WebInterfaceSelectionRuleCollection :
		Common.ConfigurationSettingsContainer,
		System.Collections.IEnumerable
	{
		#region Data Members

		/// <summary>
		/// Rules keep insertion order, and the index-based members below use that order.
		/// </summary>
		private readonly System.Collections.Generic.List<WebInterfaceSelectionRule>
			container = new System.Collections.Generic.List<WebInterfaceSelectionRule>();

		#endregion Data Members

		#region Properties

		public int Count => container.Count;

		#endregion Properties

		#region Methods

		public void Add(WebInterfaceSelectionRule item)
		{
			if (item is null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			container.Add(item);
		}

		/// <summary>
		/// XmlSerializer fills IEnumerable collections through an Add method. Any item that is not
		/// a WebInterfaceSelectionRule fails the cast with InvalidCastException.
		/// </summary>
		public void Add(object item)
		{
			if (item is null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			Add((WebInterfaceSelectionRule)item);
		}

		public void Clear()
		{
			container.Clear();
		}

		public WebInterfaceSelectionRule GetItem(int index)
		{
			if (index < 0 || index >= container.Count)
			{
				// An out-of-range index raises a COM-style exception built from this HRESULT, not
				// ArgumentOutOfRangeException.
				throw new Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463160, null).CreateException();
			}

			return container[index];
		}

		/// <summary>
		/// <para>Removes an item with a specified index from the collection.</para>
		/// </summary>
		/// <param name="index">The zero-based index of the WebInterfaceSelectionRule to remove.</param>
		public void Remove(int index)
		{
			if (index < 0 || index >= container.Count)
			{
				// Uses the same out-of-range error as GetItem.
				throw new Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463160, null).CreateException();
			}

			container.RemoveAt(index);
		}

		public static WebInterfaceSelectionRule Create()
		{
			return new WebInterfaceSelectionRule();
		}

		/// <summary>
		/// When overridden in a derived class, enumerates all child containers
		/// contained by the current instance of <see cref="ConfigurationSettingsContainer" />,
		/// including those added at run-time and those declared as class-level
		/// variables.
		/// </summary>
		protected override void AddChildContainers(
			System.Collections.Generic.IList<Common.ConfigurationSettingsContainer> children)
		{
			if (children is null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			// Each rule is reported as a child container, in list order.
			foreach (WebInterfaceSelectionRule rule in container)
			{
				children.Add(rule);
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return container.GetEnumerator();
		}

		#endregion Methods
	}

	#endregion WebInterfaceSelectionRuleCollection

	#region WebInterfaceSelectionSettings

	/// <summary>
	/// <para><see cref="T:WebInterfaceSelectionSettings" /> class provides properties
	/// to control options of selecting Web Application target type for browser to be
	/// redirected to.</para>
	/// </summary>
	/// <remarks>
	/// <para>The class is also used to serialize/deserialize the Secure Sign In
	/// configuration instance.</para>
	/// </remarks>
	[XmlRoot("targetWebUISelectionSettings", Namespace = "http://daldalio.com/adaxes")]
	public class WebInterfaceSelectionSettings :
		Common.ConfigurationSettingsContainer
	{
		/// <summary>
		/// Excluded from XML. The value is stored as a number through SelectionTypeInternal.
		/// </summary>
		private WebInterfaceRedirectionType selectionType;

		/// <summary>
		/// Gets or sets the type of Target Web Application Selection. If set to
		/// <see cref="WebInterfaceRedirectionType.Automatic"/> the application selects
		/// the target type automatically based on the list of rules, see
		/// <see cref="AutoSelection" />. If set to <see cref="WebInterfaceRedirectionType.Manual"/>
		/// the application uses the target type specified by <see cref="ManualSelection" />.
		/// </summary>
		/// <value>A value of <seealso cref="WebInterfaceRedirectionType" /> enumeration.</value>
		[XmlIgnore]
		public WebInterfaceRedirectionType SelectionType
		{
			get => selectionType;
			set => selectionType = value;
		}

		/// <summary>
		/// Gets or sets settings for manual selection of Target Web Application.
		/// </summary>
		[XmlElement("manualSelection", Namespace = "http://daldalio.com/adaxes")]
		public WebInterfaceSelectionSettingsManual ManualSelection
		{
			get => manualSelection;

			// Assigning null installs fresh defaults, so the getter never returns null. ToDto and
			// FromDto rely on this when they call into the sections without a check.
			set => manualSelection = value ?? new WebInterfaceSelectionSettingsManual();
		}

		/// <summary>
		/// Both sections start populated, so a document that lacks an element still yields usable
		/// defaults.
		/// </summary>
		private WebInterfaceSelectionSettingsManual manualSelection =
			new WebInterfaceSelectionSettingsManual();

		private WebInterfaceSelectionSettingsAuto autoSelection =
			new WebInterfaceSelectionSettingsAuto();

		/// <summary>
		/// Gets or sets settings for automatic selection of Target Web Application.
		/// </summary>
		[XmlElement("autoSelection", Namespace = "http://daldalio.com/adaxes")]
		public WebInterfaceSelectionSettingsAuto AutoSelection
		{
			get => autoSelection;

			// Same rule as ManualSelection: null is replaced with a new default instance.
			set => autoSelection =
				value ?? new WebInterfaceSelectionSettingsAuto();
		}

		#region Serialization

		[XmlAttribute(AttributeName = "selectionType")]
		public int SelectionTypeInternal
		{
			get => (int)SelectionType;
			// Integers are cast back to the enum unchecked, so undefined values are kept as they
			// are.
			set => SelectionType = (WebInterfaceRedirectionType)value;
		}
		#endregion Serialization

		#region Dto

		public WebInterfaceSelectionSettingsDto ToDto()
		{
			var result = new WebInterfaceSelectionSettingsDto
			{
				Type = SelectionType,
				ManualSelection = ManualSelection.ToDto(),
				AutoSelection = AutoSelection.ToDto(),
			};

			return result;
		}

		public void FromDto(WebInterfaceSelectionSettingsDto dto)
		{
			SelectionType = dto.Type;
			// A missing DTO section leaves the current section unchanged instead of resetting it.
			if (dto.ManualSelection is not null)
			{
				ManualSelection.FromDto(dto.ManualSelection);
			}
			if (dto.AutoSelection is not null)
			{
				AutoSelection.FromDto(dto.AutoSelection);
			}
		}

		#endregion Dto

		#region Overrides

		protected override void AddChildContainers(
		System.Collections.Generic.IList<Common.ConfigurationSettingsContainer> children)
		{
			if (children is null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			// Both sections are always reported, whichever selection type is active.
			children.Add(autoSelection);
			children.Add(manualSelection);
		}

		#endregion Overrides
	}

	#endregion WebInterfaceSelectionSettings

	#region WebInterfaceSelectionSettingsAuto

	/// <summary>
	/// <para><see cref="T:WebInterfaceSelectionSettingsAuto" /> class provides properties
	/// to control options of automatic selection of a Web Application target type.</para>
	/// </summary>
	/// <remarks>
	/// <para>The class is also used to serialize/deserialize the Secure Sign In
	/// configuration instance.</para>
	/// </remarks>
	[XmlRoot("targetWebUIAutoSelection", Namespace = "http://daldalio.com/adaxes")]
	public class WebInterfaceSelectionSettingsAuto :
		Common.ConfigurationSettingsContainer
	{
		#region Data Members

		private AutoRedirectionType autoSelectionType;
		private RedirectionFallbackType whenAutoSelectionFails;
		private string autoSelectionErrorMessage;

		#endregion Data Members

		#region Properties

		/// <summary>
		/// Gets or sets automatic redirection type.
		/// </summary>
		[XmlIgnore]
		public AutoRedirectionType AutoSelectionType
		{
			get => autoSelectionType;
			set => autoSelectionType = value;
		}

		/// <summary>
		/// <para>Gets the collection of rules to select the target type.</para>
		/// </summary>
		[XmlArray("rules", Namespace = "http://daldalio.com/adaxes")]
		[System.Xml.Serialization.XmlArrayItem("add", typeof(WebInterfaceSelectionRule))]
		public WebInterfaceSelectionRuleCollection Rules
		{
			get => rules;
			// A null assignment, such as one from the XML reader, becomes an empty collection, so
			// Rules is never null.
			set => rules = value ?? new WebInterfaceSelectionRuleCollection();
		}

		private WebInterfaceSelectionRuleCollection rules = new WebInterfaceSelectionRuleCollection();

		/// <summary>
		/// <para>Gets or sets target type used when target selection fails,
		/// i.e. no corresponding rule is selected or error occurs.</para>
		/// </summary>
		[XmlIgnore]
		public RedirectionFallbackType WhenAutoSelectionFails
		{
			get => whenAutoSelectionFails;

			set => whenAutoSelectionFails = value;
		}

		[XmlAttribute("autoSelectionErrorMessage")]
		public string AutoSelectionErrorMessage
		{
			get => autoSelectionErrorMessage;

			set => autoSelectionErrorMessage = value;
		}

		#region Serialization

		[XmlAttribute("autoSelectionType")]
		public int AutoSelectionTypeInternal
		{
			// Reads and writes the field directly. The enum is stored as its integer value and
			// cast back unchecked.
			get => (int)autoSelectionType;
			set => autoSelectionType = (AutoRedirectionType)value;
		}

		[XmlAttribute("whenAutoSelectionFails")]
		public int WhenAutoSelectionFailsInternal
		{
			get => (int)whenAutoSelectionFails;
			set => whenAutoSelectionFails = (RedirectionFallbackType)value;
		}

		#endregion Serialization

		#endregion Properties

		#region Dto

		public WebInterfaceSelectionSettingsAutoDto ToDto()
		{
			// Rules whose DTO comes back null are skipped, so the result can be shorter than
			// Rules.Count. Condition DTOs instead keep a null slot.
			int count = Rules?.Count ?? 0;
			var ruleDtos = new System.Collections.Generic.List<WebInterfaceSelectionRuleDto>(count);
			if (Rules is not null)
			{
				for (int i = 0; i < count; i++)
				{
					var ruleDto = Rules.GetItem(i)?.ToDto();
					if (ruleDto is not null)
					{
						ruleDtos.Add(ruleDto);
					}
				}
			}
			var result = new WebInterfaceSelectionSettingsAutoDto
			{
				AutoSelectionType = AutoSelectionType,
				Rules = ruleDtos.ToArray(),
				WhenAutoSelectionFails = WhenAutoSelectionFails,
				AutoSelectionErrorMessage = AutoSelectionErrorMessage,
			};

			return result;
		}

		public void FromDto(WebInterfaceSelectionSettingsAutoDto dto)
		{
			AutoSelectionType = dto.AutoSelectionType;
			WhenAutoSelectionFails = dto.WhenAutoSelectionFails;
			AutoSelectionErrorMessage = dto.AutoSelectionErrorMessage;
			// A null rule list keeps the existing rules. An empty array removes them all.
			if (dto.Rules is not null)
			{
				Rules.Clear();
				foreach (var item in dto.Rules)
				{
					// Each rule is built fully from its DTO before it is added, and DTO order is
					// kept.
					var rule = WebInterfaceSelectionRuleCollection.Create();
					rule.FromDto(item);
					Rules.Add(rule);
				}
			}
		}

		#endregion Dto

		#region Overrides

		protected override void AddChildContainers(
			System.Collections.Generic.IList<Common.ConfigurationSettingsContainer> children)
		{
			if (children is null)
			{
				throw new ArgumentNullException("children");
			}

			base.AddChildContainers(children);

			// The field is reported as the child; the property setter keeps it non-null.
			children.Add(rules);
		}

		#endregion Overrides
	}

	#endregion WebInterfaceSelectionSettingsAuto

	#region WebInterfaceSelectionSettingsManual

	/// <summary>
	/// <para><see cref="T:WebInterfaceSelectionSettingsManual" /> class provides properties
	/// to control options of selecting the target Web Application type manually.</para>
	/// </summary>
	/// <remarks>
	/// <para>The class is also used to serialize/deserialize the Secure Sign In
	/// configuration instance.</para>
	/// </remarks>
	[XmlRoot("targetWebUIManualSelection", Namespace = "http://daldalio.com/adaxes")]
	public class WebInterfaceSelectionSettingsManual :
		Common.ConfigurationSettingsContainer
	{
		#region Data Members

		private AvailableWebInterfacesMode availabilityOption;
		private string[] allowedOnly;
		private string[] deniedOnly;
		private bool defaultWebUITypeEnabled;
		private string defaultWebUIType;
		private bool rememberSelectedWebUITypeEnabled;

		#endregion Data Members

		#region Properties

		/// <summary>
		/// Gets or sets available targets.
		/// </summary>
		[XmlIgnore]
		public AvailableWebInterfacesMode AvailabilityOption
		{
			// Excluded from XML. The value is stored as a number through
			// AvailabilityOptionInternal.
			get => availabilityOption;
			set => availabilityOption = value;
		}

		/// <summary>
		/// Gets or sets a collection of target Web Applications.
		/// </summary>
		[XmlArray(Namespace = "http://daldalio.com/adaxes", ElementName = "allowedOnly")]
		[System.Xml.Serialization.XmlArrayItem("add", Namespace = "http://daldalio.com/adaxes")]
		public string[] AllowedOnly
		{
			get
			{
				// The getter never returns null, and a copy keeps callers from editing the stored
				// list. DeniedOnly follows the same rules.
				if (allowedOnly is null) return Array.Empty<string>();

				return (string[])allowedOnly.Clone();
			}
			set
			{
				// Null and empty entries are removed when the list is assigned. For example, {"a",
				// "", "b"} is stored as {"a", "b"}.
				allowedOnly = value is not null ?
					value
						.Where(item => !string.IsNullOrEmpty(item))
						.ToArray() :
					null;
			}
		}

		/// <summary>
		/// Gets or sets a collection of target Web Applications.
		/// </summary>
		[XmlArray(Namespace = "http://daldalio.com/adaxes", ElementName = "deniedOnly")]
		[System.Xml.Serialization.XmlArrayItem("add", Namespace = "http://daldalio.com/adaxes")]
		public string[] DeniedOnly
		{
			get
			{
				if (deniedOnly is null) return Array.Empty<string>();

				return (string[])deniedOnly.Clone();
			}
			set
			{
				deniedOnly = value is not null ?
					value
						.Where(item => !string.IsNullOrEmpty(item))
						.ToArray() :
					null;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the default target is used when
		/// manual target type selection fails.
		/// </summary>
		[XmlAttribute(AttributeName = "defaultWebUITypeEnabled")]
		public bool DefaultWebUITypeEnabled
		{
			get => defaultWebUITypeEnabled;
			set => defaultWebUITypeEnabled = value;
		}

		/// <summary>
		/// Gets or sets the default Target Web Application type.
		/// </summary>
		[XmlAttribute(AttributeName = "defaultWebUIType")]
		public string DefaultWebUIType
		{
			get => defaultWebUIType;
			set => defaultWebUIType = value;
		}

		/// <summary>
		/// Gets or sets whether to remember last selected Target Web Application type.
		/// </summary>
		[XmlAttribute("rememberSelectedWebUITypeEnabled")]
		public bool RememberSelectedWebUITypeEnabled
		{
			get => rememberSelectedWebUITypeEnabled;
			set => rememberSelectedWebUITypeEnabled = value;
		}

		[XmlAttribute(AttributeName = "availabilityOption")]
		public int AvailabilityOptionInternal
		{
			get => (int)AvailabilityOption;
			set => AvailabilityOption = (AvailableWebInterfacesMode)value;
		}

		#endregion Properties

		#region Dto

		public WebInterfaceSelectionSettingsManualDto ToDto()
		{
			var result = new WebInterfaceSelectionSettingsManualDto
			{
				AvailabilityOption = AvailabilityOption,
				AllowedOnly = AllowedOnly,
				DeniedOnly = DeniedOnly,
				DefaultWebInterfaceEnabled = DefaultWebUITypeEnabled,
				DefaultWebInterface = DefaultWebUIType,
				RememberSelectedWebInterface = RememberSelectedWebUITypeEnabled,
			};

			return result;
		}

		public void FromDto(WebInterfaceSelectionSettingsManualDto dto)
		{
			AvailabilityOption = dto.AvailabilityOption;
			// A null list from the DTO is stored as empty. After this call the field is never
			// null.
			AllowedOnly = dto.AllowedOnly ?? Array.Empty<string>();
			DeniedOnly = dto.DeniedOnly ?? Array.Empty<string>();
			DefaultWebUITypeEnabled = dto.DefaultWebInterfaceEnabled;
			// A null default in the DTO keeps the current default instead of clearing it.
			if (dto.DefaultWebInterface is not null)
			{
				DefaultWebUIType = dto.DefaultWebInterface;
			}
			RememberSelectedWebUITypeEnabled = dto.RememberSelectedWebInterface;
		}

		#endregion Dto

		#region Serialization Overrides

		#region Xml Serialization

		/// <summary>
		/// Delegates to the base. Unlike the rule class, this override adds no null check.
		/// </summary>
		internal override void BeforeSerialization(IBeforeSerializationContext context)
		{
			base.BeforeSerialization(context);
		}

		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			base.AfterDeserialization(context);
		}

		#endregion Xml Serialization

		#endregion Serialization Overrides
	}

	#endregion WebInterfaceSelectionSettingsManual
}
