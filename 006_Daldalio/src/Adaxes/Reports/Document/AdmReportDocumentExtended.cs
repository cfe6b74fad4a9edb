using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using MigraDocCore.DocumentObjectModel;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Reports.Charts;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Color = System.Drawing.Color;

namespace Daldalio.Adaxes.Reports.Document
{
	/// <summary>
	/// Base class for extended report document objects.
	/// </summary>
	/// <remarks>
	/// Defines properties that specify report content options and styles of some common kinds of content as well.
	/// Provides common methods for saving the report result items and parameter information to the document object.
	/// </remarks>
	[ComVisible(true)]
	public abstract class AdmReportDocumentExtended
		: AdmReportDocument, IAdmReportDocumentExtended
	{
		/// <summary>
		/// Hidden property name used to carry a row's style inside its search result; it never
		/// collides with a real directory attribute name.
		/// </summary>
		const string searchResultItemStyle = "{734C1ED52A634F3C8095DDB1DD20699F}";

		const string currentXmlVersion = "1.0";
		const string xmlAttributeContent = "content";
		const string xmlAttributeMultipleTables = "multipleTables";
		const string xmlAttributeEnableObjectLinks = "enableObjectLinks";
		const string xmlElementExtended = "extended";

		private ADM_REPORTDOCUMENTCONTENT_ENUM content;
		private bool multipleTables;
		private bool enableObjectLinks;

		private WebUIService defaultWebUIService;
		private string defaultUserImageFileName;

		internal Color LightGreyColor = Color.FromArgb(127, 127, 127);
		internal Color VeryLightGreyColor = Color.FromArgb(155, 155, 155);
		internal Color DarkGreyColor = Color.FromArgb(89, 89, 89);
		internal Color VeryDarkGreyColor = Color.FromArgb(63, 63, 63);
		internal Color ChartBackgroundColor = Color.FromArgb(245, 245, 245);
		internal Color ChartLabelTextColor = Color.FromArgb(128, Color.Black);
		internal Color ChartValueTextColor = Color.FromArgb(125, Color.Black);

		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="AdmReportDocumentExtended"/> class.
		/// </summary>
		/// <param name="type">The report document type.</param>
		/// <param name="report">The report entity the document is associated with.</param>
		protected AdmReportDocumentExtended(ADM_REPORTDOCUMENTTYPE_ENUM type, IAdmReport report)
			: base(type, report)
		{
			this.defaultWebUIService = WebUIService.DefaultService;

			// A service without a base URI cannot build links, so it is dropped and every URL
			// builder then returns null.
			if (this.defaultWebUIService != null && this.defaultWebUIService.ApplicationBaseUri == null)
				this.defaultWebUIService = null;
		}
		#endregion

		#region IAdmReportDocumentExtended members

		/// <summary>
		/// Gets or sets a value indicating the document contents.
		/// </summary>
		/// <value>A value from the <see cref="ADM_REPORTDOCUMENTCONTENT_ENUM"/> enumeration.</value>
		public ADM_REPORTDOCUMENTCONTENT_ENUM Content { get { return this.content; } set { this.content = value; } }

		/// <summary>
		/// Gets or sets a value indicating whether to put items into several tables grouped by categories (value=True),
		/// or to put all items into a single table (False).
		/// </summary>
		public bool MultipleTables { get { return this.multipleTables; } set { this.multipleTables = value; } }

		/// <summary>
		/// Gets or sets a value indicating whether to enable links to objects in the document.
		/// </summary>
		public bool EnableObjectLinks { get { return this.enableObjectLinks; } set { this.enableObjectLinks = value; } }
		#endregion

		#region Overriden methods

		/// <summary>
		/// Clearing the cached name forces the default photo to be added again to the next
		/// document, since files from the previous one belong to it.
		/// </summary>
		internal override void ResetDocument()
		{
			this.defaultUserImageFileName = null;
		}

		/// <summary>
		/// Implements the SerializeToXml template method that represents standard XML persistence format of report document settings.
		/// </summary>
		protected override void SerializeToXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.WriteStartElement(AdmReportDocumentExtended.xmlElementExtended);

			XmlSerializationHelper.WriteVersionAttribute(writer, AdmReportDocumentExtended.currentXmlVersion);
			XmlSerializationHelper.WriteIntAttribute(writer, AdmReportDocumentExtended.xmlAttributeContent, null,
				(int)this.content);
			XmlSerializationHelper.WriteBoolAttribute(writer, AdmReportDocumentExtended.xmlAttributeMultipleTables,
				null, this.multipleTables);
			XmlSerializationHelper.WriteBoolAttribute(writer, AdmReportDocumentExtended.xmlAttributeEnableObjectLinks,
				null, this.enableObjectLinks);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Implements the DeserializeFromXml template method that represents standard XML persistence format of report document settings.
		/// </summary>
		protected override void DeserializeFromXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// A missing element means settings saved without this section; all options fall back
			// to none or off.
			bool result = reader.ReadToFollowing(AdmReportDocumentExtended.xmlElementExtended);

			if (result)
			{
				int content = XmlSerializationHelper.ReadIntAttribute(reader, AdmReportDocumentExtended.xmlAttributeContent, null, true);
				this.content = (ADM_REPORTDOCUMENTCONTENT_ENUM)content;
				this.multipleTables = XmlSerializationHelper.ReadBoolAttribute(reader, AdmReportDocumentExtended.xmlAttributeMultipleTables, null, true);
				this.enableObjectLinks = XmlSerializationHelper.ReadBoolAttribute(reader, AdmReportDocumentExtended.xmlAttributeEnableObjectLinks, null, true);
				// Moves past the element so a derived class reads its own settings from the next
				// node.
				reader.Read();
			}
			else
			{
				this.content = ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_NONE;
				this.multipleTables = false;
				this.enableObjectLinks = false;
			}
		}
		#endregion

		#region Protected internal methods

		/// <summary>
		/// Adds the report result items to the document object.
		/// </summary>
		/// <param name="reportItems">The retrieved result items. Can be <see langword="null"/>.</param>
		/// <param name="reportColumns">The columns belonging to the report. Can be <see langword="null"/>.</param>
		/// <param name="section">A document object to which the retrieved items will be added.</param>
		protected internal void AddReportItems(IAdmListItems reportItems, IAdmReportColumns reportColumns, object section)
		{
			if (reportItems == null)
				throw new ArgumentNullException("reportItems");

			// Content is a flag set; result rows are written only when the result flag is
			// included.
			if ((this.Content & ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_TABLE) == ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_REPORTDOCUMENTCONTENT_NONE)
				return;

			// get all item IDs
			int[] itemIDs = reportItems.GetAllItemIDs(true);

			if (itemIDs == null || itemIDs.Length == 0)
			{
				// no items to display
				AddNoItemsText(section);
				return;
			}

			// Retrieve values for predefined report columns, and if user can send links
			// in e-mail, additionally for name, objectGuid, thumbnailPhoto and objectClass columns.
			ArrayList columnsToRetrieve = new ArrayList();

			if (reportColumns == null || reportColumns.Columns == null || reportColumns.Columns.Length == 0)
			{
				// only add "name" path column
				columnsToRetrieve.Add("name");
			}
			else
			{
				// add columns specified by report grid.
				columnsToRetrieve.AddRange(reportColumns.Columns);
			}

			// add additional columns when needed
			// first check what columns have been added so far
			object[] objColumns = columnsToRetrieve.ToArray();
			string sortBy = String.Empty;
			bool sortDescending = false;

			if (reportColumns != null && reportColumns.EnableSorting && reportColumns.SortBy != null)
			{
				sortBy = ReportUtils.GetColumnStringIdentifier(reportColumns.SortBy);
				sortDescending = reportColumns.SortDescending;
			}

			string groupBy = string.Empty;

			if (reportColumns != null && reportColumns.EnableGrouping && reportColumns.GroupBy != null)
			{
				groupBy = ReportUtils.GetColumnStringIdentifier(reportColumns.GroupBy);
			}

			bool needName = false;
			bool needObjectGuid = false;
			bool needThumbnail = false;
			bool needObjectClass = false;
			bool sortByAdded = false;
			bool groupByAdded = false;

			foreach (object objColumn in columnsToRetrieve)
			{
				var column = objColumn as string;

				if (string.IsNullOrEmpty(column))
				{
					continue;
				}

				// Case-insensitive match means a sort or group column already among the displayed
				// columns is not requested a second time.
				if (!sortByAdded
					&& !string.IsNullOrEmpty(sortBy)
					&& StringComparer.OrdinalIgnoreCase.Equals(column, sortBy))
				{
					sortByAdded = true;
				}

				if (!groupByAdded
					&& !string.IsNullOrEmpty(groupBy)
					&& StringComparer.OrdinalIgnoreCase.Equals(column, groupBy))
				{
					groupByAdded = true;
				}

				if (!needName && IsNameColumn(column))
				{
					needName = true;
				}
				else if (!needObjectGuid && StringComparer.OrdinalIgnoreCase.Equals(column, "objectGuid"))
				{
					needObjectGuid = true;
				}
				else if (!needThumbnail && StringComparer.OrdinalIgnoreCase.Equals(column, "thumbnailPhoto"))
				{
					needThumbnail = true;
				}
				else if (!needObjectClass && StringComparer.OrdinalIgnoreCase.Equals(column, "objectClass"))
				{
					needObjectClass = true;
				}
			}

			// Object links need objectGuid on every row so the name cell can build a link from it.
			if (this.EnableObjectLinks && !needObjectGuid)
			{
				columnsToRetrieve.Add("objectGuid");
			}

			// A name column is drawn with the user photo and object type, so those values are
			// fetched even when they are not displayed.
			if (needName)
			{
				// name is required, add thumbnail and objectClass too
				if (!needThumbnail)
					columnsToRetrieve.Add("thumbnailPhoto");

				if (!needObjectClass)
					columnsToRetrieve.Add("objectClass");
			}

			if (!sortByAdded && !String.IsNullOrEmpty(sortBy) && reportColumns != null)
			{
				columnsToRetrieve.Add(reportColumns.SortBy);
			}

			if (!groupByAdded && !string.IsNullOrEmpty(groupBy) && reportColumns != null)
			{
				columnsToRetrieve.Add(reportColumns.GroupBy);
			}

			IAdmSearchResult[] itemValues = reportItems.GetColumnValues(itemIDs, columnsToRetrieve.ToArray());

			// Styles are matched to results by position, so this relies on GetColumnValues and
			// GetItemStyles returning items in the same order as itemIDs.
			if (itemValues.Length != 0)
			{
				IAdmListItemStyle[] styles = reportItems.GetItemStyles(itemIDs);

				if (styles != null)
				{
					for (int i = 0; i < styles.Length; i++)
					{
						IAdmListItemStyle style = styles[i];

						if (style != null)
						{
							IAdmSearchResult item = itemValues[i];

							if (item != null)
							{
								// The style is attached before sorting and grouping so it travels
								// with its row when the array is reordered.
								AdmReportDocumentExtended.AddItemStyleToSearchResult(item, style);
							}
						}
					}
				}
			}

			// Sort items by the "SortBy" column if needed.
			if (!String.IsNullOrEmpty(sortBy) && reportColumns != null)
			{
				AdmReportDocument.SortItems(itemValues, reportColumns.SortBy, reportColumns.SortDescending);
			}

			// group items by the "GroupBy" column if needed
			if (!string.IsNullOrEmpty(groupBy) && reportColumns != null)
			{
				itemValues = AdmReportDocument.GroupItems(itemValues, reportColumns.GroupBy,
					AdmReportDocument.IsSortGroupsDescending(reportColumns));
			}

			// put items in the document
			if (this.MultipleTables)
			{
				AddItemsMultipleTables(section, itemValues, AdmReportDocument.ConvertToColumnInfos(objColumns), groupBy);
			}
			else
			{
				AddItemsSingleTable(section, itemValues, AdmReportDocument.ConvertToColumnInfos(objColumns), sortBy,
					sortDescending, groupBy);
			}
		}

		/// <summary>
		/// Builds a link to the item with specified identifier.
		/// </summary>
		/// <param name="objectIdentifier">One of the supported item identifiers.</param>
		/// <returns>A URL for linking to the item, or <see langword="null"/> on error.</returns>
		protected internal string BuildObjectUrl(string objectIdentifier)
		{
			return string.IsNullOrEmpty(objectIdentifier) || this.defaultWebUIService == null
				? null
				: this.defaultWebUIService.GetShowObjectUrl(objectIdentifier);
		}

		/// <summary>
		/// Builds a link to the specified object.
		/// </summary>
		/// <param name="obj">The object not attached to a particular <see cref="IAdmClient"/>.</param>
		/// <returns>A URL for linking to the object, or <see langword="null"/> on error.</returns>
		protected internal string BuildObjectUrl(IAdmTop obj)
		{
			return obj == null || this.defaultWebUIService == null
				? null
				: this.defaultWebUIService.GetShowObjectUrl(obj);
		}
		#endregion

		#region Internal methods

		internal List<KeyValuePair<string, string>> GetParameterValues(IAdmReportParameter param, IAdmReportArguments args, ClientContext clientContext, bool pipelined)
		{
			if (param == null)
			{
				return null;
			}

			if (args == null)
			{
				return null;
			}

			string value = args.GetParameterValue(param.Name, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
			object valueObj = args.GetParameterValueAsIs(param.Name);

			if (param.Type == ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_DIRECTORYOBJECT)
			{
				// Additional processing is needed to handle AD object parameters.
				return GetADObjectParameterValues(value, valueObj, param, clientContext, pipelined);
			}

			string[] displayValues = AdmParameterDisplayUtils.GetValuesDisplayText(param, value, valueObj);

			if (displayValues == null || displayValues.Length == 0)
			{
				return null;
			}

			List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

			foreach (string displayValue in displayValues)
			{
				values.Add(new KeyValuePair<string, string>(displayValue, string.Empty));
			}

			return values;
		}

		private List<KeyValuePair<string, string>> GetADObjectParameterValues(string value, object valueObj,
			IAdmParameter param, ClientContext clientContext, bool pipelined)
		{
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}

			List<string> valueStrings = new List<string>();

			object[] items = valueObj as object[];

			if (items != null && items.Length > 0)
			{
				foreach (object item in items)
				{
					// Empty string entries are skipped; if all were empty a single empty entry is
					// kept and then dropped below, so the result is an empty list rather than
					// null.
					if (item as string == string.Empty)
					{
						continue;
					}

					string s = param.ValueToString(item, ADM_VALUETARGET_ENUM.ADM_VALUETARGET_REGULAR);
					valueStrings.Add(s);
				}

				if (valueStrings.Count == 0)
				{
					valueStrings.Add(string.Empty);
				}
			}
			else
			{
				valueStrings.Add(value);
			}

			if (valueStrings.Count == 0)
			{
				return null;
			}

			List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

			foreach (string s in valueStrings)
			{
				if (string.IsNullOrEmpty(s))
				{
					continue;
				}

				string name = s;
				string url = null;

				// Only valid DNs get a friendly name and a link; any other value is shown as is
				// with a null URL.
				if (DN.IsValid(s))
				{
					AdsPath adsPath = new AdsPath("Adaxes", null, s);
					name = ObjectNameHelper.GetObjectName(adsPath, ObjectNameFormattingOptions.None);

					if (EnableObjectLinks)
					{
						try
						{
							IAdmObject obj = AdmObjectBinder.BindToObject(adsPath, clientContext, pipelined);
							url = BuildObjectUrl(obj);
						}
						catch (COMException)
						{
							// The user may not be authorized to see the object, 
							// so just leave the value without a URL.
						}
					}
				}

				result.Add(new KeyValuePair<string, string>(name, url));
			}

			return result;
		}

		/// <summary>
		/// Creates a chart renderer with the default settings.
		/// </summary>
		internal ReportChartRenderer CreateChartRenderer()
		{
			// Resolution and graphics unit settings are adjusted to get images of acceptable quality:
			// - draws to the screen resolution device independently;
			// - lines of 2 pixels width have acceptable quality on both screen and print.

			return new ReportChartRenderer()
			{
				GraphicsUnit = GraphicsUnit.Document,
				ImageResolution = 300,
				ColorBackground = ChartBackgroundColor,
				ColorLabelText = ChartLabelTextColor,
				ColorValueText = ChartValueTextColor,
				FontName = GeneralSettings.FontName,
				DrawTextMultipleTimes = true
			};
		}

		/// <summary>
		/// Gets the URL the specified column value should link to.
		/// </summary>
		/// <param name="columnInfo">The column the value belongs to.</param>
		/// <param name="value">The column value.</param>
		/// <param name="searchResult">The item the value belongs to. Can be <see langword="null"/>.</param>
		/// <param name="valueIndex">The zero-based index of the value among the property values.</param>
		/// <param name="type">The type of the link.</param>
		/// <returns>The URL, or <see langword="null"/> if the value should not be a link.</returns>
		internal string GetColumnValueUrl(ColumnInfo columnInfo, object value, IAdmSearchResult searchResult, int valueIndex,
			out HyperlinkType type)
		{
			type = HyperlinkType.Web;

			if (columnInfo == null || value == null)
			{
				return null;
			}

			if (!string.IsNullOrEmpty(columnInfo.ColumnAsString))
			{
				if (IsNameColumn(columnInfo.ColumnAsString))
				{
					string identifier = null;

					if (searchResult != null)
					{
						// objectGuid is preferred over the DN because it stays the same when the
						// object is renamed or moved; the ADS path is the last fallback.
						if (searchResult.ContainsProperty("objectGuid"))
						{
							byte[] guidBytes = (byte[])((object[])searchResult.GetPropertyByName("objectGuid").Values)[0];
							identifier = new Guid(guidBytes).ToString("D");
						}
						else if (searchResult.ContainsProperty("distinguishedName"))
						{
							identifier = (string)((object[])searchResult.GetPropertyByName("distinguishedName").Values)[0];
						}
					}

					if (string.IsNullOrEmpty(identifier))
					{
						string adsPath = searchResult != null ? searchResult.AdsPath : null;

						if (!string.IsNullOrEmpty(adsPath))
						{
							identifier = new AdsPath(adsPath).Path;
						}
					}

					return string.IsNullOrEmpty(identifier) ? null : BuildObjectUrl(identifier);
				}

				// For DN columns the value itself is the object to link to.
				if (columnInfo.Syntax == SyntaxType.DN)
				{
					type = HyperlinkType.Web;
					return BuildObjectUrl(value as string);
				}

				StringComparer comparer = StringComparer.OrdinalIgnoreCase;

				if (SyntaxTypeExtensions.IsBinaryBlob(columnInfo.Syntax))
				{
					type = HyperlinkType.Web;
					return BuildDownloadUrl(searchResult, columnInfo.ColumnAsString, valueIndex);
				}

				if (comparer.Equals(columnInfo.ColumnAsString, "Url") || comparer.Equals(columnInfo.ColumnAsString, "wWWHomePage"))
				{
					return value as string;
				}
			}
			else
			{
				IAdmReportCustomColumn customColumn = columnInfo.ColumnAsCustomColumn;

				if (customColumn != null)
				{
					if (customColumn.Type == ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT)
					{
						type = HyperlinkType.Web;
						string str = value as string ?? string.Empty;
						string identifier;

						// Values that are not Adaxes ADS paths are passed through as the
						// identifier.
						if (!TryExtractIdentifierFromAdsPath(str, out identifier))
						{
							identifier = str;
						}

						return BuildObjectUrl(identifier);
					}

					if (customColumn.Type == ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_URL)
					{
						return value as string;
					}
				}
			}

			return null;
		}

		private string BuildDownloadUrl(IAdmSearchResult searchResult, string propertyName, int valueIndex)
		{
			if (searchResult == null || this.defaultWebUIService == null)
			{
				return null;
			}

			string objectKey = null;

			if (searchResult.ContainsProperty("objectGuid"))
			{
				byte[] guidBytes = (byte[])((object[])searchResult.GetPropertyByName("objectGuid").Values)[0];
				objectKey = new Guid(guidBytes).ToString("D");
			}

			if (string.IsNullOrEmpty(objectKey))
			{
				return null;
			}

			// The property name is inserted without escaping.
			string relativeUrl = string.Format(CultureInfo.InvariantCulture, "#/Download?objectKey={0}&property={1}&index={2}",
				objectKey, propertyName, valueIndex);
			return this.defaultWebUIService.ApplicationBaseUri + relativeUrl;
		}

		/// <summary>
		/// Adds the report result items as a table to the document object.
		/// </summary>
		/// <param name="sectionObj">A document object to which the retrieved items will be added.</param>
		/// <param name="itemValues">The retrieved result items.</param>
		/// <param name="tableColumnInfos">The columns to display in the table.</param>
		/// <param name="sortByColumnId">The columns identifier to sort the contents by.</param>
		/// <param name="sortDescending">Sort order.</param>
		/// <param name="groupByColumnId">The identifier of the column to group the contents by.</param>
		internal abstract void AddItemsSingleTable(object sectionObj, IAdmSearchResult[] itemValues, ColumnInfo[] tableColumnInfos,
			string sortByColumnId, bool sortDescending, string groupByColumnId);

		/// <summary>
		/// Adds the report result items as several tables grouped by categories to the document object.
		/// </summary>
		/// <param name="sectionObj">A document object to which the retrieved items will be added.</param>
		/// <param name="itemValues">The retrieved result items.</param>
		/// <param name="tableColumnInfos">The columns to display in the table.</param>
		/// <param name="groupByColumnId">The identifier of the column to group the contents by. Can be null.</param>
		internal abstract void AddItemsMultipleTables(object sectionObj, IAdmSearchResult[] itemValues,
			ColumnInfo[] tableColumnInfos, string groupByColumnId);

		/// <summary>
		/// Adds the text indicating that the report result contains no items to the specified document object.
		/// </summary>
		/// <param name="sectionObj">The document object to which the text will be added.</param>
		internal abstract void AddNoItemsText(object sectionObj);

		/// <summary>
		/// Adds the specified bytes as a file to the document object.
		/// </summary>
		/// <remarks>
		/// The child class is responsible for deleting the added files upon closing or destroying the document.
		/// </remarks>
		/// <param name="imageBytes">The bytes containing image data.</param>
		/// <returns>The relative path to the added file. 
		/// This string can be directly stored to an image's <see cref="MigraDoc.DocumentObjectModel.Shapes.Image.Name"/> property.</returns>
		internal abstract string GetImageFileName(byte[] imageBytes);
		#endregion

		#region Protected internal static methods

		/// <summary>
		/// Determines the column index that contains object names.
		/// </summary>
		/// <param name="tableColumnInfos">The list of column infos to examine.</param>
		/// <returns>The zero-based index of a column that contains names, or -1 if no such column was found.</returns>
		protected static int GetNameColumnIndex(ColumnInfo[] tableColumnInfos)
		{
			if (tableColumnInfos == null || tableColumnInfos.Length == 0)
			{
				return -1;
			}

			for (int i = 0; i < tableColumnInfos.Length; i++)
			{
				string column = tableColumnInfos[i].ColumnAsString;

				if (!string.IsNullOrEmpty(column) && IsNameColumn(column))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Determines whether the specified property holds an object name.
		/// </summary>
		/// <param name="propName">The name of the property representing the column in report tools to check.</param>
		protected internal static bool IsNameColumn(string propName)
		{
			return StringComparer.OrdinalIgnoreCase.Equals(propName, "name")
				|| StringComparer.OrdinalIgnoreCase.Equals(propName, "cn");
		}

		/// <summary>
		/// Determines whether the specified object contains a user image that should be included in the report.
		/// </summary>
		protected internal static bool ObjectNeedsImage(IAdmSearchResult searchResult)
		{
			if (searchResult == null)
			{
				return false;
			}

			string type = searchResult.ObjectType;
			return StringComparer.OrdinalIgnoreCase.Equals(type, "user")
				|| StringComparer.OrdinalIgnoreCase.Equals(type, "inetOrgPerson");
		}
		#endregion

		#region Private and static methods

		internal static bool HasUserImage(IAdmSearchResult searchResult)
		{
			if (searchResult == null || !searchResult.ContainsProperty("thumbnailPhoto"))
				return false;

			object[] value = (object[])searchResult.GetPropertyByName("thumbnailPhoto").Values;
			return value.Length != 0;
		}

		internal string GetUserImageFileName(IAdmSearchResult searchResult)
		{
			if (HasUserImage(searchResult))
			{
				object[] value = (object[])searchResult.GetPropertyByName("thumbnailPhoto").Values;

				// Rechecked although HasUserImage already tested it; a photo that fails to decode
				// falls back to the default image.
				if (value.Length != 0)
				{
					byte[] imageBytes = (byte[])value[0];
					imageBytes = SquareImage(imageBytes);

					if (imageBytes != null)
					{
						return GetImageFileName(imageBytes);
					}
				}
			}

			return GetDefaultUserImageFileName();
		}

		internal string GetDefaultUserImageFileName()
		{
			// The default photo is added to the document once and its file name reused for every
			// user without a photo.
			if (string.IsNullOrEmpty(this.defaultUserImageFileName))
			{
				byte[] imageBytes;

				using (MemoryStream imageStream = new MemoryStream())
				{
					using (Bitmap image = new Bitmap(Properties.Resources.UnknownUserPhoto))
					{
						image.Save(imageStream, ImageFormat.Png);
						imageStream.Close();
						// ToArray still works after Close on a MemoryStream, so the encoded bytes
						// are read after closing.
						imageBytes = SquareImage(imageStream.ToArray());
						this.defaultUserImageFileName = GetImageFileName(imageBytes);
					}
				}
			}

			return this.defaultUserImageFileName;
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Returns null when the bytes cannot be loaded as an image, because Bitmap throws
		/// ArgumentException for unreadable data; callers treat null as "use the default image".
		/// </summary>
		internal static byte[] SquareImage(byte[] source)
		{
			try
			{
				return SquareImageCore(source);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		internal static void AddItemStyleToSearchResult(IAdmSearchResult searchResult, IAdmListItemStyle style)
		{
			if (searchResult == null)
				return;

			if (style == null)
				return;

			searchResult.AddEx(searchResultItemStyle, ADSTYPEENUM.ADSTYPE_UNKNOWN, style);
		}

		internal static IAdmListItemStyle GetItemStyleFromSearchResult(IAdmSearchResult searchResult)
		{
			if (searchResult == null)
				return null;

			if (!searchResult.ContainsProperty(searchResultItemStyle))
				return null;

			object[] ms = (object[])searchResult.GetPropertyByName(searchResultItemStyle).Values;

			if (ms.Length == 0)
				return null;

			return (IAdmListItemStyle)ms[0];
		}

		internal static bool UserCanConfigureScopeIncludeOptions(IAdmReportScope scope)
		{
			if (scope != null)
			{
				IAdmReportScopeIncludeOptions options = scope.IncludeOptions;

				if (options != null)
				{
					return options.AllowChangeScope;
				}
			}

			return false;
		}

		internal static string GetScopeIncludeOptionsCheckTitle(IAdmReportScope scope)
		{
			if (scope == null || scope.IncludeOptions == null)
			{
				return string.Empty;
			}

			return scope.IncludeOptions.ScopeTitle;
		}

		internal static bool GetScopeIncludeOptionsCheckState(IAdmReportScope scope)
		{
			// Checked only for the subtree scope; any other scope reports unchecked.
			return scope != null
				&& scope.IncludeOptions != null
				&& scope.IncludeOptions.Scope == ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
		}

		/// <summary>
		/// Null or empty input and already square images are returned unchanged, as the same array,
		/// without re-encoding; only non-square images are re-encoded as PNG.
		/// </summary>
		private static byte[] SquareImageCore(byte[] source)
		{
			if (source == null || source.Length == 0)
				return source;

			using (MemoryStream stream = new MemoryStream(source))
			using (Image image = new Bitmap(stream))
			{
				if (image.Width == image.Height)
					return source;

				// Squaring the image: just add a transparent area, don't deform the original image.

				int size = Math.Max(image.Width, image.Height);
				// The margins are centred, e.g. a 100x60 image gives size 100, offsetLeft 0 and
				// offsetTop 20, so 20 transparent pixels are added above and below.
				double offsetLeft = ((double)size - image.Width) / 2;
				double offsetTop = ((double)size - image.Height) / 2;

				Rectangle destRect = new Rectangle(0, 0, size, size);
				// The source rectangle is given negative-equivalent placement by offsetting it by
				// the margins, so the original pixels land centred inside the size x size
				// destination and nothing is stretched.
				RectangleF sourceRect = new RectangleF((float)offsetLeft, (float)offsetTop, size, size);

				using (Bitmap bitmap = new Bitmap(size, size))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					// It is important to set the interpolation mode to High, since otherwise transparent areas 
					// may be rendered with incorrect colors.
					graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
					graphics.DrawImage(image, sourceRect, destRect, GraphicsUnit.Pixel);

					using (MemoryStream imageStream = new MemoryStream())
					{
						bitmap.Save(imageStream, ImageFormat.Png);
						return imageStream.ToArray();
					}
				}
			}
		}

		private static bool TryExtractIdentifierFromAdsPath(string str, out string identifier)
		{
			if (!str.StartsWith("Adaxes:", StringComparison.OrdinalIgnoreCase))
			{
				identifier = null;
				return false;
			}

			try
			{
				AdsPath path = new AdsPath(str);

				switch (path.PathType)
				{
					case AdsPathType.Guid: identifier = path.Guid.ToString("B", CultureInfo.InvariantCulture); break;
					case AdsPathType.Sid: identifier = path.Sid.ToString(); break;
					case AdsPathType.DN: identifier = path.DN; break;
					// Other path types still count as success but yield an empty identifier, which
					// BuildObjectUrl turns into null.
					default: identifier = string.Empty; break;
				}

				return true;
			}
			catch (FormatException)
			{
				identifier = null;
				return false;
			}
		}
		#endregion
	}
}
