/*
 * Holds a report's column configuration and moves it between memory and the directory: which
 * columns are shown, which may be offered, and how results are sorted and grouped. A column is
 * either a string (an attribute name or keyword) or an IAdmReportCustomColumn, and a custom column
 * counts only when the current CustomColumns array holds one with the same ID. Serialize validates
 * everything first, then writes sort, group and column lists as one XML string into
 * "adm-ReportColumns". It replaces every custom-column child object and lists the new children's
 * DNs in "adm-ReportCustomColumns". Deserialize loads custom columns before the XML, so that
 * string identifiers in the XML can resolve to those column objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>COM-visible implementation of <see cref="T:Daldalio.Adaxes.Adsi.IAdmReportColumns"/> interface.</summary>
	[ComVisible(true)]
	public class AdmReportColumns
		: AdmMarshalByRefObject, IAdmReportColumns, ISerializableReportConfigSection
	{
		#region Constants

		/// <summary>
		/// Written as the version attribute of the root element by SerializeGeneralSettings;
		/// DeserializeGeneralSettings does not read it back.
		/// </summary>
		private const string currentXmlVersion = "1.0";

		/// <summary>
		/// Layout of the general-settings XML: a columns root carrying the sort, group and restrict
		/// attributes, with visibleColumns and allowedColumns children that each hold col elements.
		/// The col name is also the root element of each serialized custom column.
		/// </summary>
		private const string xmlElementColumns = "columns";
		private const string xmlElementVisibleColumns = "visibleColumns";
		private const string xmlElementAllowedColumns = "allowedColumns";
		private const string xmlElementColumn = "col";
		private const string xmlAttributeEnableSorting = "sort";
		private const string xmlAttributeSortDescending = "sortDescending";
		private const string xmlAttributeSortBy = "sortBy";
		private const string xmlAttributeGroup = "group";
		private const string xmlAttributeGroupBy = "groupBy";
		private const string xmlAttributeRestrictAvailableColumns = "restrictAvailableColumns";

		#endregion

		#region Fields

		/// <summary>
		/// The array as passed to the CustomColumns setter, plus a map from ID to column built from
		/// it with case-insensitive keys; the setter always sets both to null or both to non-null
		/// together.
		/// </summary>
		private IAdmReportCustomColumn[] customColumns;
		private Dictionary<string, IAdmReportCustomColumn> customColumnToIdMap;

		/// <summary>
		/// Each entry is a string identifier or a custom column whose ID is in customColumnToIdMap;
		/// the setter rejects nulls and other types.
		/// </summary>
		private object[] columns; //resulting column collection to be displayed in the report

		private bool enableSorting;
		/// <summary>
		/// Holds a string, a defined custom column, or any other value the setter lets through;
		/// ValidateData rejects values of other types when Serialize runs.
		/// </summary>
		private object sortByColumn;
		private bool sortDescending;

		private bool enableGrouping;
		private object groupByColumn;

		private bool restrictAvailableColumns;
		/// <summary>
		/// Kept to the same per-entry rules as the visible columns.
		/// </summary>
		private object[] allowedColumns; //available columns collection

		#endregion	//Fields

		#region Public properties

		/// <summary>Columns to display in the report.</summary>
		public object[] Columns
		{
			get
			{
				return columns;
			}
			set
			{
				// A null array is accepted and clears the list; otherwise one invalid entry
				// throws, and the old value stays in place.
				EnsureColumnsValidForReport(value);
				columns = value;
			}
		}

		/// <summary>A value whether results can be sorted (for list reports only).</summary>
		public bool EnableSorting
		{
			get
			{
				return enableSorting;
			}
			set
			{
				enableSorting = value;
			}
		}

		/// <summary>Which column results should be sorted by (for list reports).</summary>
		/// <remarks>Can contain a <see cref="F:Daldalio.Adaxes.Directory.Criteria.Criteria.Type"/>, 
		/// a <see cref="F:Daldalio.Adaxes.Directory.Criteria.CriteriaItem.AttributeName"/>,
		/// a <see cref="T:Daldalio.Adaxes.Adsi.Reports.IAdmReportCustomColumn"/>,
		/// a <see cref="T:Daldalio.Adaxes.Adsi.Reports.ReportMetabaseProperty"/> value or null.</remarks>
		public object SortBy
		{
			get
			{
				return sortByColumn;
			}
			set
			{
				// Only custom columns are checked here, and only by ID, so any object whose ID
				// matches a defined column passes. Strings and other values are stored unchecked
				// until ValidateData runs.
				IAdmReportCustomColumn customColumnArg = value as IAdmReportCustomColumn;
				if (customColumnArg != null && !IsCustomColumnDefined(customColumnArg))
				{
					throw new ArgumentException(ReportStrings.ErrorColumnNotDefinedForReport);
				}

				sortByColumn = value;
			}
		}

		/// <summary>A flag indicating sort order for sortByColumn (for list reports only).</summary>
		public bool SortDescending
		{
			get
			{
				return sortDescending;
			}
			set
			{
				sortDescending = value;
			}
		}

		/// <summary>A value whether results can be grouped (for list reports only).</summary>
		public bool EnableGrouping
		{
			get
			{
				return enableGrouping;
			}
			set
			{
				enableGrouping = value;
			}
		}

		/// <summary>Which column results should be grouped by (for list reports).</summary>
		/// <remarks>Can contain a <see cref="F:Daldalio.Adaxes.Directory.Criteria.Criteria.Type"/>, 
		/// a <see cref="F:Daldalio.Adaxes.Directory.Criteria.CriteriaItem.AttributeName"/>,
		/// a <see cref="T:Daldalio.Adaxes.Adsi.Reports.IAdmReportCustomColumn"/>,
		/// a <see cref="T:Daldalio.Adaxes.Adsi.Reports.ReportMetabaseProperty"/> value or null.</remarks>
		public object GroupBy
		{
			get
			{
				return groupByColumn;
			}
			set
			{
				// Same rule as SortBy: a custom column must already be in CustomColumns, matched
				// by ID.
				IAdmReportCustomColumn customColumnArg = value as IAdmReportCustomColumn;
				if (customColumnArg != null && !IsCustomColumnDefined(customColumnArg))
				{
					throw new ArgumentException(ReportStrings.ErrorColumnNotDefinedForReport);
				}

				groupByColumn = value;
			}
		}

		/// <summary>A flag indicating if avaiable columns should be restricted.</summary>
		public bool RestrictAvailableColumns
		{
			get
			{
				return restrictAvailableColumns;
			}
			set
			{
				restrictAvailableColumns = value;
			}
		}

		/// <summary>Columns that are available for displaying in the report.</summary>
		public object[] AllowedColumns
		{
			get
			{
				return allowedColumns;
			}
			set
			{
				EnsureColumnsValidForReport(value);
				allowedColumns = value;
			}
		}

		/// <summary>Possible custom report columns.</summary>
		public IAdmReportCustomColumn[] CustomColumns
		{
			get
			{
				return customColumns;
			}
			set
			{
				// Null and empty arrays both end up stored as null, so the getter never returns an
				// empty array. Clearing the map this way makes every custom column count as
				// undefined afterwards.
				if (value == null || value.Length == 0)
				{
					customColumns = null;
					customColumnToIdMap = null;
					return;
				}

				// The map is built into a new dictionary, so a null entry or a repeated ID throws
				// before the current columns and map are replaced. Because the comparer is
				// case-insensitive, IDs "Col1" and "col1" count as duplicates.
				Dictionary<string, IAdmReportCustomColumn> newCustomColumnToIdMap =
					new Dictionary<string, IAdmReportCustomColumn>(value.Length, StringComparer.OrdinalIgnoreCase);

				for (int i = 0; i < value.Length; ++i)
				{
					IAdmReportCustomColumn customColumn = value[i];
					if (customColumn == null)
					{
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, 
							ReportStrings.ErrorColumnAtIndexIsNullTemplate, i));
					}
					// Throws with the index of the second occurrence; for IDs ["a", "b", "A"] the
					// error names index 2.
					if (newCustomColumnToIdMap.ContainsKey(customColumn.ID))
					{
						throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, 
							ReportStrings.ErrorColumnAtIndexHasNotUniqueIDTemplate, i));
					}
					newCustomColumnToIdMap.Add(customColumn.ID, customColumn);
				}

				// Columns, AllowedColumns, SortBy and GroupBy are not checked again here. Entries
				// that refer to a custom column that has just been removed are caught by
				// ValidateData when Serialize runs.
				customColumns = value;
				customColumnToIdMap = newCustomColumnToIdMap;
			}
		}

		#endregion	//Public properties

		#region IAdmReportColumns Members

		/// <summary>Creates a new <see cref="T:Daldalio.Adaxes.Adsi.Reports.IAdmReportCustomColumn"/> object.</summary>
		public IAdmReportCustomColumn CreateCustomColumn()
		{
			// The new column is not registered. It must be put into the CustomColumns array before
			// it can be used in Columns, SortBy or GroupBy.
			return new AdmReportCustomColumn();
		}

		/// <summary>Gets a column object bu identifier.</summary>
		/// <param name="identifierArg">The identifier.</param>
		public object GetColumnByIdentifier(string identifierArg)
		{
			// An empty identifier resolves to null, and this is how an empty sortBy or groupBy
			// attribute becomes "no column".
			if (string.IsNullOrEmpty(identifierArg))
			{
				return null;
			}

			// Custom column IDs take precedence over plain names, without regard to case. If a
			// custom column has ID "Department", the strings "department" and "DEPARTMENT" both
			// return that column object rather than the string.
			if (customColumnToIdMap != null && customColumnToIdMap.ContainsKey(identifierArg))
			{
				return customColumnToIdMap[identifierArg];
			}

			// Any identifier that matches no custom column is passed back unchanged as a string.
			return identifierArg; //as metabase attribute or one of the AttributeScope keywords
		}

		#endregion	//IAdmReportColumns Members

		#region ISerializableReportConfigSection Members

		/// <summary>Serializes the page configuration data to an IADs-compatible object.</summary>
		/// <param name="reportArg">A report object the page config should be stored to.</param>
		/// <returns>A new <see cref="T:Daldalio.Adaxes.Adsi.AdditionalSerializationModifications"/> object.</returns>
		public AdditionalSerializationModifications Serialize(IAdmObject reportArg)
		{
			// The report object receives every Put, and its path and client context are used to
			// find and create custom-column children.
			if (reportArg == null)
			{
				throw new ArgumentNullException("reportArg");
			}

			// Runs before anything is written, so an invalid configuration throws
			// InvalidOperationException and reportArg is left untouched.
			ValidateData();

			//store report general settings to "adm-ReportColumns" attribute
			using (MemoryStream resultStream = new MemoryStream())
			{
				// CheckCharacters is off, so characters that are not valid XML are written without
				// an error.
				XmlWriterSettings writerSettings = new XmlWriterSettings()
				{
					Encoding = Encoding.UTF8,
					Indent = false,
					CheckCharacters = false //for files with binary data objects
				};

				using (XmlWriter xmlWriter = XmlWriter.Create(resultStream, writerSettings))
				{
					SerializeGeneralSettings(xmlWriter);
				} // using [xmlWriter]

				byte[] generalSettingsData = resultStream.ToArray();
				// The bytes are decoded back into a string because the attribute holds text;
				// Deserialize encodes that text to UTF-8 again before parsing.
				reportArg.Put("adm-ReportColumns", Encoding.UTF8.GetString(generalSettingsData));
			}   // using [resultStream]

            // Collects the side effects for the caller. Every existing custom-column child found
            // under the report is scheduled for deletion; the search does not throw on failure, so
            // a report with no stored children gives an empty list.
            AdditionalSerializationModifications additionalModifications = new AdditionalSerializationModifications();

            //if report is being saved (not created) then remove obsolete custom columns
            additionalModifications.ObjectsToBeDeleted.AddRange(FindCustomColumns(reportArg, false));

			//store custom columns
            List<string> customColumnsAttributeValues = new List<string>();
            // Each new child gets its position as adm-CollectionItemOrder (0, 1, 2, …).
            // Deserialize sorts ascending on this value, so the array order survives a round trip.
            int itemOrderNumber = 0;
            if (customColumns != null)
			{
				// Children are created through the non-pipelined view of the report, used as an
				// ADSI container.
				IADsContainer reportAsContainer = (IADsContainer)reportArg.AsNonPipelined();

				foreach (IAdmReportCustomColumn customColumn in customColumns)
				{
					// Each save creates new children with generated RDNs instead of updating the
					// old ones; the old ones are in ObjectsToBeDeleted.
					IAdmObject customColumnObject = (IAdmObject)reportAsContainer.Create(
						"adm-ReportCustomColumn", AdsiHelper.GenerateRdn("adm-ReportCustomColumn"));

					string serializedCustomColumn = SerializeCustomColumnToXml(customColumn);
					customColumnObject.Put("adm-SerializedXmlData",
						serializedCustomColumn);

					// An empty run-as ID writes nothing. Any other value must parse as a GUID, or
					// new Guid throws FormatException. It is stored as the 16 bytes of the GUID,
					// and Deserialize turns those bytes back into a braced string.
					string runAsRuntimeId = customColumn.RunScriptAs.LocalDataStorageId;
					Guid runAsLdsGuid =
						string.IsNullOrEmpty(runAsRuntimeId)
							? Guid.Empty
							: new Guid(runAsRuntimeId);
					if (runAsLdsGuid != Guid.Empty)
					{
						customColumnObject.Put("adm-LocalDataStorageId", runAsLdsGuid.ToByteArray());
					}

					// The order is taken from the position in customColumns.
					customColumnObject.Put("adm-CollectionItemOrder", itemOrderNumber);
					++itemOrderNumber;

					// Each child is committed right here, inside Serialize, before the report
					// itself is saved by the caller.
					customColumnObject.SetInfo();

					additionalModifications.CreatedObjects.Add(customColumnObject);

					// The DN of each committed child is collected for the report's multi-valued
					// reference attribute.
					customColumnsAttributeValues.Add(customColumnObject.ObjectInfo.DN.ToString());
				}
			}

			// With no custom columns the reference attribute is cleared; otherwise its whole value
			// set is replaced by the new DNs.
			if (customColumnsAttributeValues.Count == 0)
			{
				reportArg.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
					"adm-ReportCustomColumns", null);
			}
			else
			{
				reportArg.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
					"adm-ReportCustomColumns", customColumnsAttributeValues.ToArray());
			}

		    return additionalModifications;
        }

		#endregion	//ISerializableReportConfigSection Members

        #region ISerializableObject Members

        /// <summary>Deserializes an object from the underlying <see cref="T:Daldalio.Adaxes.Adsi.IAdmObject"/> object.</summary>
        /// <param name="reportArg">A report object the page config should be loaded from.</param>
        /// <exception cref="T:System.ArgumentNullException">Argument <paramref name="reportArg"/> must be non-null.</exception>
        public void Deserialize(IAdmObject reportArg)
        {
            // The report's path and client context are used for the search and the XML attribute
            // is read from it, so null is rejected up front.
            if (reportArg == null)
            {
                throw new ArgumentNullException("reportArg");
            }

            //deserialize custom columns

            DirectorySearcher customColumnsSearcher =
                DirectorySearcherBuilder.Default(reportArg.ObjectInfo.ClientContext, false, reportArg.ObjectInfo.Path)
                    .AttributeScope("adm-ReportCustomColumns")
                    .Sort(new AdmSortOption("adm-CollectionItemOrder", AdmSortDirection.Ascending))
                    .Build();

            // The search uses an attribute-scope query over the DNs listed in
            // "adm-ReportCustomColumns". It is sorted by adm-CollectionItemOrder, so columns come
            // back in the order Serialize wrote them.
            List<IAdmReportCustomColumn> newCustomColumns = new List<IAdmReportCustomColumn>();
            // If the report or a listed child does not exist (Win32 error 8240), the error is
            // swallowed and the columns collected so far are kept; any other COM error propagates.
            try
            {
                using (IEnumerator<IAdmTop> customColumnObjects =
                    new SearchResultEnumerator(customColumnsSearcher, reportArg.ObjectInfo.ClientContext, false))
                {
                    while (customColumnObjects.MoveNext())
                    {
                        IAdmObject customColumnObject = (IAdmObject)customColumnObjects.Current;
                        IAdmReportCustomColumn customColumn = null;
                        // The XML body written by SerializeCustomColumnToXml; a missing or empty
                        // value leaves customColumn null.
                        string retrievedSerializedCustomColumn =
                            AdsiHelper.GetAttributeValue<string>(customColumnObject,
                                                                    "adm-SerializedXmlData", null, false);
                        if (!string.IsNullOrEmpty(retrievedSerializedCustomColumn))
                        {
                            customColumn = DeserializeCustomColumnFromXml(retrievedSerializedCustomColumn);
                        }

                        if (customColumn != null)
                        {
                            // Turned back into the braced "B" form, e.g.
                            // "{00112233-4455-6677-8899-aabbccddeeff}", the same form new
                            // Guid(string) accepts in Serialize.
                            byte[] runScriptAsLdsGuidBytes = AdsiHelper.GetAttributeValue<byte[]>(customColumnObject,
                                                                        "adm-LocalDataStorageId", null, false);
                            if (runScriptAsLdsGuidBytes != null)
                            {
                                customColumn.RunScriptAs.LocalDataStorageId =
                                    new Guid(runScriptAsLdsGuidBytes).ToString("B");
                            }
                        }

                        ((IReportCustomColumn)customColumn)?.NotifyLoadedOrSaved();

                        // Added in search order, so the index matches adm-CollectionItemOrder.
                        newCustomColumns.Add(customColumn);
                    }
                }
            }
            catch (COMException comEx)
            {
                // ERROR_DS_NO_SUCH_OBJECT
                if (comEx.ErrorCode != ComHresult.FromWin32(8240))
                {
                    throw;
                }
            }

            // Assigned through the property so the ID map is rebuilt and nulls and duplicate IDs
            // are rejected. This must happen before the general settings are read, since
            // identifier lookup depends on the map.
            CustomColumns = newCustomColumns.ToArray();

            //deserialize general configuration

            ResetGeneralSettings();
            // The settings have just been reset, so a missing or empty attribute leaves all flags
            // false and all column fields null.
            string configValue = AdsiHelper.GetAttributeValue<string>(reportArg,
                                                        "adm-ReportColumns", null, false);
            if (!String.IsNullOrEmpty(configValue))
            {
                // The stored text is turned back into UTF-8 bytes so that XmlReader can parse it
                // from a stream.
                byte[] data = Encoding.UTF8.GetBytes(configValue);
                using (MemoryStream inputStream = new MemoryStream(data))
                {
                    XmlReaderSettings settings = new XmlReaderSettings()
                    {
                        ValidationType = ValidationType.None,
                        IgnoreComments = true,
                        CheckCharacters = false //for the case that data contains binary data
                    };

                    using (XmlReader xmlReader = XmlReader.Create(inputStream, settings))
                    {
                        DeserializeGeneralSettings(xmlReader);
                    }
                }
            }
        }

        /// <summary>Notifies the object that it has been saved to underlying <see cref="T:Daldalio.Adaxes.Adsi.IAdmObject"/> object.</summary>
        /// <remarks><para>Client code SHOULD call this method immediatelly AFTER successful saving an object 
        /// with an IAdmObject.SetInfo() call.</para>
        /// <para>Client code SHOULD NOT call this method before a actual saving.</para></remarks>
        public void NotifySaved()
        {
            // With no custom columns there is nothing to notify.
            if (customColumns == null)
            {
                return;
            }

            // Each column is told it has been persisted, through the IReportCustomColumn interface
            // that the column also implements.
            foreach (IAdmReportCustomColumn customColumn in customColumns)
            {
                (customColumn as IReportCustomColumn).NotifyLoadedOrSaved();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Writes one complete columns element, at whatever position the writer currently has; the
        /// caller owns and closes the writer.
        /// </summary>
        internal void SerializeGeneralSettings(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(xmlElementColumns);
            XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

            //SortingOrder
            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeEnableSorting, null, enableSorting);

            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeSortDescending, null, sortDescending);

            // A null column is written as an empty string, which GetColumnByIdentifier turns back
            // into null on load. A non-null value round-trips only if its string identifier
            // resolves to the same column again.
            string xmlSortBy = sortByColumn == null ? string.Empty : ReportUtils.GetColumnStringIdentifier(sortByColumn);
            writer.WriteAttributeString(xmlAttributeSortBy, xmlSortBy);

            //GroupingOrder
            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeGroup, null, enableGrouping);

            string xmlGroupBy = groupByColumn == null ? string.Empty : ReportUtils.GetColumnStringIdentifier(groupByColumn);
            writer.WriteAttributeString(xmlAttributeGroupBy, xmlGroupBy);

            //ReportColumns
            XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeRestrictAvailableColumns, null, restrictAvailableColumns);

            writer.WriteStartElement(xmlElementVisibleColumns);
            if (columns != null)
            {
                foreach (object column in columns)
                {
                    // Null entries are skipped; the setters and ValidateData already reject nulls.
                    if (column == null)
                        continue;

                    string colString = ReportUtils.GetColumnStringIdentifier(column);

                    writer.WriteElementString(xmlElementColumn, colString);
                }
            }
            // The element is written even when the list is null or empty; on load, an element with
            // no col children leaves the field at its reset value.
            writer.WriteEndElement();

            writer.WriteStartElement(xmlElementAllowedColumns);
            if (allowedColumns != null)
            {
                foreach (object column in allowedColumns)
                {
                    if (column == null)
                        continue;

                    string colString = ReportUtils.GetColumnStringIdentifier(column);

                    writer.WriteElementString(xmlElementColumn, colString);
                }
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects a reader positioned before the columns element. It moves to that element, reads
        /// its attributes, then walks the two column lists in document order.
        /// </summary>
        internal void DeserializeGeneralSettings(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            reader.ReadToDescendant(xmlElementColumns);

            //SortingOrder
            enableSorting = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeEnableSorting, null, true);
            sortDescending = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeSortDescending, null, true);
            string sortByStringValue = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeSortBy, null, true);
            // The stored string is resolved in two steps: an empty string becomes null, a custom
            // column ID becomes that column object, and any other string stays a string.
            object sortByColumnIdentifier = GetColumnByIdentifier(sortByStringValue);
            sortByColumn = GetColumnObject(sortByColumnIdentifier);

            //GroupingOrder
            enableGrouping = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeGroup, null, true);
            string groupByStringValue = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeGroupBy, null, true);
            object groupByColumnIdentifier = GetColumnByIdentifier(groupByStringValue);
            groupByColumn = GetColumnObject(groupByColumnIdentifier);

            //ReportColumns
            restrictAvailableColumns = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeRestrictAvailableColumns, null, true);
            
            // ReadToFollowing searches forward from the current node; if the element or its col
            // children are missing, columns keeps its earlier value.
            if (reader.ReadToFollowing(xmlElementVisibleColumns))
            {
                if (reader.ReadToDescendant(xmlElementColumn))
                {
                    //visible columns
                    ArrayList visibleColumnsList = new ArrayList();
                    do
                    {
                        // Reads the element's text and leaves the reader on its end tag, which is
                        // where ReadToNextSibling needs it to be.
                        string val = reader.ReadString();

                        object column = GetColumnByIdentifier(val);

                        // An empty col element resolves to null and is stored as a null entry.
                        visibleColumnsList.Add(column);
                    }
                    while (reader.ReadToNextSibling(xmlElementColumn));

                    // assignment
                    if (visibleColumnsList.Count == 0)
                    {
                        columns = null;
                    }
                    else
                    {
                        // Each entry goes through GetColumnObject, which turns any remaining
                        // string that matches a custom column ID into that column object.
                        columns = new object[visibleColumnsList.Count];
                        for (int i = 0; i < visibleColumnsList.Count; i++)
                        {
                            columns[i] = GetColumnObject(visibleColumnsList[i]);
                        }
                    }
                }
            }

            // Read after the visible list; this relies on allowedColumns following visibleColumns,
            // as SerializeGeneralSettings writes it.
            if (reader.ReadToFollowing(xmlElementAllowedColumns))
            {
                if (reader.ReadToDescendant(xmlElementColumn))
                {
                    ArrayList allowedColumnsList = new ArrayList();

                    //allowed columns
                    do
                    {
                        string val = reader.ReadString();

                        object column = GetColumnByIdentifier(val);

                        allowedColumnsList.Add(column);
                    }
                    while (reader.ReadToNextSibling(xmlElementColumn));

                    if (allowedColumnsList.Count == 0)
                    {
                        allowedColumns = null;
                    }
                    else
                    {
                        allowedColumns = new object[allowedColumnsList.Count];
                        for (int i = 0; i < allowedColumnsList.Count; i++)
                        {
                            allowedColumns[i] = GetColumnObject(allowedColumnsList[i]);
                        }
                    }
                }
            }

            // Moves the reader past its current node so that the caller can continue after the
            // columns data.
            reader.Read(); // Reader to next element
        }

        /// <summary>
        /// Custom columns and their map are left as they are; only the settings stored in the XML
        /// attribute are cleared.
        /// </summary>
        internal void ResetGeneralSettings()
        {
            enableSorting = false;

            sortByColumn = null;

            sortDescending = false;

            enableGrouping = false;

            groupByColumn = null;

            restrictAvailableColumns = false;

            columns = null;

            allowedColumns = null;
        }
        #endregion	//Internal methods

        #region Private methods

        /// <summary>
        /// A null array is accepted. Every entry must be non-null, and it must be either a string
        /// or a custom column defined by ID. For ["department", undefinedColumn] the error is an
        /// ArgumentException naming index 1; for [42] it is an InvalidOperationException naming
        /// index 0 and the type Int32.
        /// </summary>
        private void EnsureColumnsValidForReport(object[] columnsToCheck)
        {
            if (columnsToCheck == null)
            {
                return;
            }

            for (int i = 0; i < columnsToCheck.Length; i++)
            {
                if (columnsToCheck[i] == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, 
                        ReportStrings.ErrorColumnAtIndexIsNullTemplate, i));
                }

                IAdmReportCustomColumn customColumn = columnsToCheck[i] as IAdmReportCustomColumn;
                if (customColumn != null)
                {
                    if (!IsCustomColumnDefined(customColumn))
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, 
                            ReportStrings.ErrorColumnAtIndexNotDefinedForReportTemplate, i));
                    }
                }
                else if (!(columnsToCheck[i] is string))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, 
                        ReportStrings.ErrorInvalidReportColumnIdentifierAtIndexTemplate, i, columnsToCheck[i].GetType()));
                }
            }
        }

        private bool IsCustomColumnDefined(IAdmReportCustomColumn customColumn)
        {
            // With no custom columns the map is null, so every custom column counts as undefined.
            return customColumnToIdMap != null && customColumnToIdMap.ContainsKey(customColumn.ID);
        }

        /// <summary>
        /// Checks the whole state again just before saving. The CustomColumns getter returns the
        /// stored array itself, so its entries can change after the setter ran, and the other
        /// fields are never checked against later custom-column changes.
        /// </summary>
        private void ValidateData()
        {
            if (customColumns != null)
            {
                try
                {
                    // This set uses the default case-sensitive comparer, unlike the
                    // case-insensitive map built by the CustomColumns setter.
                    HashSet<string> customColumnsIDs = new HashSet<string>();
                    for (int i = 0; i < customColumns.Length; i++)
                    {
                        IAdmReportCustomColumn customColumn = customColumns[i];
                        if (customColumn == null)
                        {
                            throw new ArgumentException(
                                string.Format(CultureInfo.CurrentCulture,
                                    ReportStrings.ErrorColumnAtIndexIsNullTemplate, i));
                        }

                        if (customColumnsIDs.Contains(customColumn.ID))
                        {
                            throw new ArgumentException(
                                string.Format(CultureInfo.CurrentCulture,
                                    ReportStrings.ErrorColumnAtIndexHasNotUniqueIDTemplate, i));
                        }

                        customColumnsIDs.Add(customColumn.ID);
                    }
                }
                catch (Exception ex)
                {
                    // Every check wraps its failure in an InvalidOperationException whose message
                    // names the section that failed, and keeps the original error as the inner
                    // exception.
                    throw new InvalidOperationException(ReportStrings.ErrorFailedToValidateCustomColumns, ex);
                }
            }

            if (columns != null)
            {
                try
                {
                    EnsureColumnsValidForReport(columns);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ReportStrings.ErrorFailedToValidateVisibleColumns, ex);
                }
            }

            if (allowedColumns != null)
            {
                try
                {
                    EnsureColumnsValidForReport(allowedColumns);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ReportStrings.ErrorFailedToValidateAllowedColumns, ex);
                }
            }

            if (sortByColumn != null)
            {
                try
                {
                    // The single sort column is wrapped in a one-element array so it goes through
                    // the same per-entry rules as the lists.
                    EnsureColumnsValidForReport(new[] { sortByColumn });
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ReportStrings.ErrorFailedToValidateSortByColumn, ex);
                }
            }

            if (groupByColumn != null)
            {
                try
                {
                    EnsureColumnsValidForReport(new[] { groupByColumn });
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(ReportStrings.ErrorFailedToValidateGroupByColumn, ex);
                }
            }
        }

        /// <summary>
        /// Finds the direct children of type adm-ReportCustomColumn and binds to them. When
        /// throwOnFail is false, a COM error or a null result yields an empty list instead of
        /// throwing.
        /// </summary>
        private static IEnumerable<IAdmObject> FindCustomColumns(IAdmObject baseObject, bool throwOnFail)
        {
            if (baseObject == null)
            {
                throw new ArgumentNullException("baseObject");
            }

            using (ISearchResultIterator customColumnsSearchIterator =
                DirectorySearcherBuilder.Default(baseObject.ObjectInfo.ClientContext, false, baseObject.ObjectInfo.Path)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                    .Criteria(new Criteria().AddType("adm-ReportCustomColumn"))
                    .Build()
                    .ExecuteSearch())
            {
                try
                {
                    // FetchAll runs inside the using block, so all results are read before the
                    // iterator is disposed.
                    AdmSearchResult[] searchResults = customColumnsSearchIterator.FetchAll();

                    if (searchResults != null)
                    {
                        Collection<AdsPath> customColumns = new Collection<AdsPath>();
                        foreach (AdmSearchResult res in searchResults)
                        {
                            customColumns.Add(res.AdsPath);
                        }

                        // Binds to the collected paths with the base object's client context.
                        return AdmObjectBinder.BindToObjects(customColumns, baseObject.ObjectInfo.ClientContext, false, null);
                    }
                }
                catch (COMException)
                {
                    if (throwOnFail)
                    {
                        throw;
                    }
                }
            }

            return new List<IAdmObject>();
        }

        /// <summary>
        /// Wraps the column's own XML in a col element and returns it as a UTF-8 decoded string.
        /// The column must implement IXmlSerializable, or InvalidCastException is thrown.
        /// </summary>
        private static string SerializeCustomColumnToXml(IAdmReportCustomColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            using (MemoryStream resultStream = new MemoryStream())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings()
                {
                    Encoding = Encoding.UTF8,
                    Indent = false,
                    CheckCharacters = false
                };
                using (XmlWriter xmlWriter = XmlWriter.Create(resultStream, writerSettings))
                {
                    xmlWriter.WriteStartElement(xmlElementColumn);

                    System.Xml.Serialization.IXmlSerializable xmlSerializableColumn = column as System.Xml.Serialization.IXmlSerializable;
                    if (xmlSerializableColumn == null)
                    {
                        throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, 
                            ReportStrings.ErrorCantCastReportCustomColumnTemplate, 
                            typeof(System.Xml.Serialization.IXmlSerializable)));
                    }

                    xmlSerializableColumn.WriteXml(xmlWriter);

                    xmlWriter.WriteEndElement();
                }   // using [xmlWriter]
                byte[] serializedData = resultStream.ToArray();
                return Encoding.UTF8.GetString(serializedData);
            }   // using [resultStream]
        }

        /// <summary>
        /// Always builds an AdmReportCustomColumn, whatever type was saved. It moves to the col
        /// wrapper written by SerializeCustomColumnToXml and lets the column read its own content.
        /// </summary>
        private static AdmReportCustomColumn DeserializeCustomColumnFromXml(string xml)
        {
            AdmReportCustomColumn customColumn = new AdmReportCustomColumn();
            using (MemoryStream inputStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                XmlReaderSettings settings = new XmlReaderSettings()
                {
                    ValidationType = ValidationType.None,
                    IgnoreComments = true,
                    CheckCharacters = false
                };
                using (XmlReader xmlReader = XmlReader.Create(inputStream, settings))
                {
                    xmlReader.ReadToDescendant(xmlElementColumn);
                    customColumn.ReadXml(xmlReader);
                    return customColumn;
                }
            }
        }

        /// <summary>
        /// Null stays null. A string that matches a custom column ID, without regard to case,
        /// becomes that column object; any other value comes back as it was passed in.
        /// </summary>
        private object GetColumnObject(object col)
        {
            if (col == null)
            {
                return null;
            }

            string strCol = col as string;
            if (strCol != null && customColumnToIdMap != null && customColumnToIdMap.ContainsKey(strCol))
            {
                return customColumnToIdMap[strCol];
            }

            return col;
        }

        #endregion	//Private methods
    }
}
