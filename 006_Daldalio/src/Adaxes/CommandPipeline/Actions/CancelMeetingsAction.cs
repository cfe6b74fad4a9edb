/*
 * Cancels meetings of a user within an optional time window. The start and the end can each be
 * null, a DateTime, or a string of value references that is resolved against the target before
 * execution. The public setters turn DateTime values into UTC. At execution, PrepareTimeRange
 * fills a missing start with the current UTC time and stretches the end to a whole number of days
 * after the start. The result is cached in preparedTime so the display text can reuse it, and is
 * then passed to IAdmUser4.CancelMeetings. Times persist as optional XML attributes and as
 * round-trip strings in directory properties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Serialization;

namespace Daldalio.Adaxes.CommandPipeline.Actions;

[DirectorySerializable]
[ComVisible(true)]
[XmlSchemaProvider("GetSchema")]
public class CancelMeetingsAction : ActionBase, IAdmCancelMeetingsAction, IAdmAction
{
	/// <summary>
	/// Immutable start/end pair handed to CancelMeetings; each part may be null, a DateTime or an
	/// unresolved reference string.
	/// </summary>
	internal class TimeRange
	{
		private readonly object startTime;

		private readonly object endTime;

		public object StartTime => startTime;

		public object EndTime => endTime;

		public TimeRange(object startTime, object endTime)
		{
			this.startTime = startTime;
			this.endTime = endTime;
		}
	}

	/// <summary>
	/// The property setters store UTC DateTimes, while the XML and directory readers store whatever
	/// their parsers return.
	/// </summary>
	private object startTime;

	private object endTime;

	private const string xsdType = "CancelMeetingsAction";

	private const string currentVersion = "1.0";

	private const string attrStartTime = "startTime";

	private const string attrEndTime = "endTime";

	/// <summary>
	/// Set by ExecuteAction so BuildOperationDisplayData can show the window actually used; null
	/// before the first execution.
	/// </summary>
	private TimeRange preparedTime;

	private static readonly XmlQualifiedName xsdTypeQualifiedName = new XmlQualifiedName("CancelMeetingsAction", "http://daldalio.com/adaxes");

	public CancelMeetingsAction()
	{
	}

	public CancelMeetingsAction(ClientContext clientContext, bool pipelined)
		: base(clientContext, pipelined)
	{
	}

	public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
	{
		return string.Compare("cancel meetings", typeArg, StringComparison.OrdinalIgnoreCase) == 0;
	}

	public object StartTime
	{
		get
		{
			return startTime;
		}
		set
		{
			// Strings are kept as reference text. Any other non-DateTime value fails with
			// InvalidCastException at the unboxing cast.
			if (value == null || value is string)
			{
				startTime = value;
			}
			else
			{
				startTime = NormalizeDateTimeValue((DateTime)value);
			}
		}
	}

	public object EndTime
	{
		get
		{
			return endTime;
		}
		set
		{
			if (value == null || value is string)
			{
				endTime = value;
			}
			else
			{
				endTime = NormalizeDateTimeValue((DateTime)value);
			}
		}
	}

	/// <summary>
	/// Resolves reference strings in start and end. DateTime values pass through
	/// ResolveDateValueReference unchanged, and null fields are skipped.
	/// </summary>
	protected override void ResolveContainedValueReferences(IAdmTop targetObject, IPropertyValueRetriever customRetriever, List<string> warnings)
	{
		if (targetObject == null)
		{
			throw new ArgumentNullException("targetObject");
		}
		if (warnings == null)
		{
			throw new ArgumentNullException("warnings");
		}
		base.ResolveContainedValueReferences(targetObject, customRetriever, warnings);
		if (startTime != null)
		{
			startTime = ResolveDateValueReference(startTime, targetObject, customRetriever, Strings.ErrorInvalidReferenceInStartTimeTemplate, Strings.ErrorInvalidReferencesInStartTimeTemplate, AdsiStrings.CancelMeetingsStartTime, warnings);
		}
		if (endTime != null)
		{
			endTime = ResolveDateValueReference(endTime, targetObject, customRetriever, Strings.ErrorInvalidReferenceInEndTimeTemplate, Strings.ErrorInvalidReferencesInEndTimeTemplate, AdsiStrings.CancelMeetingsEndTime, warnings);
		}
	}

	public override void WriteXml(XmlWriter writer)
	{
		if (writer == null)
		{
			throw new ArgumentNullException("writer");
		}
		// Null times are left out, and the reader uses throwIfNotFound false, so an absent
		// attribute reads back as null.
		if (startTime != null)
		{
			XmlSerializationHelper.WriteDateTimeAttributeWithValueReference(writer, "startTime", null, startTime);
		}
		if (endTime != null)
		{
			XmlSerializationHelper.WriteDateTimeAttributeWithValueReference(writer, "endTime", null, endTime);
		}
		base.WriteXml(writer);
	}

	public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
	{
		if (schemas == null)
		{
			throw new ArgumentNullException("schemas");
		}
		schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
		return xsdTypeQualifiedName;
	}

	protected override void ReadXmlAttributes(XmlReader reader, object state)
	{
		base.ReadXmlAttributes(reader, state);
		startTime = XmlSerializationHelper.ReadDateTimeAttributeWithValueReference(reader, "startTime", null, throwIfNotFound: false);
		endTime = XmlSerializationHelper.ReadDateTimeAttributeWithValueReference(reader, "endTime", null, throwIfNotFound: false);
	}

	/// <summary>
	/// In the directory form a DateTime is stored in the "o" round-trip format, and reference text
	/// is stored as is.
	/// </summary>
	[DirectorySerializableMember("adm-CancelMeetingsStartTime")]
	public string StartTimeSerializable
	{
		get
		{
			return ConvertParameterValueToString(startTime);
		}
		set
		{
			startTime = ConvertStringToParameterValue(value);
		}
	}

	[DirectorySerializableMember("adm-CancelMeetingsEndTime")]
	public string EndTimeSerializable
	{
		get
		{
			return ConvertParameterValueToString(endTime);
		}
		set
		{
			endTime = ConvertStringToParameterValue(value);
		}
	}

	protected override XmlQualifiedName XsdTypeQualifiedName => xsdTypeQualifiedName;

	protected override string CurrentVersion => "1.0";

	protected override void BuildOperationTypes(IAdmTop targetObject, IList<string> operationTypes)
	{
		if (operationTypes == null)
		{
			throw new ArgumentNullException("operationTypes");
		}
		operationTypes.Add("cancel meetings");
	}

	protected override object ExecuteAction(IAdmTop targetObject)
	{
		if (targetObject == null)
		{
			throw new ArgumentNullException("targetObject");
		}
		CheckTargetObject(targetObject, true);
		// Only IAdmUser4 targets are supported; anything else raises InvalidCastException naming
		// that interface.
		if (!(targetObject is IAdmUser4 adminUser))
		{
			throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecuteActionFailToCastTargetObjectTemplate, typeof(IAdmUser4)));
		}
		// The window is computed at execution time, so a null start means the moment of execution.
		preparedTime = PrepareTimeRange(startTime, endTime);
		adminUser.CancelMeetings(preparedTime.StartTime, preparedTime.EndTime);
		return null;
	}

	protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
	{
		// Reuses the window from the last execution if there was one; otherwise a fresh one is
		// computed, whose null start becomes the current time.
		TimeRange timeRange = preparedTime ?? PrepareTimeRange(startTime, endTime);
		object startTimeVal = timeRange.StartTime;
		object endTimeVal = timeRange.EndTime;
		string targetObjectDisplayName = context.GetTargetObjectDisplayName();
		// Tests the raw startTime field rather than startTimeVal, so a start filled in with the
		// current time is not shown. Without a configured start, the wording depends only on
		// whether an end exists.
		if (startTime != null)
		{
			string startTimeDisplayStr = context.Formatter.EnclosePropertyValue(TryConvertToLocalTimeString(startTimeVal));
			if (endTimeVal != null)
			{
				string endTimeDisplayStr = context.Formatter.EnclosePropertyValue(TryConvertToLocalTimeString(endTimeVal));
				string primaryItemStr;
				if (context.IsTargetObjectOwnAccount)
				{
					primaryItemStr = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelOwnMeetingsWithStartAndEndTimeCapitalized, startTimeDisplayStr, endTimeDisplayStr);
				}
				else
				{
					primaryItemStr = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelMeetingsWithStartAndEndTimePresentCapitalized, targetObjectDisplayName, startTimeDisplayStr, endTimeDisplayStr);
				}
				context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
			}
			else
			{
				string primaryItemStr = ((!context.IsTargetObjectOwnAccount) ? string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelMeetingsWithStartTimePresentCapitalized, targetObjectDisplayName, startTimeDisplayStr) : string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelOwnMeetingsWithStartTimeCapitalized, startTimeDisplayStr));
				context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
			}
		}
		else if (endTimeVal != null)
		{
			string endTimeDisplayStr = context.Formatter.EnclosePropertyValue(TryConvertToLocalTimeString(endTimeVal));
			string primaryItemStr;
			if (context.IsTargetObjectOwnAccount)
			{
				primaryItemStr = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelOwnMeetingsWithEndTimeCapitalized, endTimeDisplayStr);
			}
			else
			{
				// When ObjTypeFormat is true the target-object-not-defined template is used,
				// otherwise the present-tense one; both take the display name and end time.
				string strTemplate = ((!context.ObjTypeFormat) ? ActionNameTemplates.CancelMeetingsWithEndTimePresentCapitalized : ActionNameTemplates.CancelMeetingsWithEndTimeTargetObjNotDefinedCapitalized);
				primaryItemStr = string.Format(CultureInfo.CurrentCulture, strTemplate, targetObjectDisplayName, endTimeDisplayStr);
			}
			context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
		}
		else if (context.IsTargetObjectOwnAccount)
		{
			context.ResultBuilder.SetPrimaryItem(ActionNameTemplates.CancelOwnMeetingsWithoutTimeCapitalized, null);
		}
		else
		{
			string primaryItemStr = string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.CancelMeetingsWithoutTimePresentCapitalized, targetObjectDisplayName);
			context.ResultBuilder.SetPrimaryItem(primaryItemStr, null);
		}
	}

	/// <summary>
	/// Returns the window to query. Example: a start at 09:00 with an end 2 days 3 hours later
	/// gives a 3-day window, so the end becomes start plus 3 days, also at 09:00.
	/// </summary>
	internal static TimeRange PrepareTimeRange(object startTime, object endTime)
	{
		if (startTime == null)
		{
			// A missing start becomes the current UTC time and then follows the DateTime path
			// below.
			startTime = DateTime.Now.ToUniversalTime();
		}
		else if (startTime is string)
		{
			// A start that is still reference text disables all adjustment; both values are
			// returned as given.
			return new TimeRange(startTime, endTime);
		}
		DateTime startDateTime = (DateTime)startTime;
		// With no end, or an end that is still a string, nothing is rounded.
		if (endTime == null || endTime is string)
		{
			return new TimeRange(startTime, endTime);
		}
		DateTime endDateTime = (DateTime)endTime;
		// A reversed range is returned unchanged, so CalculateQueryWindowInDays is never reached
		// with it from here.
		if (startDateTime > endDateTime)
		{
			return new TimeRange(startTime, endTime);
		}
		int queryWindowInDays = CalculateQueryWindowInDays(startDateTime, endDateTime);
		// The end is replaced by start plus whole days, so it moves later to a day boundary
		// measured from the start and never earlier.
		endDateTime = startDateTime.AddDays(queryWindowInDays);
		endTime = endDateTime;
		return new TimeRange(startTime, endTime);
	}

	/// <summary>
	/// Rounds the span up to whole days: exactly 2 days gives 2, 2 days and 1 second gives 3, and
	/// equal times give 0; an end before the start throws ArgumentException.
	/// </summary>
	internal static int CalculateQueryWindowInDays(DateTime startDateTime, DateTime endDateTime)
	{
		if (startDateTime > endDateTime)
		{
			throw new ArgumentException(Strings.ErrorEndTimeLessThanStartTime);
		}
		TimeSpan timeSpan = endDateTime - startDateTime;
		int result = timeSpan.Days;
		// TimeSpan.Days truncates, so comparing against that many whole days reveals any leftover
		// fraction.
		TimeSpan span = TimeSpan.FromDays(result);
		if (timeSpan > span)
		{
			result++;
		}
		return result;
	}

	/// <summary>
	/// Resolves a reference string into a date. On a failed resolve or parse it records a warning
	/// and returns null or the resolved text instead of throwing.
	/// </summary>
	private static object ResolveDateValueReference(object value, IAdmTop targetObject, IPropertyValueRetriever customRetriever, string strWarningTemplateForSingleReference, string strWarningTemplateForMultiReferences, string parameterName, List<string> warnings)
	{
		string dateValueRef = value as string;
		// Non-string values, that is DateTimes, need no resolution and are returned as they are.
		if (dateValueRef == null)
		{
			return value;
		}
		ValueReferencesHelper helper = new ValueReferencesHelper(strWarningTemplateForSingleReference, strWarningTemplateForMultiReferences, null);
		string refResolvedVal = helper.ResolveValueReference(dateValueRef, targetObject, customRetriever);
		if (!helper.Warnings.IsNullOrEmpty())
		{
			warnings.AddRange(helper.Warnings);
		}
		// An empty resolution yields null, so the time acts as unset; for the start this means the
		// current time in PrepareTimeRange.
		if (string.IsNullOrEmpty(refResolvedVal))
		{
			return null;
		}
		try
		{
			// Parsed with the directory Date syntax under the current localization context.
			return ((Syntax)Syntax.Date).FromAny(refResolvedVal, LocalizationContext.Current);
		}
		catch (InvalidCastException)
		{
			string warning = string.Format(CultureInfo.CurrentCulture, AdsiStrings.ValueRefsResolvedToInvalidDateTemplate, parameterName, FormattedMessageUtils.EnclosePropertyValue(refResolvedVal, false));
			warnings.Add(warning);
			// The unparsed text stays a string, so PrepareTimeRange returns it without rounding
			// and display shows it verbatim.
			return refResolvedVal;
		}
	}

	/// <summary>
	/// Local times are converted to UTC. Unspecified times are relabelled UTC without shifting the
	/// clock, so an unspecified 10:00 becomes 10:00 UTC; UTC times are unchanged.
	/// </summary>
	private static DateTime NormalizeDateTimeValue(DateTime value)
	{
		if (value.Kind == DateTimeKind.Local)
		{
			value = value.ToUniversalTime();
		}
		else if (value.Kind == DateTimeKind.Unspecified)
		{
			value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
		}
		return value;
	}

	private static string TryConvertToLocalTimeString(object value)
	{
		// DateTimes are formatted for display in the current culture; strings and other values use
		// ToString.
		DateTime? sourceDateTime = value as DateTime?;
		if (!sourceDateTime.HasValue)
		{
			return value.ToString();
		}
		return sourceDateTime.Value.ToDisplayString(CultureInfo.CurrentCulture);
	}

	private static string ConvertParameterValueToString(object value)
	{
		if (value == null)
		{
			return null;
		}
		string valueAsStr = value as string;
		if (valueAsStr != null)
		{
			return valueAsStr;
		}
		// The "o" format keeps the DateTimeKind so ConvertStringToParameterValue can restore it.
		return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
	}

	private static object ConvertStringToParameterValue(string value)
	{
		if (value == null)
		{
			return null;
		}
		// Text that parses as a date becomes a DateTime with its kind kept by RoundtripKind; any
		// other text is treated as a value reference, as is reference text that fails to parse.
		if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsedDateTime))
		{
			return parsedDateTime;
		}
		return value;
	}
}
