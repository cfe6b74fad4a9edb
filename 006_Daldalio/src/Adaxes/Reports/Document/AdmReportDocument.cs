/*
 * Produces report documents as byte arrays for five formats (PDF, CSV, HTML, XLSX, RTF) and
 * serializes their settings to and from XML. A static factory picks the concrete subclass from the
 * document type. CreateDocument resets per-run state and hands a GenerateDocumentContext to the
 * subclass's CreateDocumentCore. In all cases it then builds a combined execution log and deletes
 * any temporary files the subclass registered. Shared helpers sort and group search results,
 * marking group header rows with a reserved property name, and extract column values and titles
 * for subclasses to render.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using AdsiResources = Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Reports.Document
{
	[ComVisible(true)]
	public abstract class AdmReportDocument : AdmMarshalByRefObject, IAdmReportDocument,
		IXmlSerializable
	{
		#region Constants

		/// <summary>
		/// Reserved property name that marks synthetic group header rows; IsGroupNameSearchResult
		/// recognizes a header only by this property being present.
		/// </summary>
		private const string searchResultGroupName = "{E31DACD7991E4389B12E0456C826359D}";

		/// <summary>
		/// Written by WriteXml; ReadXml does not check it.
		/// </summary>
		private const string currentXmlVersion = "1.0"; // version attribute for XML serialization

		// element and attribute names for XML serialization
		private const string xmlAttributeUseCustomColumnSettings = "customColumnSettings";
		private const string xmlAttributeUseRawValues = "rawValues";
		private const string xmlElementDocumentTypeSpecific = "docTypeSpecific";

		#endregion Constants

		#region Variables

		// report's property value is used on extracting of report columns
		// by default, this value can be taken from reportColumns property
		// if reportColumns is NULL, this value is taken from assigned report
		private IAdmReport report = null;
		/// <summary>
		/// Set only by the constructor; GetTypeText turns it into the format suffix of the
		/// generation log title.
		/// </summary>
		private ADM_REPORTDOCUMENTTYPE_ENUM type;
		// defines the source of column settings: from custom settings or from report
		private bool useCustomColumnSettings = false;
		/// <summary>
		/// Filled lazily by CreateColumns from the report configuration when still null; only its
		/// CustomColumns are copied into the columns instance.
		/// </summary>
		private IAdmReportColumns reportColumns = null;
		// the IAdmReportColumns implementation that is used to write XML
		// and read XML
		private AdmReportColumns columns;
		/// <summary>
		/// When true, GetColumnTitle shows the raw property name instead of its display name,
		/// unless the caller forces display names.
		/// </summary>
		private bool useRawValues = false;
		/// <summary>
		/// Replaced on every CreateDocument call, and null when neither the data retrieval log nor
		/// the chart log has entries.
		/// </summary>
		private IAdmExecutionLogEntryCollection log = null;
		/// <summary>
		/// Cache for the GeneralSettings property; cleared at the start of each CreateDocument so
		/// every document reads current container values.
		/// </summary>
		private IAdmReportDocumentGeneralSettings generalSettings = null;

		// names of temporary files created for report's generation
		private List<string> tempFileNames = null;

		#endregion Variables

		#region Constructors

		/// <summary>
		/// The report may later be replaced by a non-null reportArg passed to CreateDocument.
		/// </summary>
		protected AdmReportDocument(ADM_REPORTDOCUMENTTYPE_ENUM type, IAdmReport report)
		{
			this.type = type;
			this.report = report;
		}

		#endregion Constructors

		#region Properties

		public ADM_REPORTDOCUMENTTYPE_ENUM Type
		{
			get
			{
				return type;
			}
		}

		public bool UseCustomColumnSettings
		{
			get
			{
				return useCustomColumnSettings;
			}
			set
			{
				useCustomColumnSettings = value;
			}
		}

		public IAdmReportColumns Columns
		{
			get
			{
				// Created on first access; ReadXml also creates it on demand, so both paths share
				// one instance.
				return columns ?? (columns = CreateColumns()); // the 'columns' variable must be set
			}
		}

		public bool UseRawValues
		{
			get
			{
				return useRawValues;
			}
			set
			{
				useRawValues = value;
			}
		}

		public IAdmExecutionLogEntryCollection Log
		{
			get
			{
				return log;
			}
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Called by CreateDocument before each generation so a subclass can clear state left by a
		/// previous document.
		/// </summary>
		abstract internal void ResetDocument();

		/// <summary>
		/// Requires itemsArg. A null reportArg keeps the report assigned earlier, so repeated calls
		/// can reuse it. State is reset before generation. The finally block builds the log and
		/// removes temp files even when generation throws; in that case chartLog may still be null.
		/// </summary>
		public byte[] CreateDocument(IAdmReport reportArg, IAdmReportArguments argumentsArg,
			IAdmListItems itemsArg, string customTitleArg)
		{
			if (itemsArg == null) {
				throw new ArgumentNullException("itemsArg");
			}

			if (reportArg != null) {
				report = reportArg;
			}

			// The parameter names are passed so the context's errors can name the public argument
			// that was missing.
			var context = new GenerateDocumentContext(report, "reportArg",
				argumentsArg, "argumentsArg", itemsArg, customTitleArg);

			ResetDocument();
			ResetGeneralDocumentSettings();
			log = null;

			IAdmExecutionLogEntryCollection chartLog = null;
			try {
				return CreateDocumentCore(context, out chartLog);
			} finally {
				// Runs after the core returns or throws, so Log reflects data retrieval entries
				// even for a failed generation.
				log = BuildGenerationLog(itemsArg, chartLog, customTitleArg);
				DeleteTempFiles();
			}
		}

		/// <summary>
		/// Implementations return the document bytes and set chartLog to any chart-building log, or
		/// leave it null.
		/// </summary>
		abstract protected byte[] CreateDocumentCore(GenerateDocumentContext context,
			out IAdmExecutionLogEntryCollection chartLog);

		#region IXmlSerializable Members

		/// <summary>
		/// IXmlSerializable allows returning null here when no schema is provided.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// The reader must be positioned on the document's element. It reads the two flag
		/// attributes, then the column general settings, then advances to the docTypeSpecific
		/// element. The subclass reads that element's content, and the reader then moves past it.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null) {
				throw new ArgumentNullException("reader");
			}

			if (reader.NodeType != XmlNodeType.Element) {
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, "reader");
			}

			useCustomColumnSettings = reader.ReadBoolAttribute(xmlAttributeUseCustomColumnSettings,
				null, true);

			useRawValues = reader.ReadBoolAttribute(xmlAttributeUseRawValues, null, true);

			if (columns == null) {
				columns = CreateColumns();
			}
			// Resets before deserializing so values from an earlier read do not carry into this
			// one.
			columns.ResetGeneralSettings();
			columns.DeserializeGeneralSettings(reader);

			// moving to <docTypeSpecific> element
			reader.ReadToFollowing(xmlElementDocumentTypeSpecific);
			// An empty docTypeSpecific element has no content, so the subclass reader is skipped.
			if (!reader.IsEmptyElement) {
				DeserializeFromXml(reader);
			}

			reader.Read(); // moving to next node after </docTypeSpecific> or <docTypeSpecific>
		}

		/// <summary>
		/// Writes in the same order ReadXml expects: version and flag attributes, column general
		/// settings, then the docTypeSpecific element with subclass content.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}

			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeUseCustomColumnSettings,
				null, useCustomColumnSettings);
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeUseRawValues,
				null, useRawValues);

			// When columns were never created, a default instance is written, so CreateColumns
			// does not run and read the report configuration just to serialize.
			AdmReportColumns columnsForWriting = columns ?? new AdmReportColumns();
			columnsForWriting.SerializeGeneralSettings(writer);

			writer.WriteStartElement(xmlElementDocumentTypeSpecific);
			SerializeToXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// SerializeToXml writes inside the already opened docTypeSpecific element;
		/// DeserializeFromXml is called with the reader on that element only when it is non-empty.
		/// </summary>
		abstract protected void SerializeToXml(XmlWriter writer);
		abstract protected void DeserializeFromXml(XmlReader reader);

		#endregion IXmlSerializable Members

		/// <summary>
		/// On first access, binds to the reports root container and preloads four document-wide
		/// properties. It then uses the container itself as the settings object. The result is
		/// cached until ResetGeneralDocumentSettings clears it.
		/// </summary>
		internal IAdmReportDocumentGeneralSettings GeneralSettings
		{
			get
			{
				if (generalSettings == null) {
					IADs reportsRootContainer = AdmObjectBinder.BindToObject(
						BackendInfo.GetContainerPath("ReportsRoot"),
						null,
						false,
						null);

					string[] properties = new string[] {
                        // header image
                        "adm-DocumentHeaderImage",
                        "adm-DocumentHeaderImageAlignment",
                       // font name, title color
                        "adm-DocumentFontName",
                        "adm-DocumentTitleColor"
                    };
					// ADSI GetInfoEx loads just the listed properties into the object's property
					// cache in one request; the second argument is reserved and must be zero.
					reportsRootContainer.GetInfoEx(properties, 0);

					generalSettings = (IAdmReportDocumentGeneralSettings)reportsRootContainer;
				}
				return generalSettings;
			}
		}

		#region Helper Methods

		/// <summary>
		/// Returns null for a null scope. BaseObjects takes precedence. If it is null and a
		/// specific base object is used, that object is wrapped in a one-element array. Otherwise
		/// the result can still be null.
		/// </summary>
		internal static IAdmReportPredefinedObject[] GetScopeBaseObjects(IAdmReportScope scope)
		{
			if (scope == null) {
				return null;
			}

			IAdmReportPredefinedObject[] scopeBaseObjects = scope.BaseObjects;

			// if multiple base objects are NULL and a single base object is specified
			if (scopeBaseObjects == null && scope.UseSpecificBaseObject) {
				AdmReportPredefinedObject baseObject = new AdmReportPredefinedObject();
				baseObject.ObjectReference = scope.SpecificBaseObject;
				scopeBaseObjects =
					new IAdmReportPredefinedObject[] { baseObject };
			}
			return scopeBaseObjects;
		}

		/// <summary>
		/// Null or empty paths are ignored; the list is created on the first real path and its
		/// files are deleted after CreateDocument finishes.
		/// </summary>
		protected void AddTempFilePath(string filePath)
		{
			if (string.IsNullOrEmpty(filePath)) {
				return;
			}

			if (tempFileNames == null) {
				tempFileNames = new List<string>();
			}
			tempFileNames.Add(filePath);
		}

		/// <summary>
		/// Sorts in place ascending with the column comparer, then reverses the whole array for
		/// descending order.
		/// </summary>
		protected static void SortItems(IAdmSearchResult[] itemValues, object sortBy,
			bool descending)
		{
			var comparer = AdmReportHelper.CreateColumnComparer(sortBy);
			Array.Sort(itemValues, comparer);

			if (descending) {
				Array.Reverse(itemValues);
			}
		}

		/// <summary>
		/// Performs grouping of items.
		/// </summary>
		/// <param name="items">Items to be grouped.</param>
		/// <param name="groupByColumn">Grouping column. Pass null to perform no grouping.</param>
		/// <param name="sortGroupsDescending">Specifies whether to sort group names in descending order.</param>
		/// <returns>Array, containing items with separators between groups.</returns>
		/// <remarks>
		/// The returned value contains all objects from 'items' argument as well as an additional
		/// object for each group of items. Those additional objects are of internal type and
		/// represent group's name.
		/// </remarks>
		protected static IAdmSearchResult[] GroupItems(
			IAdmSearchResult[] items,
			object groupByColumn,
			bool sortGroupsDescending)
		{
			// Nothing to group: the input array itself is returned, possibly null or empty.
			if (items == null
				|| items.Length == 0
				|| groupByColumn == null
				|| string.IsNullOrEmpty(ReportUtils.GetColumnStringIdentifier(groupByColumn))
				) {
				return items;
			}

			// groups an array of values
			ColumnInfo columnInfo = CreateColumnInfo(groupByColumn);
			Dictionary<ColumnValueGroup, List<IAdmSearchResult>> groupsOfValues =
				new Dictionary<ColumnValueGroup, List<IAdmSearchResult>>();
			foreach (var searchResult in items) {
				object[] columnValues = ExtractColumnValues(searchResult,
					columnInfo, false, false);
				var group = ColumnValueProcessor.GetValuesGroup(
					columnInfo,
					columnValues,
					searchResult.ObjectType,
					ServiceContext.Instance);
				if (!groupsOfValues.ContainsKey(group)) {
					var value = new List<IAdmSearchResult>() { searchResult };
					groupsOfValues.Add(group, value);
				} else {
					groupsOfValues[group].Add(searchResult);
				}
			}

			ColumnValueGroup[] groupKeys = groupsOfValues.Keys.ToArray();
			// Groups are ordered by ColumnValueGroup's own comparison, then reversed when
			// descending group order is requested.
			Array.Sort(groupKeys);

			if (sortGroupsDescending) {
				Array.Reverse(groupKeys);
			}

			// One extra slot per group for its header. For example, 5 items in groups A (2) and B
			// (3) give 7 entries: header A, 2 items, header B, 3 items.
			IAdmSearchResult[] result = new IAdmSearchResult[items.Length + groupKeys.Length];
			int index = 0;
			foreach (var groupKey in groupKeys) {
				var searchResult = CreateGroupNameSearchResult(groupKey.DisplayName);
				result[index++] = searchResult;

				var groupedValues = groupsOfValues[groupKey];
				groupedValues.CopyTo(0, result, index, groupedValues.Count);
				index += groupedValues.Count;
			}

			return result;
		}

		/// <summary>
		/// The returned result carries only the reserved group-name property, holding the name as a
		/// case-ignore string.
		/// </summary>
		protected static AdmSearchResult CreateGroupNameSearchResult(string groupName)
		{
			var result = new AdmSearchResult();
			result.AddEx(searchResultGroupName,
				ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
				groupName);
			return result;
		}

		protected static bool IsGroupNameSearchResult(IAdmSearchResult result)
		{
			return result != null && result.ContainsProperty(searchResultGroupName);
		}

		/// <summary>
		/// Throws on null. Returns an empty string for ordinary rows and for a header whose
		/// property has no values, otherwise the first value.
		/// </summary>
		protected static string GetGroupNameFromSearchResult(IAdmSearchResult result)
		{
			if (result == null) {
				throw new ArgumentNullException("result");
			}

			if (!IsGroupNameSearchResult(result)) {
				return string.Empty;
			}

			object[] values = (object[])result.GetPropertyByName(searchResultGroupName).Values;
			if (values.Length == 0) {
				return string.Empty;
			}

			return (string)values[0];
		}

		/// <summary>
		/// Throws on a null array; a null element makes CreateColumnInfo throw.
		/// </summary>
		protected static ColumnInfo[] ConvertToColumnInfos(object[] columns)
		{
			if (columns == null) {
				throw new ArgumentNullException("columns");
			}
			return Array.ConvertAll(columns, item => CreateColumnInfo(item));
		}
		
		protected static ColumnInfo CreateColumnInfo(object column)
		{
			if (column == null) {
				throw new ArgumentNullException("column");
			}

			return new ColumnInfo(column, ServiceDirectorySchemaProvider.Schema);
		}

		/// <summary>
		/// Precedence: virtual column title, then property column name, then custom column display
		/// name, else empty. A property column shows its display name unless raw values are on and
		/// alwaysUseDisplayName is false.
		/// </summary>
		protected string GetColumnTitle(ColumnInfo columnInfo, bool alwaysUseDisplayName)
		{
			if (columnInfo == null) {
				return string.Empty;
			}

			if (columnInfo.VirtualColumn != null) {
				return columnInfo.VirtualColumn.ColumnTitle;
			} else if (!string.IsNullOrEmpty(columnInfo.ColumnAsString)) {

				if (alwaysUseDisplayName || !UseRawValues) {
					return PropertyNameHelper.GetDisplayName(columnInfo.ColumnAsString,
						null,
						Daldalio.Adaxes.Adsi.Utils.ServiceContext.Instance);
				} else {
					return columnInfo.ColumnAsString;
				}
			} else if (columnInfo.ColumnAsCustomColumn != null) {
				return columnInfo.ColumnAsCustomColumn.DisplayName;
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the cached values of the column's property. For objectClass on artificial
		/// mailbox types it can drop one artificial class. When the property is absent or empty, it
		/// may return a single substitute empty value. Otherwise it returns null.
		/// </summary>
		protected static object[] ExtractColumnValues(IAdmSearchResult searchResult,
			ColumnInfo columnInfo, bool doNotGenerateEmptyValue,
			bool removeArtificialObjectClasses)
		{
			if (searchResult == null) {
				throw new ArgumentNullException("searchResult");
			}

			if (columnInfo == null) {
				throw new ArgumentNullException("columnInfo");
			}

			var setting = columnInfo.Column;
			var propName = ReportUtils.GetColumnStringIdentifier(setting);
			if (string.IsNullOrEmpty(propName)) {
				// we can only extract values from AD properties and
				// custom columns have no value in AD properties
				return null;
			}

			if (searchResult.ContainsProperty(propName)) {
				// property exists
				object[] cachedValues = (object[])searchResult.GetPropertyByName(propName).Values;
				if (cachedValues.Length != 0) {
					if (removeArtificialObjectClasses
						&& StringComparer.OrdinalIgnoreCase.Equals(propName, "objectClass")
						&& ObjectClassNames.ArtificialMailboxTypes.Contains(
						searchResult.ObjectType)) {

						// Scans from the last value and removes only the first artificial class
						// found. For example, values [top, person, user, X] with X artificial at
						// i=3 copy indexes 0 to 2, skip the second copy, and give [top, person,
						// user]. If none is found, the original array is kept.
						object[] result = new object[cachedValues.Length - 1];

						bool removed = false;
						for (int i = cachedValues.Length - 1; i >= 0; i--) {
							string objectClass = cachedValues[i] as string;
							if (string.IsNullOrEmpty(objectClass)) {
								continue;
							}

							if (ObjectClassNames.ArtificialMailboxTypes.Contains(objectClass)) {
								if (i > 0) {
									Array.Copy(cachedValues, 0, result, 0, i);
								}

								if (i < cachedValues.Length - 1) {
									Array.Copy(cachedValues, (i + 1), result,
										i, cachedValues.Length - i - 1);
								}

								removed = true;
								break;
							}
						}

						if (removed) {
							cachedValues = result;
						}
					}

					return cachedValues;
				}
			}

			// Reached when the property is missing or has no values; doNotGenerateEmptyValue
			// suppresses the substitute.
			if (!doNotGenerateEmptyValue
				&& ColumnValueProcessor.IsEmptyValueSignificant(columnInfo)) {

				object emptyValue = ColumnValueProcessor.GetEmptyValue(
					columnInfo, searchResult.ObjectType);
				if (emptyValue != null) {
					return new object[] { emptyValue };
				}
			}

			return null;
		}

		/// <summary>
		/// Skips paths that no longer exist. IO and access errors are swallowed, so a locked or
		/// read-only file cannot replace the result or exception from CreateDocument.
		/// </summary>
		private void DeleteTempFiles()
		{
			if (tempFileNames == null) {
				return;
			}

			foreach (string fileName in tempFileNames) {
				if (string.IsNullOrEmpty(fileName)
					|| !System.IO.File.Exists(fileName)
					) {
					continue;
				}

				try {
					System.IO.File.Delete(fileName);
				} catch (System.IO.IOException) { // file is used
				} catch (System.UnauthorizedAccessException) { // file is read-only
				}
			}
		}

		#endregion Helper Methods

		#region Creation Helper Methods

		/// <summary>
		/// UNDEFINED is rejected with InvalidOperationException, and any unlisted value with
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static AdmReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM type,
			IAdmReport report)
		{
			switch (type) {
				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_UNDEFINED:
					throw new InvalidOperationException();

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF:
					return new AdmReportDocumentPdf(report);

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV:
					return new AdmReportDocumentCsv(report);

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML:
					return new AdmReportDocumentHtml(report);

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX:
					return new AdmReportDocumentXlsx(report);

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF:
					return new AdmReportDocumentRtf(report);

				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		internal void ResetGeneralDocumentSettings()
		{
			generalSettings = null;
		}

		/// <summary>
		/// UNDEFINED and unknown types return the localized not-available text instead of throwing.
		/// </summary>
		internal static string GetFileExtension(ADM_REPORTDOCUMENTTYPE_ENUM type)
		{
			switch (type) {
				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_PDF:
					return "pdf";

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_CSV:
					return "csv";

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_HTML:
					return "html";

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_XLSX:
					return "xlsx";

				case ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENTTYPE_RTF:
					return "rtf";

				default:
					return AdsiResources.Strings.NotAvailable;
			}
		}

		/// <summary>
		/// For example, XLSX gives "XLSX"; used as the suffix of the generation log title.
		/// </summary>
		internal static string GetTypeText(ADM_REPORTDOCUMENTTYPE_ENUM type)
		{
			return GetFileExtension(type).ToUpper(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Determines whether groups should be sorted in descending order.
		/// </summary>
		/// <param name="reportColumns">Report columns to check.</param>
		/// <returns>True if groups should be sorted in descending order.</returns>
		/// <remarks>
		/// Groups should be sorted in descending order in case when sort column and group column
		/// are the same and grouping and sorting are enabled. In other cases, groups are always
		/// sorted in ascending order.
		/// </remarks>
		internal static bool IsSortGroupsDescending(IAdmReportColumns reportColumns)
		{
			if (reportColumns == null
				|| !reportColumns.EnableSorting
				|| reportColumns.SortBy == null
				|| !reportColumns.SortDescending) {

				return false;
			}

			if (!reportColumns.EnableGrouping || reportColumns.GroupBy == null) {
				return false;
			}

			string sortBySetting = ReportUtils.GetColumnStringIdentifier(reportColumns.SortBy);
			string groupBySetting = ReportUtils.GetColumnStringIdentifier(reportColumns.GroupBy);
			// Compares string identifiers case-insensitively, so sorting descending by
			// "Department" while grouping by "department" yields true.
			return StringComparer.InvariantCultureIgnoreCase.Equals(groupBySetting, sortBySetting);
		}

		#endregion Creation Helper Methods

		/// <summary>
		/// Loads reportColumns from the pipelined report's configuration only when none is assigned
		/// and a report exists. The returned instance receives just the custom columns, or none if
		/// there is no source.
		/// </summary>
		private AdmReportColumns CreateColumns()
		{
			AdmReportColumns reportColumnsXml = new AdmReportColumns();
			if (reportColumns == null && report != null) {
				// the account that is performing the operation may not have permissions
				// to read report configuration but have permissions to read report columns
				var reportPipelined = AdsiHelper.GetPipelined(report);
				var configuration = reportPipelined.GetConfiguration();

				reportColumns = configuration.Generator.Columns;
			}
			if (reportColumns != null) {
				reportColumnsXml.CustomColumns = reportColumns.CustomColumns;
			}
			return reportColumnsXml;
		}

		/// <summary>
		/// Returns null when there is nothing to log. Otherwise it builds one top entry titled
		/// "title - TYPE", for example "Users - PDF", using the report name when no custom title is
		/// given. The entry holds sections for data retrieval and chart building. Its type is
		/// raised to Error, or else to Warning, based on those sections.
		/// </summary>
		private IAdmExecutionLogEntryCollection BuildGenerationLog(IAdmListItems items,
			IAdmExecutionLogEntryCollection chartLog, string customReportTitle)
		{
			// Null-conditional access treats null items or a null log as having no entries.
			bool hasDataRetrievalLog = items?.DataRetrievalLog?.Count > 0;
			bool hasChartLog = chartLog != null && chartLog.Count > 0;
			if (!hasDataRetrievalLog && !hasChartLog) {
				return null;
			}

			var entries = new AdmExecutionLogEntryCollection();

			string reportTitle = customReportTitle;
			if (string.IsNullOrEmpty(reportTitle)) {
				reportTitle = report != null ? report.ReportName : string.Empty;
			}
			string typeText = GetTypeText(Type);
			string generationLogTitle = string.Format(CultureInfo.CurrentCulture,
				"{0} - {1}", reportTitle, typeText);

			AdmExecutionLogEntry generationLog = new AdmExecutionLogEntry(0,
				MessageType.Information,
				generationLogTitle,
				string.Empty);

			if (hasDataRetrievalLog) {
				AddLogEntries(items.DataRetrievalLog, generationLog.SubEntries,
					MessageType.Information, ReportStrings.DataRetrievalLog);
			}

			if (hasChartLog) {
				AddLogEntries(chartLog, generationLog.SubEntries,
					MessageType.Information, ReportStrings.ChartBuildLog);
			}

			if (generationLog.SubEntries.HasSubentriesOfType(MessageType.Error, false)) {
				generationLog.Type = MessageType.Error;
			} else if (generationLog.SubEntries.HasSubentriesOfType(MessageType.Warning, false)) {
				generationLog.Type = MessageType.Warning;
			}

			entries.Add(generationLog);
			return entries;
		}

		/// <summary>
		/// Wraps copies of the source entries under a new titled root entry. The root type is
		/// raised to Error, or else to Warning, when matching entries are found, then the root is
		/// appended to target.
		/// </summary>
		private static void AddLogEntries(IAdmExecutionLogEntryCollection source,
			IAdmExecutionLogEntryCollection target, MessageType rootType, string rootTitle)
		{
			if (source == null) {
				throw new ArgumentNullException("source");
			}

			if (target == null) {
				throw new ArgumentNullException("target");
			}

			AdmExecutionLogEntry rootEntry = new AdmExecutionLogEntry(0, rootType,
				rootTitle, string.Empty);

			AdmExecutionLogEntry.CopySubEntries(source, rootEntry.SubEntries);

			if (rootEntry.SubEntries.HasSubentriesOfType(MessageType.Error, true)) {
				rootEntry.Type = MessageType.Error;
			} else if (rootEntry.SubEntries.HasSubentriesOfType(MessageType.Warning, true)) {
				rootEntry.Type = MessageType.Warning;
			}

			target.Add(rootEntry);
		}

		#endregion Methods

		#region GenerateDocumentContext class

		/// <summary>
		/// Encapsulates properties to be passed as parameters to CreateDocumentCore method.
		/// </summary>
		[ComVisible(false)]
		protected class GenerateDocumentContext
		{
			#region Private members

			private IAdmReport report;
			private string reportArgumentName;
			private IAdmReportArguments reportArgs;
			private string reportArgsArgumentName;
			private IAdmListItems listItems;
			private string customTitle;

			/// <summary>
			/// Lazily computed and cached on first access by the properties below.
			/// </summary>
			private string documentTitle;
			private string documentDescription;
			private IAdmReportConfiguration reportConfiguration;

			#endregion Private members

			#region Constructors

			public GenerateDocumentContext(IAdmReport report, string reportArgumentName,
				IAdmReportArguments reportArgs, string reportArgsArgumentName,
				IAdmListItems listItems, string customTitle)
			{
				this.report = report;
				this.reportArgumentName = reportArgumentName;
				this.reportArgs = reportArgs;
				this.reportArgsArgumentName = reportArgsArgumentName;
				this.listItems = listItems;
				this.customTitle = customTitle;
			}
			#endregion Constructors

			#region Properties

			public IAdmListItems ListItems
			{
				get
				{
					return listItems;
				}
			}

			/// <summary>
			/// A custom title wins; otherwise the report name is used, which throws through
			/// GetReport when no report is set. The value is cached after the first read.
			/// </summary>
			public string DocumentTitle
			{
				get
				{
					return documentTitle ??
						(documentTitle = !string.IsNullOrEmpty(customTitle)
						? customTitle
						: GetReport(true).ReportName);
				}
			}

			/// <summary>
			/// Empty when there is no report. Otherwise it is read from the report's description
			/// attribute with an empty default. The empty string is cached too, so the lookup runs
			/// once.
			/// </summary>
			public string DocumentDescription
			{
				get
				{
					if (documentDescription == null) {
						// documentDescription is not yet initialized -> retrieve description
						if (report == null) {
							documentDescription = string.Empty;
						} else {
							documentDescription = AdsiHelper.GetAttributeValue<string>(
								(IAdmObject)report,
								"description",
								string.Empty,
								false);
						}
					}
					return documentDescription;
				}
			}

			/// <summary>
			/// Fetched once from the report and cached; throws through GetReport when no report is
			/// set.
			/// </summary>
			public IAdmReportConfiguration ReportConfiguration
			{
				get
				{
					return reportConfiguration ??
						(reportConfiguration = GetReport(true).GetConfiguration());
				}
			}

			#endregion Properties

			#region Methods

			/// <summary>
			/// With throwIfNotExist, a missing report raises ArgumentNullException whose message
			/// names the caller's parameter, such as "reportArg". Without it, null is returned.
			/// </summary>
			public IAdmReport GetReport(bool throwIfNotExist)
			{
				if (report == null &&
					throwIfNotExist) {
					throw new
						ArgumentNullException(string.Format(
							CultureInfo.CurrentCulture,
							ReportStrings.ErrorGenerateDocumentWithoutArgTemplate,
							reportArgumentName), innerException: null);
				}
				return report;
			}

			/// <summary>
			/// Same rule as GetReport, naming the arguments parameter in the error.
			/// </summary>
			public IAdmReportArguments GetReportArguments(bool throwIfNotExist)
			{
				if (reportArgs == null && throwIfNotExist) {
					throw new
						ArgumentNullException(string.Format(
							CultureInfo.CurrentCulture,
							ReportStrings.ErrorGenerateDocumentWithoutArgTemplate,
							reportArgsArgumentName), innerException: null);
				}
				return reportArgs;
			}

			#endregion Methods
		}

		#endregion GenerateDocumentContext class
	}
}
