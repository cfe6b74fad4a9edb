/*
 * Holds a request's statistics as typed C# properties over the name-keyed Properties store
 * inherited from PSPropertySet. The constructor registers one PSProperty per name constant, most
 * with a converter that fits the value's kind. Status gets an enum converter, text fields get
 * string converters and counters get integer converters. Durations get TimeSpanPropertyConverter
 * and transfer sizes get a byte-size converter. Each accessor reads its entry through GetValueAs
 * and writes by assigning Value, and both use the same constant that the constructor used as the
 * key.
 */
using Daldalio.Adaxes.Adsi.PowerShell;
using System;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

/// <summary>
/// Every accessor goes through Properties by name. A new property needs both a registration in the
/// constructor and an accessor keyed by the same constant, otherwise the accessor has no entry to
/// read or write.
/// </summary>
internal class RequestStatisticsPropertySet : PSPropertySet
{
/// <summary>
/// Each constant is used twice: as the key in Properties and as the name passed to its PSProperty.
/// Changing a string therefore changes both.
/// </summary>
private const string StatusName = "Status";
private const string SourceVersionName = "SourceVersion";
private const string SourceDatabaseName = "SourceDatabase";
private const string SourceServerName = "SourceServer";
private const string BadItemsEncounteredName = "BadItemsEncountered";
private const string LargeItemsEncounteredName = "LargeItemsEncountered";

/// <summary>
/// The five timestamps are registered without a converter, and their accessors read them back as
/// DateTime?.
/// </summary>
private const string QueuedTimestampName = "QueuedTimestamp";
private const string StartTimestampName = "StartTimestamp";
private const string LastUpdateTimestampName = "LastUpdateTimestamp";
private const string CompletionTimestampName = "CompletionTimestamp";
private const string SuspendedTimestampName = "SuspendedTimestamp";

/// <summary>
/// These four durations go through TimeSpanPropertyConverter. That converter passes outgoing values
/// unchanged and turns incoming values, including an EnhancedTimeSpan object via its text, into
/// TimeSpan.
/// </summary>
private const string OverallDurationName = "OverallDuration";
private const string TotalSuspendedDurationName = "TotalSuspendedDuration";
private const string TotalQueuedDurationName = "TotalQueuedDuration";
private const string TotalInProgressDurationName = "TotalInProgressDuration";

/// <summary>
/// BytesTransferred and BytesTransferredPerMinute use the byte-size converter. ItemsTransferred
/// uses the 64-bit converter, while the item counters above use the int one.
/// </summary>
private const string BytesTransferredName = "BytesTransferred";
private const string BytesTransferredPerMinuteName = "BytesTransferredPerMinute";
private const string ItemsTransferredName = "ItemsTransferred";
private const string PercentCompleteName = "PercentComplete";
private const string MessageName = "Message";

/// <summary>
/// A single converter, built for the RequestStatus enum type, is shared by every instance and
/// attached only to Status.
/// </summary>
private static readonly EnumPSPropertyConverter RequestStatusConverter = new(typeof(RequestStatus));

private const string MrsServerNameName = "MRSServerName";
private const string ReportName = "Report";

	/// <summary>
	/// Registers the entries in a fixed order. SourceServer, the five timestamps and MRSServerName
	/// are built from their name alone, with no converter.
	/// </summary>
	public RequestStatisticsPropertySet()
	{
		Properties.Add(StatusName, new PSProperty(StatusName, RequestStatusConverter));
		Properties.Add(SourceVersionName, new PSProperty(SourceVersionName, StringPSPropertyConverter.Instance));
		Properties.Add(SourceDatabaseName, new PSProperty(SourceDatabaseName, StringPSPropertyConverter.Instance));
		// Unlike SourceVersion and SourceDatabase, which use StringPSPropertyConverter,
		// SourceServer has no converter.
		Properties.Add(SourceServerName, new PSProperty(SourceServerName));
		// BadItemsEncountered and LargeItemsEncountered both use the int converter to match their
		// non-nullable int accessors.
		Properties.Add(BadItemsEncounteredName, new PSProperty(BadItemsEncounteredName, PrimitivesPSPropertyConverter.IntConverter));
		Properties.Add(LargeItemsEncounteredName, new PSProperty(LargeItemsEncounteredName, PrimitivesPSPropertyConverter.IntConverter));

		Properties.Add(QueuedTimestampName, new PSProperty(QueuedTimestampName));
		Properties.Add(StartTimestampName, new PSProperty(StartTimestampName));
		Properties.Add(LastUpdateTimestampName, new PSProperty(LastUpdateTimestampName));
		Properties.Add(CompletionTimestampName, new PSProperty(CompletionTimestampName));
		Properties.Add(SuspendedTimestampName, new PSProperty(SuspendedTimestampName));

		Properties.Add(OverallDurationName, new PSProperty(OverallDurationName, TimeSpanPropertyConverter.Instance));
		Properties.Add(TotalSuspendedDurationName, new PSProperty(TotalSuspendedDurationName, TimeSpanPropertyConverter.Instance));
		Properties.Add(TotalQueuedDurationName, new PSProperty(TotalQueuedDurationName, TimeSpanPropertyConverter.Instance));
		Properties.Add(TotalInProgressDurationName, new PSProperty(TotalInProgressDurationName, TimeSpanPropertyConverter.Instance));

		Properties.Add(BytesTransferredName, new PSProperty(BytesTransferredName, ByteQuantifiedSizePSPropertyConverter.Instance));
		Properties.Add(BytesTransferredPerMinuteName, new PSProperty(BytesTransferredPerMinuteName, ByteQuantifiedSizePSPropertyConverter.Instance));
		Properties.Add(ItemsTransferredName, new PSProperty(ItemsTransferredName, PrimitivesPSPropertyConverter.Int64Converter));
		Properties.Add(PercentCompleteName, new PSProperty(PercentCompleteName, PrimitivesPSPropertyConverter.IntConverter));
		// Message uses PrimitivesPSPropertyConverter.StringConverter, whereas SourceVersion,
		// SourceDatabase and Report use StringPSPropertyConverter.Instance.
		Properties.Add(MessageName, new PSProperty(MessageName, PrimitivesPSPropertyConverter.StringConverter));
		Properties.Add(MrsServerNameName, new PSProperty(MrsServerNameName));
		Properties.Add(ReportName, new PSProperty(ReportName, StringPSPropertyConverter.Instance));
	}

	public RequestStatus Status
	{
		// This is the only getter here that passes an explicit fallback, RequestStatus.None,
		// instead of using the type-parameter form of GetValueAs.
		get { return Properties[StatusName].GetValueAs(RequestStatus.None); }
		set { Properties[StatusName].Value = value; }
	}

	public string SourceVersion
	{
		get { return Properties[SourceVersionName].GetValueAs<string>(); }
		set { Properties[SourceVersionName].Value = value; }
	}

	public string SourceDatabase
	{
		get { return Properties[SourceDatabaseName].GetValueAs<string>(); }
		set { Properties[SourceDatabaseName].Value = value; }
	}

	public string SourceServer
	{
		get { return Properties[SourceServerName].GetValueAs<string>(); }
		set { Properties[SourceServerName].Value = value; }
	}

	public int BadItemsEncountered
	{
		// Declared as a non-nullable int, unlike the nullable long of ItemsTransferred, so this
		// getter has no null result to return.
		get { return Properties[BadItemsEncounteredName].GetValueAs<int>(); }
		set { Properties[BadItemsEncounteredName].Value = value; }
	}

	public int LargeItemsEncountered
	{
		get { return Properties[LargeItemsEncounteredName].GetValueAs<int>(); }
		set { Properties[LargeItemsEncounteredName].Value = value; }
	}

	/// <summary>
	/// The timestamps are nullable, so callers can assign null to clear a value.
	/// </summary>
	public DateTime? QueuedTimestamp
	{
		get { return Properties[QueuedTimestampName].GetValueAs<DateTime?>(); }
		set { Properties[QueuedTimestampName].Value = value; }
	}

	public DateTime? StartTimestamp
	{
		get { return Properties[StartTimestampName].GetValueAs<DateTime?>(); }
		set { Properties[StartTimestampName].Value = value; }
	}

	public DateTime? LastUpdateTimestamp
	{
		get { return Properties[LastUpdateTimestampName].GetValueAs<DateTime?>(); }
		set { Properties[LastUpdateTimestampName].Value = value; }
	}

	public DateTime? CompletionTimestamp
	{
		get { return Properties[CompletionTimestampName].GetValueAs<DateTime?>(); }
		set { Properties[CompletionTimestampName].Value = value; }
	}

	public DateTime? SuspendedTimestamp
	{
		get { return Properties[SuspendedTimestampName].GetValueAs<DateTime?>(); }
		set { Properties[SuspendedTimestampName].Value = value; }
	}

	/// <summary>
	/// The durations are nullable TimeSpan, matching the converter's null-in, null-out handling.
	/// </summary>
	public TimeSpan? OverallDuration
	{
		get { return Properties[OverallDurationName].GetValueAs<TimeSpan?>(); }
		set { Properties[OverallDurationName].Value = value; }
	}

	public TimeSpan? TotalSuspendedDuration
	{
		get { return Properties[TotalSuspendedDurationName].GetValueAs<TimeSpan?>(); }
		set { Properties[TotalSuspendedDurationName].Value = value; }
	}

	public TimeSpan? TotalQueuedDuration
	{
		get { return Properties[TotalQueuedDurationName].GetValueAs<TimeSpan?>(); }
		set { Properties[TotalQueuedDurationName].Value = value; }
	}

	public TimeSpan? TotalInProgressDuration
	{
		get { return Properties[TotalInProgressDurationName].GetValueAs<TimeSpan?>(); }
		set { Properties[TotalInProgressDurationName].Value = value; }
	}

	public ByteQuantifiedSize? BytesTransferred
	{
		get { return Properties[BytesTransferredName].GetValueAs<ByteQuantifiedSize?>(); }
		set { Properties[BytesTransferredName].Value = value; }
	}

	public ByteQuantifiedSize? BytesTransferredPerMinute
	{
		get { return Properties[BytesTransferredPerMinuteName].GetValueAs<ByteQuantifiedSize?>(); }
		set { Properties[BytesTransferredPerMinuteName].Value = value; }
	}

	public long? ItemsTransferred
	{
		get { return Properties[ItemsTransferredName].GetValueAs<long?>(); }
		set { Properties[ItemsTransferredName].Value = value; }
	}

	/// <summary>
	/// Like the item counters, PercentComplete is a non-nullable int read with the int converter.
	/// </summary>
	public int PercentComplete
	{
		get { return Properties[PercentCompleteName].GetValueAs<int>(); }
		set { Properties[PercentCompleteName].Value = value; }
	}

	public string Message
	{
		get { return Properties[MessageName].GetValueAs<string>(); }
		set { Properties[MessageName].Value = value; }
	}

	public string MrsServerName
	{
		get { return Properties[MrsServerNameName].GetValueAs<string>(); }
		set { Properties[MrsServerNameName].Value = value; }
	}

	public string Report
	{
		get { return Properties[ReportName].GetValueAs<string>(); }
		set { Properties[ReportName].Value = value; }
	}
}
