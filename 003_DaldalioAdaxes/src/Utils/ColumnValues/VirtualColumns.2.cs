/*
 * Holds the identifiers of virtual report columns and a shared, case-insensitive registry that
 * maps each identifier to the VirtualColumn object computing its value, followed by several such
 * column classes. Each column names the directory properties a search must load, derives a raw
 * value from a search result, optionally formats it for display, and maps it to a named
 * ColumnValueGroup with an integer weight. The registry dictionary is built on first access under
 * a lock and reused afterwards. Titles and group names are read from LocalizationContext.Current
 * when they are requested.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumns

	/// <summary>
	/// The constants are the dictionary keys used by CreateColumns; callers reach the registry
	/// through Instance.
	/// </summary>
	public class VirtualColumns
	{
		public const string Parent = "adm-VirtualColumnParent";
		public const string Domain = "adm-VirtualColumnDomain";
		public const string Type = "adm-VirtualColumnType";

		/// <summary>
		/// Most of these account flags map to a shared VirtualColumnAccountOptions that receives
		/// the identifier; AccountExpired and ReadOnlyDomainController have their own classes.
		/// </summary>
		public const string AccountExpired = "adm-VirtualColumnAccountExpired";
		public const string AccountLockedOut = "adm-VirtualColumnAccountLockedOut";
		public const string CannotBeDelegated = "adm-VirtualColumnCannotBeDelegated";
		public const string Disabled = "adm-VirtualColumnDisabled";
		public const string KerberosPreAuthNotRequired = "adm-VirtualColumnKerberosPreAuthNotRequired";
		public const string MustChangePassword = "adm-VirtualColumnMustChangePassword";
		public const string PasswordExpired = "adm-VirtualColumnPasswordExpired";
		public const string PasswordNeverExpires = "adm-VirtualColumnPasswordNeverExpires";
		public const string PasswordNotRequired = "adm-VirtualColumnPasswordNotRequired";
		public const string ReadOnlyDomainController = "adm-VirtualColumnReadOnlyDomainController";
		public const string ReversiblePassword = "adm-VirtualColumnReversiblePassword";
		public const string SmartCardRequired = "adm-VirtualColumnSmartcardRequired";
		public const string TrustedForDelegation = "adm-VirtualColumnTrustedForDelegation";
		public const string UseAes = "adm-VirtualColumnUseAes";
		public const string UseDesEncryptionTypes = "adm-VirtualColumnUseDesEncryptionTypes";

		/// <summary>
		/// SecurityGroup maps to VirtualColumnSecurityGroup, while GroupScope and GroupType both
		/// map to VirtualColumnGroupType, differing only in the constructor flag (true for
		/// GroupScope).
		/// </summary>
		public const string SecurityGroup = "adm-VirtualColumnGroupTypeNoScope";
		public const string GroupScope = "adm-VirtualColumnGroupScope";
		public const string GroupType = "adm-VirtualColumnGroupTypeAndScope";
		public const string ComputerType = "adm-VirtualColumnComputerType";
		public const string AuthenticatorApps = "adm-VirtualColumnAuthenticatorApps";
		public const string GroupMembershipType = "adm-VirtualColumnGroupMembershipType";
		public const string GroupMembershipUpdateSchedule = "adm-VirtualColumnGroupMembershipUpdateSchedule";
		public const string GroupMembershipLastUpdateDuration = "adm-VirtualColumnGroupMembershipLastUpdateDuration";
		public const string Visibility = "adm-VirtualColumnVisibility";

		public const string DirectoryType = "adm-VirtualColumnDirectoryType";
		public const string Guest = "adm-VirtualColumnGuest";

		public const string Forest = "adm-VirtualColumnForest";

		public const string ManagedDomainStatus = "adm-VirtualColumnManagedDomainStatus";

		// Approval virtual columns.
		public const string ApprovalOperation = "adm-VirtualColumnApprovalOperation";
		public const string ApprovalInitiator = "adm-VirtualColumnApprovalInitiator";
		/// <summary>
		/// The three approval date columns read the same attribute,
		/// adm-ApprovalRequestProcessingTime, and differ only in their title.
		/// </summary>
		public const string ApprovalDateApproved = "adm-VirtualColumnApprovalDateApproved";
		public const string ApprovalDateDenied = "adm-VirtualColumnApprovalDateDenied";
		public const string ApprovalDateCancelled = "adm-VirtualColumnApprovalDateCancelled";
		public const string ApprovalApprovedBy = "adm-VirtualColumnApprovalApprovedBy";
		public const string ApprovalDeniedBy = "adm-VirtualColumnApprovalDeniedBy";
		public const string ApprovalStatus = "adm-VirtualColumnApprovalStatus";

		// Reports virtual columns.
		public const string ReportName = "adm-VirtualColumnReportName";
		public const string ReportSchedule = "adm-VirtualColumnReportSchedule";
		/// <summary>
		/// ReportFormat, ReportDelivery and ReportDocumentTitle are built with a null attribute
		/// name.
		/// </summary>
		public const string ReportFormat = "adm-VirtualColumnReportFormat";
		public const string ReportDelivery = "adm-VirtualColumnReportDelivery";
		public const string ReportDocumentTitle = "adm-VirtualColumnReportDocumentTitle";

		/// <summary>
		/// Created during type initialization and shared by all callers.
		/// </summary>
		private static readonly VirtualColumns instance = new VirtualColumns();
		public static VirtualColumns Instance { get { return instance; } }

		private readonly object syncRoot = new object();
		/// <summary>
		/// Stays null until the first read of Columns.
		/// </summary>
		private Dictionary<string, VirtualColumn> columns;

		public Dictionary<string, VirtualColumn> Columns {
			get {
				// Double-checked locking: the outer test skips the lock once the dictionary
				// exists, and the inner test keeps two racing threads from both building it.
				if (columns == null) {
					lock (syncRoot) {
						if (columns == null)
							columns = CreateColumns();
					}
				}
				return columns;
			}
		}

		public VirtualColumn GetColumn(string col) {
			VirtualColumn result;
			// Unknown identifiers give null; a null identifier makes the dictionary throw
			// ArgumentNullException.
			return Columns.TryGetValue(col, out result) ? result : null;
		}

		public bool IsVirtualColumn (string col) {
			return Columns.ContainsKey(col);
		}

		private static Dictionary<string, VirtualColumn> CreateColumns()
		{
			// Keys compare case-insensitively, so two identifiers differing only in case would
			// make this initializer throw ArgumentException on first access.
			return new Dictionary<string, VirtualColumn>(StringComparer.OrdinalIgnoreCase) {
				{ Parent, new VirtualColumnParent() },
				{ Domain, new VirtualColumnDomain() },
				{ Type, new VirtualColumnType() },
				{ AccountExpired, new VirtualColumnAccountExpired() },
				{ AccountLockedOut, new VirtualColumnAccountOptions( AccountLockedOut ) },
				{ PasswordExpired, new VirtualColumnAccountOptions( PasswordExpired ) },
				{ UseAes, new VirtualColumnAccountOptions( UseAes ) },

				{ ReadOnlyDomainController, new VirtualColumnRoDc() },
				{ CannotBeDelegated, new VirtualColumnAccountOptions( CannotBeDelegated ) },
				{ Disabled, new VirtualColumnAccountOptions( Disabled ) },
				{ KerberosPreAuthNotRequired, new VirtualColumnAccountOptions( KerberosPreAuthNotRequired ) },
				{ MustChangePassword, new VirtualColumnAccountOptions( MustChangePassword ) },
				{ PasswordNeverExpires, new VirtualColumnAccountOptions( PasswordNeverExpires ) },
				{ PasswordNotRequired, new VirtualColumnAccountOptions( PasswordNotRequired ) },
				{ ReversiblePassword, new VirtualColumnAccountOptions( ReversiblePassword ) },
				{ SmartCardRequired, new VirtualColumnAccountOptions( SmartCardRequired ) },
				{ TrustedForDelegation, new VirtualColumnAccountOptions( TrustedForDelegation ) },
				{ UseDesEncryptionTypes, new VirtualColumnAccountOptions( UseDesEncryptionTypes ) },
				{ SecurityGroup, new VirtualColumnSecurityGroup() },
				{ GroupScope, new VirtualColumnGroupType( true ) },
				{ GroupType, new VirtualColumnGroupType( false ) },
				{ ComputerType, new VirtualColumnComputerType() },
				{ AuthenticatorApps, new VirtualColumnAuthenticatorApps() },

				{ GroupMembershipType, new VirtualColumnGroupMembershipType() },
				{ GroupMembershipUpdateSchedule, new VirtualColumnGroupMembershipUpdateSchedule() },
				{ GroupMembershipLastUpdateDuration, new VirtualColumnGroupMembershipUpdateDuration() },
				{ Visibility, new VirtualColumnVisibility() },

				{ DirectoryType, new VirtualColumnDirectoryType() },
				{ Guest, new VirtualColumnGuest() },

				{ ApprovalOperation, new VirtualColumnApprovalOperation() },
				{ ApprovalInitiator, new VirtualColumnObjectId( InjectableResourceId.AdaxesVirtualColumnInitiator, "adm-ApprovalRequestorGuid", "adm-ApprovalRequestorDomain" ) },
				{ ApprovalDateApproved, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnDateApproved,
					SyntaxType.Timestamp, "adm-ApprovalRequestProcessingTime" ) },
				{ ApprovalDateDenied, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnDateDenied,
					SyntaxType.Timestamp, "adm-ApprovalRequestProcessingTime" ) },
				{ ApprovalDateCancelled, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnDateCancelled,
					SyntaxType.Timestamp, "adm-ApprovalRequestProcessingTime" ) },
				{ ApprovalApprovedBy, new VirtualColumnObjectId(
					InjectableResourceId.AdaxesVirtualColumnApprovedBy, "adm-ProcessedByGuid", "adm-ProcessedByObjectDomain" ) },
				{ ApprovalDeniedBy, new VirtualColumnObjectId(
					InjectableResourceId.AdaxesVirtualColumnDeniedBy, "adm-ProcessedByGuid", "adm-ProcessedByObjectDomain" ) },
				{ ApprovalStatus, new VirtualColumnApprovalStatus() },

				{ ReportName, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnReportName,
					SyntaxType.String, "name" ) },
				{ ReportSchedule, new VirtualColumnReportSchedule() },
				{ ReportFormat, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnReportFormat, SyntaxType.String, null ) },
				{ ReportDelivery, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnReportDelivery, SyntaxType.String, null ) },
				{ ReportDocumentTitle, new VirtualColumnGeneric( InjectableResourceId.AdaxesVirtualColumnReportDocumentTitle,
					SyntaxType.String, null ) },

				{ Forest, new VirtualColumnForest() },

				{ ManagedDomainStatus, new VirtualColumnManagedDomainStatus() }
			};
		}
	}

	#endregion VirtualColumns

	#region Virtual columns

	#region Security goup

	internal class VirtualColumnSecurityGroup : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString( InjectableResourceId.AdaxesVirtualColumnSecurityGroup );
			}
		}

		public override SyntaxType Syntax {
			get { return SyntaxType.Boolean; }
		}

		public override string[] GetPropertiesToLoad()
		{
			// The group type is decoded by GroupTypeValue, so the loaded properties must match
			// what it reads.
			return Adsi.Utils.GroupTypeValue.GetPropertiesToLoad();
		}

		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			return new Adsi.Utils.GroupTypeValue( searchResult ).Security;
		}

		public override ColumnValueGroup? GetGroupForValue( object value, string objectType )
		{
			// Any non-bool value, null included, gets no group.
			if ( !(value is bool) )
				return null;

			bool v = (bool)value;
			// True maps to the Security group with weight 0 and false to Distribution with weight
			// 1.
			return ( v ? groupSecurity : groupDistribution ).Value;
		}

		enum SecurityGroupWeight
		{
			Security = 0,
			Distribution = 1
		}

		/// <summary>
		/// The localized name is resolved on first use and cached per instance, so a later change
		/// of LocalizationContext.Current does not alter it.
		/// </summary>
		private readonly Lazy<ColumnValueGroup> groupSecurity = new Lazy<ColumnValueGroup>( () =>
			new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Security ), (int)SecurityGroupWeight.Security )
		);
		private readonly Lazy<ColumnValueGroup> groupDistribution = new Lazy<ColumnValueGroup>( () =>
			new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Distribution ), (int)SecurityGroupWeight.Distribution )
		);
	}

	#endregion Security goup

	#region Type

	internal class VirtualColumnType : VirtualColumn {
		public override string ColumnTitle {
			get {
				return LocalizationContext.Current.GetString( InjectableResourceId.AdaxesVirtualColumnType );
			}
		}

		public override SyntaxType Syntax {
			get { return SyntaxType.String; }
		}

		/// <summary>
		/// Known types get weights 1 to 5; any text not in groupMap gets 100.
		/// </summary>
		enum TypeGroupWeight {
			OU = 1,
			Container = 2,
			User = 3,
			Group = 4,
			Mailbox = 5,
			Other = 100
		}

		/// <summary>
		/// Keys match case-insensitively. InetOrgPerson shares the "User" group name and weight,
		/// and the five mailbox kinds share weight 5. The group names are fixed strings rather than
		/// localized ones.
		/// </summary>
		private readonly Dictionary<string, ColumnValueGroup> groupMap = new Dictionary<string, ColumnValueGroup>( StringComparer.OrdinalIgnoreCase ) {
			{ "Organizational unit", new ColumnValueGroup( "Organizational unit", (int)TypeGroupWeight.OU ) },
			{ "Container", new ColumnValueGroup( "Container", (int)TypeGroupWeight.Container ) },
			{ "User", new ColumnValueGroup( "User", (int)TypeGroupWeight.User ) },
			{ "InetOrgPerson", new ColumnValueGroup( "User", (int)TypeGroupWeight.User ) },
			{ "Group", new ColumnValueGroup( "Group", (int)TypeGroupWeight.Group ) },
			{ "Room mailbox", new ColumnValueGroup( "Room mailbox", (int)TypeGroupWeight.Mailbox ) },
			{ "Equipment mailbox", new ColumnValueGroup( "Equipment mailbox", (int)TypeGroupWeight.Mailbox ) },
			{ "Linked mailbox", new ColumnValueGroup( "Linked mailbox", (int)TypeGroupWeight.Mailbox ) },
			{ "Public folder mailbox", new ColumnValueGroup( "Public folder mailbox", (int)TypeGroupWeight.Mailbox ) },
			{ "System mailbox", new ColumnValueGroup( "System mailbox", (int)TypeGroupWeight.Mailbox ) },
		};

		public override string[] GetPropertiesToLoad() {
			// Only objectClass is requested; the adm-ObjectType branch in GetRawValue applies only
			// when a result already carries that property.
			return new[] { "objectClass" };
		}

		public override object GetRawValue( IAdmSearchResult searchResult, IGetColumnRawValueContext context ) {
			// Checks run in order: a missing result or type gives null; a result with objectClass
			// gives the schema display name of ObjectType; otherwise a non-empty adm-ObjectType is
			// returned as is; failing both, the display name of "top" is used.
			if ( searchResult == null || String.IsNullOrEmpty( searchResult.ObjectType ) )
				return null;

			if ( searchResult.ContainsProperty( "objectClass" ) )
				return ObjectClassNameHelper.GetObjectClassDisplayName( searchResult.ObjectType, context.ServiceContext.Schema, false );

			if ( searchResult.ContainsProperty( "adm-ObjectType" ) ) {
				string objType = AdmSearchResult.ExtractValue( searchResult, "adm-ObjectType" ) as string;
				if ( !String.IsNullOrEmpty( objType ) )
					return objType;
			}

			return ObjectClassNameHelper.GetObjectClassDisplayName( "top", context.ServiceContext.Schema, false );
		}

		public override ColumnValueGroup? GetGroupForValue( object value, string objectType ) {
			if ( value == null )
				return null;

			string text = value as string;
			if ( text == null )
				return null;

			ColumnValueGroup group;
			// Unlisted text becomes its own group; for example "Contact" yields a group named
			// "Contact" with weight 100.
			return groupMap.TryGetValue( text, out group ) ? group : new ColumnValueGroup( text, (int)TypeGroupWeight.Other );
		}
	}

	#endregion Type

	#region ReportSchedule

	public class VirtualColumnReportSchedule : VirtualColumn {

		public override string ColumnTitle {
			get {
				return LocalizationContext.Current.GetString( InjectableResourceId.AdaxesVirtualColumnReportSchedule );
			}
		}

		public override SyntaxType Syntax {
			get { return SyntaxType.Int32; }
		}

		public override string[] GetPropertiesToLoad() {
			return new[] { "adm-SchedulePeriodType" };
		}

		public override object GetRawValue( IAdmSearchResult searchResult, IGetColumnRawValueContext context ) {
			// Unlike the other columns here, a null search result throws instead of returning
			// null.
			ExceptionHelper.ThrowIfNull( searchResult, "searchResult" );

			// The raw value is returned unconverted and may be null.
			return searchResult.GetPropertyValue<object>( "adm-SchedulePeriodType" );
		}

		public override string FormatValue( object value ) {
			// An int is cast to the recurrence pattern enum and six patterns get their own
			// localized names; any other int, a non-int value or null gives Unknown.
			if ( value is int ) {
				int v = (int)value;
				var r = (Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM)v;
				return LocalizationContext.Current.GetString(
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE ? InjectableResourceId.Once :
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY ? InjectableResourceId.Hourly :
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY ? InjectableResourceId.Daily :
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY ? InjectableResourceId.Weekly :
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY ? InjectableResourceId.Monthly :
					r == Interop.Adsi.ScheduledTasks.ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY ? InjectableResourceId.Minutely :
						InjectableResourceId.Unknown
				);
			}
			return LocalizationContext.Current.GetString( InjectableResourceId.Unknown );
		}

		public override ColumnValueGroup? GetGroupForValue( object value, string objectType ) {
			// Schedule values are never grouped.
			return null;
		}
	}

	#endregion ReportSchedule

	#region ReadOnlyDomainController

	internal class VirtualColumnRoDc : VirtualColumn
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString( InjectableResourceId.AdaxesVirtualColumnReadOnlyDomainController );
			}
		}
		public override SyntaxType Syntax
		{
			get { return SyntaxType.Boolean; }
		}
		public override string[] GetPropertiesToLoad() { return new[] { "objectClass", "msDS-isRODC" }; }
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			// Three outcomes: null for a missing result or a non-computer object, false when
			// msDS-isRODC is absent or empty, and otherwise the first value as bool?.
			if ( searchResult == null )
				return null;
			// null is used for 'undefined' (not computer)

			if ( !StringComparer.OrdinalIgnoreCase.Equals( searchResult.ObjectType, "computer" ) )
				return null;

			if ( !searchResult.ContainsProperty( "msDS-isRODC" ) )
				return false;

			object[] values = (object[])searchResult.GetPropertyByName( "msDS-isRODC" ).Values;
			if ( values == null || values.Length == 0 )
				return false;

			// A first value that is not a bool becomes null through the "as" conversion.
			return values[ 0 ] as bool?;
		}

		public override ColumnValueGroup? GetGroupForValue( object value, string objectType ) {
			// Non-bool values, including the null given to non-computers, fall into "Other" with
			// weight 1000.
			if ( !( value is bool ) )
				return new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Other ), 1000 );

			bool v = (bool)value;
			InjectableResourceId resId = v ? InjectableResourceId.ColumnValueGroupRODCYes : InjectableResourceId.ColumnValueGroupRODCNo;
			// True maps to weight 0 and false to weight 1, both in localized yes/no groups.
			return new ColumnValueGroup( LocalizationContext.Current.GetString( resId ), v ? 0 : 1 );
		}
	}

	#endregion ReadOnlyDomainController

	#region Visibility

	internal class VirtualColumnVisibility : VirtualColumn {

		/// <summary>
		/// The same attribute name is used both to request and to read the value.
		/// </summary>
		readonly string columnName = "visibility";

		public override string ColumnTitle {
			get {
				return LocalizationContext.Current.GetString( InjectableResourceId.Privacy );
			}
		}

		public override SyntaxType Syntax {
			get { return SyntaxType.Int32; }
		}

		public override string[] GetPropertiesToLoad() { return new[] { columnName }; }
		public override object GetRawValue( IAdmSearchResult searchResult, IGetColumnRawValueContext context ) {
			if ( searchResult == null )
				return null;

			if ( !searchResult.ContainsProperty( columnName ) )
				return null;

			object[] values = (object[])searchResult.GetPropertyByName( columnName ).Values;
			if ( values == null || values.Length == 0 )
				return null;

			// The first value is returned without conversion, so FormatValue and GetGroupForValue
			// must handle non-int input.
			return values[ 0 ];
		}

		public override string FormatValue( object value ) {
			// Null passes through as null, while a non-int value shows as Unknown.
			if ( value == null )
				return null;

			int val;
			if ( !( value is int ) )
				return LocalizationContext.Current.GetString( InjectableResourceId.Unknown );
			val = (int)value;

			// Only the three named visibility values get their own text; any other int shows as
			// Unknown.
			switch ( (Interop.Adsi.PersistentObjects.GroupVisibility)val ) {
				case Interop.Adsi.PersistentObjects.GroupVisibility.Private:
					return LocalizationContext.Current.GetString( InjectableResourceId.Private );
				case Interop.Adsi.PersistentObjects.GroupVisibility.Public:
					return LocalizationContext.Current.GetString( InjectableResourceId.Public );
				case Interop.Adsi.PersistentObjects.GroupVisibility.HiddenMembership:
					return LocalizationContext.Current.GetString( InjectableResourceId.HiddenMembers );
			}

			return LocalizationContext.Current.GetString( InjectableResourceId.Unknown );
		}

		public override ColumnValueGroup? GetGroupForValue( object value, string objectType ) {
			// Unlike FormatValue, null maps to the "Other" group with weight 1000 instead of null.
			if ( value == null )
				return new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Other ), 1000 );

			int val;
			if ( !( value is int ) )
				return new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Other ), 1000 );
			val = (int)value;

			// A known visibility uses its own enum integer as the group weight, so the three
			// groups keep the enum's numeric order.
			switch ( (Interop.Adsi.PersistentObjects.GroupVisibility)val ) {
				case Interop.Adsi.PersistentObjects.GroupVisibility.Private:
					return new ColumnValueGroup(
						LocalizationContext.Current.GetString( InjectableResourceId.Private ), (int)Interop.Adsi.PersistentObjects.GroupVisibility.Private );
				case Interop.Adsi.PersistentObjects.GroupVisibility.Public:
					return new ColumnValueGroup(
						LocalizationContext.Current.GetString( InjectableResourceId.Public ), (int)Interop.Adsi.PersistentObjects.GroupVisibility.Public );
				case Interop.Adsi.PersistentObjects.GroupVisibility.HiddenMembership:
					return new ColumnValueGroup(
						LocalizationContext.Current.GetString( InjectableResourceId.HiddenMembers ), (int)Interop.Adsi.PersistentObjects.GroupVisibility.HiddenMembership );
			}
			return new ColumnValueGroup( LocalizationContext.Current.GetString( InjectableResourceId.Other ), 1000 );
		}
	}

	#endregion

	#endregion Virtual columns
}
