/*
 * Declares the COM-visible contract through which COM and script clients work with criteria:
 * object types that map to compound criteria items, simple items that hold a property, operator
 * and values, and formatter and schema objects that describe and check those items. It also covers
 * custom commands, their arguments and parameters, whose ResolveValueReferences methods each
 * return warnings in an out string array. Two directory value interfaces are imported from outside
 * rather than exported. The file ends with the integer enums used for Exchange operations and
 * recipient state. Nothing here carries an implementation, so the attributes on each member decide
 * how strings, arrays and variants cross the COM boundary.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Directory.Criteria;
using LogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator;

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
	#region IAdmCriteria interface

	/// <summary>
	/// The Guid is the interface ID that clients query for, and InterfaceIsDual exposes the members
	/// both through the vtable and through IDispatch, so scripts can late-bind. Changing the Guid,
	/// or reordering or inserting members, breaks any client compiled against the existing vtable
	/// layout. The same holds for every interface in this file.
	/// </summary>
	[Guid("D00AB88D-BB8D-439B-B598-1A44AACA0C71")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCriteria
	{
		string[] ObjectTypes { get; }

		/// <summary>
		/// AddType takes and GetCriteriaFor returns IAdmCompoundCriteriaItem, so a compound item
		/// made here is the kind a caller attaches to an object type. The simple and advanced
		/// factories return the other item kinds.
		/// </summary>
		IAdmCompoundCriteriaItem CreateCompound();
		IAdmSimpleCriteriaItem CreateSimple();
		IAdmAdvancedCriteriaItem CreateAdvanced();

		/// <summary>
		/// MarshalAs Struct sends the result as a VARIANT, so the signature fixes no interface
		/// type. A managed caller gets a plain object and must cast it to whichever criteria
		/// interface it expects.
		/// </summary>
		[return:MarshalAs(UnmanagedType.Struct)]
		object CreateFromJson(string jsonArg);

		IAdmCriteria Clone();

		/// <summary>
		/// A managed call such as a.Equals(b), where b is typed IAdmCriteria, binds to this
		/// overload as the better match. If b is typed object, the call binds to object.Equals
		/// instead.
		/// </summary>
		bool Equals(IAdmCriteria criteriaArg);
		IAdmCompoundCriteriaItem GetCriteriaFor(string objectTypeArg);

		/// <summary>
		/// The overload takes an already built compound item object and links it to objectTypeArg.
		/// </summary>
		void AddType(string objectTypeArg, IAdmCompoundCriteriaItem criteriaItemArg);
		/// <summary>
		/// Same name as the overload above but takes the item as a string. COM dispatch cannot
		/// overload by name, so the type library exporter gives one of the two a decorated name,
		/// such as AddType_2, for script clients.
		/// </summary>
		void AddType(string objectTypeArg, string criteriaItemArg);

		void RemoveType(string objectTypeArg);
		void RemoveAllTypes();

		/// <summary>
		/// operatorArg is the Daldalio.Adaxes.Directory.Criteria.LogicalOperator brought in by the
		/// using alias at the top of the file. It is not any interop enum of the same name.
		/// </summary>
		IAdmCriteria MergeWith(IAdmCriteria otherArg, LogicalOperator operatorArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
	#region IADmCriteriaFormatter interface

	/// <summary>
	/// One method describes a single item and needs the object type passed in. The other takes a
	/// whole IAdmCriteria, which already exposes its own ObjectTypes, so it asks for none. Both
	/// return BSTR text and accept parameters and validation settings alongside the formatting
	/// options.
	/// </summary>
	[Guid("32DFFC0D-600D-495D-B236-E306EDE9A038")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCriteriaFormatter
	{
		/// <summary>
		/// Supplies the service context the formatter works in, the same context type the schema's
		/// Init methods take.
		/// </summary>
		void Init(IAdmServiceContext contextArg);


		/// <summary>
		/// itemArg is typed as the base IAdmCriteriaItem, so an IAdmSimpleCriteriaItem, which
		/// derives from it, can be passed directly.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDescription(IAdmCriteriaItem itemArg, string objectTypeArg, CriteriaFormattingOptions optionsArg,
			Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameter[] parametersArg,
			IAdmCriteriaValidationParams validationParamsArg);


		[return: MarshalAs(UnmanagedType.BStr)]
		string GetCriteriaDescription(IAdmCriteria criteriaArg, CriteriaFormattingOptions optionsArg,
			Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameter[] parametersArg,
			IAdmCriteriaValidationParams validationParamsArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
	#region IAdmCriteriaProperty interface

	/// <summary>
	/// Name, Syntax, MultiValued and IsParameter take no arguments. GetDisplayName and CanBeEmpty
	/// take an object type, so the interface lets their answers differ per object type for the same
	/// property.
	/// </summary>
	[Guid("0C827B62-74B4-42B6-AAFD-E5DB6DC1FE6C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCriteriaProperty
	{
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// The syntax type comes from the directory schema namespace rather than an interop enum,
		/// so COM clients see that type's underlying integer values.
		/// </summary>
		Daldalio.Adaxes.Directory.Schema.SyntaxType Syntax { get; }
		bool MultiValued { get; }
		bool IsParameter { get; }

		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDisplayName([In, MarshalAs(UnmanagedType.BStr)] string objectType);

		/// <summary>
		/// The [In] BSTR is passed one way only, so any change the callee makes to the string is
		/// not copied back to the caller.
		/// </summary>
		bool CanBeEmpty([In, MarshalAs(UnmanagedType.BStr)] string objectType);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
	#region IADmCriteriaSchema interface

	/// <summary>
	/// There are two ways to initialise the schema: with a context alone, or with a context plus
	/// one object type. SetParameters passes in parameters separately from initialisation.
	/// </summary>
	[Guid("2EDD510F-B287-4BC8-9719-3C7B7DAC4F75")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCriteriaSchema
	{
		void Init(IAdmServiceContext contextArg);
		/// <summary>
		/// Takes the same context as Init plus an object type name, in the same form the other
		/// members take as objectTypeArg.
		/// </summary>
		void InitForObjectType(IAdmServiceContext contextArg, string objectTypeArg);

		void SetParameters(Adsi.Parameters.IAdmParameter[] parametersArg);

		IAdmCriteriaObjectType[] GetObjectTypes();
		IAdmCriteriaObjectType GetObjectType(string nameArg); 

		/// <summary>
		/// GetProperties and GetDefaultProperty are keyed by object type, while GetProperty below
		/// looks a property up by name alone.
		/// </summary>
		IAdmCriteriaProperty[] GetProperties(string objectTypeArg);

		IAdmCriteriaProperty GetDefaultProperty(string objectTypeArg);

		IAdmCriteriaProperty GetProperty(string nameArg);

		/// <summary>
		/// Checks one criteria item against the validation parameters and returns the result as a
		/// BSTR string.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string Validate(IAdmCriteriaItem itemArg, IAdmCriteriaValidationParams parametersArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Criteria
{
	#region IAdmSimpleCriteriaItem interface

	/// <summary>
	/// A simple item holds one condition: a property name, an operator given as text, and one or
	/// more values. It inherits the base IAdmCriteriaItem members.
	/// </summary>
	[Guid("205AE4C6-4DB9-4061-A4CA-DC69EB0056D5")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSimpleCriteriaItem : IAdmCriteriaItem
	{
		string Property { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// The operator is a free-form string, not an enum, so the interface itself limits it to no
		/// fixed set of operators.
		/// </summary>
		string Operator { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// Both accessors marshal a SAFEARRAY of VT_VARIANT, the array form that scripting
		/// languages produce natively. Each element is its own VARIANT, so one array can mix
		/// strings, numbers and objects.
		/// </summary>
		object[] Value { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)]
			get;
			[param: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
			set; }

		/// <summary>
		/// Typed with the directory-layer LogicalOperator brought in by the using alias, the same
		/// type MergeWith takes, not an interop enum.
		/// </summary>
		LogicalOperator ValueLogicalOperator { get; set; }
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.CustomCommands
{
	#region IAdmCustomCommand interface

	/// <summary>
	/// Derives from the business rule interface, so a custom command also exposes every member of
	/// IAdmBusinessRule, alongside the command name, ID, icon and parameters declared here.
	/// </summary>
	[Guid("79236E73-3D13-4F33-B6DE-7EFEE3CDC28D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCustomCommand : Daldalio.Adaxes.Interop.Adsi.BusinessRules.IAdmBusinessRule
	{
		/// <summary>
		/// CommandName and CommandID have only getters, while Confirmation, CommandIcon and
		/// Parameters can also be set through this interface.
		/// </summary>
		string CommandName { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string CommandID { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string Confirmation { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// The icon crosses COM as a VARIANT in both directions, so its concrete type is not fixed
		/// by the signature.
		/// </summary>
		object CommandIcon { [return: MarshalAs(UnmanagedType.Struct)]get; [param: In, MarshalAs(UnmanagedType.Struct)]set; }
		/// <summary>
		/// The SAFEARRAY uses VT_DISPATCH, so each element travels as an IDispatch pointer that
		/// script clients can late-bind. The dual parameter interfaces qualify for this.
		/// </summary>
		Parameters.IAdmParameter[] Parameters { [return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_DISPATCH)]get; [param: In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_DISPATCH)]set; }

		/// <summary>
		/// The parameter kind is chosen by ADM_PARAMETERTYPE_ENUM, and the result is returned
		/// through the common IAdmParameter interface.
		/// </summary>
		Parameters.IAdmParameter CreateParameter(Parameters.ADM_PARAMETERTYPE_ENUM typeArg);

		/// <summary>
		/// Gives an IAdmCustomCommandArguments, the type ResolveValueReferences below takes as
		/// argumentsArg.
		/// </summary>
		IAdmCustomCommandArguments CreateArguments();


		/// <summary>
		/// Resolves value references in textArg against a target object and a set of arguments,
		/// returning the text as a BSTR. Any warnings come back in an out SAFEARRAY of BSTR. The
		/// arguments and parameter interfaces declare matching ResolveValueReferences methods with
		/// the same out warnings array.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		string ResolveValueReferences([In, MarshalAs(UnmanagedType.Interface)] IAdmTop targetObjectArg,
								   [In, MarshalAs(UnmanagedType.Interface)] IAdmCustomCommandArguments argumentsArg,
								   [In, MarshalAs(UnmanagedType.BStr)] string textArg,
								   [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] warningsArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.CustomCommands
{
	#region IAdmCustomCommandArguments interface

	/// <summary>
	/// Attribute order does not matter: Guid placed after InterfaceType has the same effect as in
	/// the other declarations.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("226C663D-2B27-4375-91AD-45F74FDE1827")]
	[ComVisible(true)]
	public interface IAdmCustomCommandArguments : IAdmArguments
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		String CustomCommandId { get; }

		/// <summary>
		/// Returns an IAdmCustomCommandArguments rather than text, so the result can be used again
		/// wherever arguments are expected. Warnings come back through the same out BSTR array
		/// pattern as on the command.
		/// </summary>
		IAdmCustomCommandArguments ResolveValueReferences(IAdmTop targetObjectArg,
														  [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)]out string[] warningsArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.CustomCommands
{
	#region IAdmCustomCommandInfo interface

	/// <summary>
	/// Every member is read-only except Parameters, which also has a setter.
	/// </summary>
	[Guid("C968F31A-855D-4B21-82A7-020AEEA49B44")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCustomCommandInfo
	{
		[return: MarshalAs(UnmanagedType.BStr)]
		string Name { get; }
		[return: MarshalAs(UnmanagedType.BStr)]
		string DN { get; }
		[return: MarshalAs(UnmanagedType.BStr)]
		string Description { get; }
		[return: MarshalAs(UnmanagedType.Struct)]
		object Icon { get; }
		bool Disabled { get; }
		[return: MarshalAs(UnmanagedType.BStr)]
		string Id { get; }
		[return: MarshalAs(UnmanagedType.BStr)]
		string Confirmation { get; }
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
		Parameters.IAdmParameter[] Parameters
		{
			get;
			[param: In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_DISPATCH)]
			set;
		}

		/// <summary>
		/// Returns the object type names as a SAFEARRAY of BSTR.
		/// </summary>
		[return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_BSTR)]
		string[] GetObjectTypes();
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.CustomCommands
{
	#region IAdmCustomCommandParameter interface

	/// <summary>
	/// Inherits all of IAdmParameter and adds only reference resolution, which returns the
	/// parameter interface type instead of a string.
	/// </summary>
	[Guid("409FF96B-B352-4D52-ABB0-F224862C9FD4")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCustomCommandParameter : Parameters.IAdmParameter
	{
		IAdmCustomCommandParameter ResolveValueReferences(
			[In, MarshalAs(UnmanagedType.Interface)] IAdmTop targetObjectArg,
			[MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] warningsArg);
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.DataTypes
{
	#region IADsDNWithBinary interface

	/// <summary>
	/// ComImport marks this as an existing COM interface that the runtime calls through rather than
	/// exports, so it carries no ComVisible. Its member order must match the native interface's
	/// vtable exactly.
	/// </summary>
	[ComImport]
	[Guid("7E99C0A2-F935-11D2-BA96-00C04FB6D0D1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsDNWithBinary
	{
		/// <summary>
		/// The binary part crosses as a VARIANT, so managed callers receive an object and must cast
		/// it to the array type they expect.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Struct)]
		object BinaryValue { get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		[return: MarshalAs(UnmanagedType.BStr)]
		string DNString { get; [param: MarshalAs(UnmanagedType.BStr)] set; }
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.DataTypes
{
	#region IADsDNWithString interface

	/// <summary>
	/// Like the DN-with-binary interface, this is imported rather than exported. It pairs a DN
	/// string with a plain string value instead of a binary one.
	/// </summary>
	[ComImport]
	[Guid("370DF02E-F934-11D2-BA96-00C04FB6D0D1")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsDNWithString
	{
		string DNString { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		string StringValue { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGEOPS_ENUM enum

	/// <summary>
	/// Every member has an explicit value, and COM clients see only these integers. Renumbering or
	/// inserting a member in the middle would change the meaning of values already compiled into
	/// callers, so new members go at the end.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_EXCHANGEOPS_ENUM
	{
		/// <summary>
		/// Values 0 to 3 use the same numbers and names as ADM_EXCHANGETASKTYPE_ENUM, but value 4
		/// differs between the two enums (MOVE_MAILBOX here, CREATELINKEDMAILBOX there). A numeric
		/// cast between them therefore only lines up for 0 to 3.
		/// </summary>
		ADM_EXCHANGEOPS_CREATE_MAILBOX = 0,
		ADM_EXCHANGEOPS_DELETE_MAILBOX = 1,
		ADM_EXCHANGEOPS_MAILENABLE = 2,
		ADM_EXCHANGEOPS_MAILDISABLE = 3,
		ADM_EXCHANGEOPS_MOVE_MAILBOX = 4,
		ADM_EXCHANGEOPS_REMOVEALLPROPS = 5,
		ADM_EXCHANGEOPS_SET_ALIAS = 6,
		/// <summary>
		/// Custom attributes 1 to 15 occupy values 7 to 21, so attribute n has value n + 6. For
		/// example, CUSTOMATTR10 is 16 and CUSTOMATTR15 is 21.
		/// </summary>
		ADM_EXCHANGEOPS_SET_CUSTOMATTR1 = 7,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR2 = 8,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR3 = 9,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR4 = 10,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR5 = 11,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR6 = 12,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR7 = 13,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR8 = 14,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR9 = 15,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR10 = 16,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR11 = 17,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR12 = 18,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR13 = 19,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR14 = 20,
		ADM_EXCHANGEOPS_SET_CUSTOMATTR15 = 21,
		ADM_EXCHANGEOPS_SET_PROXY_ADDRESSES = 22,
		ADM_EXCHANGEOPS_SET_SEND_AS = 23,
		ADM_EXCHANGEOPS_SET_MAIL_TIP = 24,
		ADM_EXCHANGEOPS_SET_GRANT_SEND_ON_BEHALF_TO = 25,
		ADM_EXCHANGEOPS_SET_FORWARDING_ADDRESS = 26,
		ADM_EXCHANGEOPS_SET_DELIVER_TO_MAILBOX_AND_FORWARD = 27,
		ADM_EXCHANGEOPS_SET_RECIPIENT_LIMITS = 28,
		ADM_EXCHANGEOPS_SET_ACCEPT_MESSAGES_ONLY_FROM = 29,
		ADM_EXCHANGEOPS_SET_REJECT_MESSAGES_FROM = 30,
		ADM_EXCHANGEOPS_SET_REQUIRE_SENDER_AUTHENTICATION = 31,
		ADM_EXCHANGEOPS_SET_BYPASS_MODERATION_FROM = 32,
		ADM_EXCHANGEOPS_SET_MODERATION_ENABLED = 33,
		ADM_EXCHANGEOPS_SET_MODERATED_BY = 34,
		ADM_EXCHANGEOPS_SET_SEND_MODERATION_NOTIFICATION_TYPE = 35,
		ADM_EXCHANGEOPS_SET_MESSAGE_MAX_RECEIVE_SIZE = 36,
		ADM_EXCHANGEOPS_SET_MESSAGE_MAX_SEND_SIZE = 37,
		ADM_EXCHANGEOPS_SET_EMAIL_ADDRESS_POLICY_ENABLED = 38,
		ADM_EXCHANGEOPS_SET_HIDDEN_FROM_EXCHANGE_ADDRESS_LIST = 39,
		ADM_EXCHANGEOPS_SET_SIMPLE_DISPLAY_NAME = 40,
		ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_QUOTA = 41,
		ADM_EXCHANGEOPS_SET_MAILBOX_ARCHIVE_WARNING_QUOTA = 42,
		ADM_EXCHANGEOPS_SET_MAILBOX_SHARING_POLICY = 43,
		ADM_EXCHANGEOPS_SET_MAILBOX_MANAGED_FOLDER_POLICY = 44,
		ADM_EXCHANGEOPS_SET_MAILBOX_USE_DATABASE_QUOTA_DEFAULTS = 45,
		ADM_EXCHANGEOPS_SET_MAILBOX_ISSUE_WARNING_QUOTA = 46,
		ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_QUOTA = 47,
		ADM_EXCHANGEOPS_SET_MAILBOX_PROHIBIT_SEND_RECEIVE_QUOTA = 48,
		ADM_EXCHANGEOPS_SET_MAILBOX_RETAIN_DELETED_ITEMS_FOR = 49,
		ADM_EXCHANGEOPS_SET_MAILBOX_DELETED_ITEM_RETENTION = 50,
		ADM_EXCHANGEOPS_SET_MAILBOX_ROLE_ASSIGNMENT_POLICY = 51,
		ADM_EXCHANGEOPS_SET_MAILBOX_ADDRESS_BOOK_POLICY = 52,
		ADM_EXCHANGEOPS_SET_MAILBOX_RETENTION_POLICY = 53,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UM = 54,
		ADM_EXCHANGEOPS_MAILBOX_FEATURE_UM_RESETPIN = 55,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY = 56,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_OPERATORNUMBER = 57,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_EXTENTIONS = 58,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_AUTOSPEECH = 59,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ALLOWUMCALLSFROMNONUSERS = 60,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_FAXENABLE = 61,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ANONYMOUSCANLEAVEMESSAGES = 62,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_CALLANSWERRULESENABLE = 63,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ACTIVESYNC = 64,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ACTIVESYNC_POLICY = 65,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_ARCHIVE = 66,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_ARCHIVE_NAME = 67,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_MAPI = 68,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OMA = 69,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWA = 70,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_OWA_POLICY = 71,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UIS = 72,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_UDN = 73,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_RETENTIONHOLD = 74,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_STARTDATE = 75,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_RETENTIONHOLD_ENDDATE = 76,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_LITIGATIONHOLD = 77,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_COMMENTS = 78,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_URL = 79,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OUTLOOKAPP = 80,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_POP3 = 81,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_USEDEFAULTS = 82,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_RETMSGMIMEFORMAT = 83,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_POP3_LEGACYPARAMS = 84,
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_IMAP = 85,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_USEDEFAULTS = 86,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_RETMSGMIMEFORMAT = 87,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_IMAP_LEGACYPARAMS = 88,
		ADM_EXCHANGEOPS_SET_MAILBOX_AUTOREPLY_CONFIG = 89,
		ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_SETTINGS = 90,
		ADM_EXCHANGEOPS_SET_MAILBOX_RIGHTS = 91,
		ADM_EXCHANGEOPS_SET_MAILUSER_USE_MAPI_RICHTEXT_FORMAT = 92,
		ADM_EXCHANGEOPS_SET_MAILUSER_EXTERNAL_ADDRESS = 93,
		ADM_EXCHANGEOPS_SET_MAILGROUP_MEMBER_DEPART_RESTRICTION = 94,
		ADM_EXCHANGEOPS_SET_MAILGROUP_MEMBER_JOIN_RESTRICTION = 95,
		ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_MANAGER = 96,
		ADM_EXCHANGEOPS_SET_MAILGROUP_REPORT_TO_ORIGINATOR = 97,
		ADM_EXCHANGEOPS_SET_MAILGROUP_OOF_MESSAGE_TO_ORIGINATOR = 98,
		ADM_EXCHANGEOPS_SET_MAILGROUP_EXPANSION_SERVER = 99,
		ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_LITIGATIONHOLD_DURATION = 100,
		ADM_EXCHANGEOPS_SET_RESOURCE_CAPACITY = 101,
		ADM_EXCHANGEOPS_SET_RESOURCE_DELEGATE = 102,
		ADM_EXCHANGEOPS_SET_FORWARD_REQUESTS_DELEGATES = 103,
		ADM_EXCHANGEOPS_SET_INPOLICY_REQUESTS_PROCESSING_MODE = 104,
		ADM_EXCHANGEOPS_SET_INPOLICY_BOOK_FROM_MODE = 105,
		ADM_EXCHANGEOPS_SET_INPOLICY_BOOK_FROM = 106,
		ADM_EXCHANGEOPS_SET_INPOLICY_REQUEST_FROM_MODE = 107,
		ADM_EXCHANGEOPS_SET_INPOLICY_REQUEST_FROM = 108,
		ADM_EXCHANGEOPS_SET_OUTPOLICY_REQUEST_FROM_MODE = 109,
		ADM_EXCHANGEOPS_SET_OUTPOLICY_REQUEST_FROM = 110,
		ADM_EXCHANGEOPS_SET_ALLOW_RECURRING_MEETINGS = 111,
		ADM_EXCHANGEOPS_SET_ALLOW_CONFLICTS = 112,
		ADM_EXCHANGEOPS_SET_SCHEDULE_ONLY_DURING_WORK_HOURS = 113,
		ADM_EXCHANGEOPS_SET_ENFORCE_SCHEDULING_HORIZON = 114,
		ADM_EXCHANGEOPS_SET_BOOKING_WINDOW_IN_DAYS = 115,
		ADM_EXCHANGEOPS_SET_MAXIMUM_DURATION_IN_MINUTES = 116,
		ADM_EXCHANGEOPS_SET_MEETING_ORGANIZER_REPLY = 117,
		ADM_EXCHANGEOPS_SET_SEND_ORGANIZER_INFO_ON_REQUEST_DECLINED = 118,
		ADM_EXCHANGEOPS_SET_DELETE_ATTACHMENTS = 119,
		ADM_EXCHANGEOPS_SET_DELETE_COMMENTS = 120,
		ADM_EXCHANGEOPS_SET_DELETE_SUBJECT = 121,
		ADM_EXCHANGEOPS_SET_DELETE_NON_CALENDAR_ITEMS = 122,
		ADM_EXCHANGEOPS_SET_ADD_ORGANIZER_TO_SUBJECT = 123,
		ADM_EXCHANGEOPS_SET_REMOVE_PRIVATE_PROPERTY = 124,
		ADM_EXCHANGEOPS_SET_TENTATIVE_PENDING_APPROVAL = 125,
		ADM_EXCHANGEOPS_SET_MOBILE_DEVICES = 126,
		ADM_EXCHANGEOPS_SET_MAILBOX_CALENDAR_PERMISSIONS = 127,
		/// <summary>
		/// The four conversion operations take consecutive values 128 to 131.
		/// </summary>
		ADM_EXCHANGEOPS_CONVERT_TO_REGULARMAILBOX = 128,
		ADM_EXCHANGEOPS_CONVERT_TO_SHAREDMAILBOX = 129,
		ADM_EXCHANGEOPS_CONVERT_TO_ROOMMAILBOX = 130,
		ADM_EXCHANGEOPS_CONVERT_TO_EQUIPMENTMAILBOX = 131,
		ADM_EXCHANGEOPS_MOD_EXCHANGE_PROPERTIES = 132,
		ADM_EXCHANGEOPS_SL_PRIMARY_SIP_ADDR = 133,
		ADM_EXCHANGEOPS_MOD_SIP_WITH_SL = 134,
		// Enabling Outlook Web App for devices, which the web interface's Exchange pages check.
		ADM_EXCHANGEOPS_ENABLE_MAILBOX_FEATURE_OWAFORDEVICES = 135,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGERECIPIENTLOCATION_ENUM enum

	/// <summary>
	/// NONE is zero, so an uninitialised field or a default(...) of this enum reads as NONE.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_EXCHANGERECIPIENTLOCATION_ENUM
	{
		ADM_EXCHANGERECIPIENTLOCATION_NONE			 = 0,
		ADM_EXCHANGERECIPIENTLOCATION_ONPREMISE		 = 1,
		ADM_EXCHANGERECIPIENTLOCATION_EXCHANGEONLINE = 2,
		ADM_EXCHANGERECIPIENTLOCATION_EXTERNAL		 = 3,
		ADM_EXCHANGERECIPIENTLOCATION_MASTERACCOUNT = 4,
		ADM_EXCHANGERECIPIENTLOCATION_LOCALARCHIVE = 5,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGERECIPIENTTYPE_ENUM enum

	/// <summary>
	/// NONE is zero, so an unset value of this type means no recipient type.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_EXCHANGERECIPIENTTYPE_ENUM
	{
		ADM_EXCHANGERECIPIENTTYPE_NONE          = 0,
		ADM_EXCHANGERECIPIENTTYPE_MAILENABLED   = 1,
		ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED= 2,
		ADM_EXCHANGERECIPIENTTYPE_CORRUPTED     = 3,
		ADM_EXCHANGERECIPIENTTYPE_SHAREDMAILBOX = 4,
		ADM_EXCHANGERECIPIENTTYPE_ROOMMAILBOX = 5,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGETASKTYPE_ENUM enum

	/// <summary>
	/// Five task kinds numbered 0 to 4. The first four share numbers with the Exchange operations
	/// enum.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_EXCHANGETASKTYPE_ENUM
	{
		ADM_EXCHANGETASKTYPE_CREATEMAILBOX		= 0,
		ADM_EXCHANGETASKTYPE_DELETEMAILBOX		= 1,
		ADM_EXCHANGETASKTYPE_MAILENABLE			= 2,
		ADM_EXCHANGETASKTYPE_MAILDISABLE		= 3,
		ADM_EXCHANGETASKTYPE_CREATELINKEDMAILBOX	= 4,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_ADDRTYPE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_ADDRTYPE_ENUM
	{
		/// <summary>
		/// SMTP is zero, so it is the value a default-initialised address type takes.
		/// </summary>
		ADM_EXCHANGE_ADDRTYPE_SMTP   = 0,
		ADM_EXCHANGE_ADDRTYPE_EUM    = 1,
		ADM_EXCHANGE_ADDRTYPE_CUSTOM = 2,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM enum

	/// <summary>
	/// The name says flag, but the enum has no [Flags] attribute and defines only 0 and 1, so
	/// combining values with bitwise OR produces nothing named.
	/// </summary>
	[ComVisible(true)]
	public enum ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM
	{
		ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE          = 0,
		ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED	= 1,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ENUM
	{
		/// <summary>
		/// Zero means no archive, so a default value reports no archive state.
		/// </summary>
		ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_NONE			 = 0,
		ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_LOCAL			 = 1,
		ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_HOSTEDPROVISIONED = 2,
		ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_HOSTEDPENDING	 = 3,
		ADM_EXCHANGE_ARCHIVEMAILBOX_STATE_ONPREMISE		 = 4,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_AUTOMAPINGSTATE_ENUM
	{
		/// <summary>
		/// UNKNOWN is zero, so an unset value reads as unknown rather than as enabled or disabled.
		/// </summary>
		ADM_EXCHANGE_AUTOMAPINGSTATE_UNKNOWN = 0,
		ADM_EXCHANGE_AUTOMAPINGSTATE_ENABLED = 1,
		ADM_EXCHANGE_AUTOMAPINGSTATE_DISABLED = 2,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM
	{
		ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE		 = 0,
		ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_AUTOUPDATE   = 1,
		ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_AUTOACCEPT   = 2,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_CALENDAR_RIGHT_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_CALENDAR_RIGHT_ENUM
	{
		/// <summary>
		/// Values 0 to 6 are contiguous, while CUSTOM sits apart at 1000. A range check such as
		/// value &lt;= 6 therefore accepts every named right except CUSTOM.
		/// </summary>
		ADM_EXCHANGE_CALENDAR_RIGHT_NONE		 = 0,
		ADM_EXCHANGE_CALENDAR_RIGHT_AVAILABILITYONLY = 1,
		ADM_EXCHANGE_CALENDAR_RIGHT_LIMITEDDETAILS = 2,
		ADM_EXCHANGE_CALENDAR_RIGHT_REVIEWER       = 3,
		ADM_EXCHANGE_CALENDAR_RIGHT_EDITOR         = 4,
		ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATE       = 5,
		ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATEANDPRIVATEEVENTS = 6,
		ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM = 1000,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM

	/// <exclude />
	[ComVisible(true)]
	public enum ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM
	{
		/// <summary>
		/// Three message types: internal is zero and therefore the default, external is one, and
		/// custom is two.
		/// </summary>
		ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_INTERNAL = 0,
		ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_EXTERNAL = 1,
		ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_CUSTOM   = 2,
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM
	{
		/// <summary>
		/// NONE is zero, then KNOWN and ALL follow.
		/// </summary>
		ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE		 = 0,
		ADM_EXCHANGE_EXTERNALAUDIENCETYPE_KNOWN      = 1,
		ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ALL        = 2
	}

	#endregion
}

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
	#region ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM enum

	[ComVisible(true)]
	public enum ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM
	{
		/// <summary>
		/// ALLACCEPT is zero, so a default-initialised processing mode reads as ALLACCEPT.
		/// </summary>
		ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLACCEPT  = 0,
		ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ALLREQUEST = 1,
		ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_CUSTOM     = 2,
	}

	#endregion
}
