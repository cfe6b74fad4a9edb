/*
 * Holds the settings of a mail-enabled group on top of the shared recipient entries. Because the
 * base constructor runs first, those entries already exist when this constructor registers eight
 * more named PSProperty entries in the inherited Properties collection. Each typed property then
 * reads and writes its entry by the same constant name. The two restriction enums, ManagedBy and
 * WhenCreatedUTC are built with converters, and the rest use the plain PSProperty constructor.
 * ManagedBy can be replaced as a whole or changed through its Add and Remove counterparts, and all
 * three use the same entry.
 */
using System;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class MailEnabledGroupPropertySet : MailRecipientPropertySet
	{
		/// <summary>
		/// Each constant is both the collection key and the name given to its PSProperty, so the
		/// registration in the constructor and the typed accessor below must use the same constant.
		/// </summary>
		public const string ExpansionServerName = "ExpansionServer";
		public const string ReportToManagerName = "ReportToManagerEnabled";
		public const string ReportToOriginatorName = "ReportToOriginatorEnabled";
		public const string SendOofMessageToOriginatorName = "SendOofMessageToOriginatorEnabled";
		public const string MemberDepartRestrictionName = "MemberDepartRestriction";
		public const string MemberJoinRestrictionName = "MemberJoinRestriction";
		public const string ManagedByName = "ManagedBy";
		public const string WhenCreatedUtcName = "WhenCreatedUTC";

		public MailEnabledGroupPropertySet()
		{
			Properties.Add(ExpansionServerName, new PSProperty(ExpansionServerName));
			Properties.Add(ReportToManagerName, new PSProperty(ReportToManagerName));
			Properties.Add(ReportToOriginatorName, new PSProperty(ReportToOriginatorName));
			Properties.Add(SendOofMessageToOriginatorName, new PSProperty(SendOofMessageToOriginatorName));
			Properties.Add(MemberDepartRestrictionName, new PSProperty(MemberDepartRestrictionName, MemberDepartTypePSPropertyConverter.Instance));
			Properties.Add(MemberJoinRestrictionName, new PSProperty(MemberJoinRestrictionName, MemberJoinTypePSPropertyConverter.Instance));
			Properties.Add(ManagedByName, new PSProperty(ManagedByName, PrimitivesPSPropertyConverter.StringsConverter));
			Properties.Add(WhenCreatedUtcName, new PSProperty(WhenCreatedUtcName, DateTimePropertyConverter.Instance));
		}

		public string ExpansionServer
		{
			get { return Properties[ExpansionServerName].GetValueAs<string>(); }
			set { Properties[ExpansionServerName].Value = value; }
		}

		public bool ReportToManager
		{
			get { return Properties[ReportToManagerName].GetValueAs<bool>(); }
			set { Properties[ReportToManagerName].Value = value; }
		}

		public bool ReportToOriginator
		{
			get { return Properties[ReportToOriginatorName].GetValueAs<bool>(); }
			set { Properties[ReportToOriginatorName].Value = value; }
		}

		public bool SendOofMessageToOriginator
		{
			get { return Properties[SendOofMessageToOriginatorName].GetValueAs<bool>(); }
			set { Properties[SendOofMessageToOriginatorName].Value = value; }
		}

		public ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM MemberDepartRestriction
		{
			// Passes CLOSED as the argument of the non-generic GetValueAs overload, which both
			// restriction getters use instead of the parameterless generic form.
			get { return Properties[MemberDepartRestrictionName].GetValueAs(ADM_EXCHANGE_MEMBERDEPARTTYPE_ENUM.ADM_EXCHANGE_MEMBERDEPARTTYPE_CLOSED); }
			set { Properties[MemberDepartRestrictionName].Value = value; }
		}

		public ADM_EXCHANGE_MEMBERJOINTYPE_ENUM MemberJoinRestriction
		{
			get { return Properties[MemberJoinRestrictionName].GetValueAs(ADM_EXCHANGE_MEMBERJOINTYPE_ENUM.ADM_EXCHANGE_MEMBERJOINTYPE_CLOSED); }
			set { Properties[MemberJoinRestrictionName].Value = value; }
		}

		public string[] ManagedBy
		{
			// Uses as rather than a cast, so a stored value that is not a string[] comes back as
			// null instead of throwing InvalidCastException.
			get { return Properties[ManagedByName].Value as string[]; }
			set { Properties[ManagedByName].Value = value; }
		}

		public string[] ManagedByAdd
		{
			// Goes through the base-class modification helpers with ValueModification.Add on the
			// ManagedBy key, and ManagedByRemove below does the same with
			// ValueModification.Remove, so both address the entry that ManagedBy replaces whole.
			get { return GetPropertyModification<string>(ManagedByName, ValueModification.Add); }
			set { SetPropertyModification(ManagedByName, ValueModification.Add, value); }
		}

		public string[] ManagedByRemove
		{
			get { return GetPropertyModification<string>(ManagedByName, ValueModification.Remove); }
			set { SetPropertyModification(ManagedByName, ValueModification.Remove, value); }
		}

		public DateTime? WhenCreatedUtc
		{
			get { return Properties[WhenCreatedUtcName].GetValueAs<DateTime?>();; }
			set { Properties[WhenCreatedUtcName].Value = value; }
		}
	}
}
