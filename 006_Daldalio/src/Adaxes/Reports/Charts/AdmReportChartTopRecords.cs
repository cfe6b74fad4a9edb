using System;
using System.Collections.Generic;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Utils;

using IAdmReportColumns = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportColumns;
using IAdmReportTopRecordsChartColumnInfo =
	Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportTopRecordsChartColumnInfo;
using IAdmReportChartTopRecords =
	Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportChartTopRecords;

using IAdmListItems = Daldalio.Adaxes.Interop.Adsi.ListItems.IAdmListItems;
using IAdmSearchResult = Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult;
using IAdmSearchResultProperty = Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResultProperty;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Search;
using System.Linq;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Administrative report "Top Records" chart.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmReportChartTopRecords :
		AdmReportChartBase,
		IAdmReportChartTopRecords
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmReportChartTopRecords"/> class.
		/// </summary>
		/// <param name="columns">Columns from parent report.</param>
		/// <param name="clientContext">The client context</param>
		/// <param name="pipelined">True, if report is pipelined.</param>
		public AdmReportChartTopRecords(
			IAdmReportColumns columns,
			ClientContext clientContext,
			bool pipelined
			)
			: base( columns, clientContext, pipelined )
		{

		}

		#region AdmReportChartBase implementation

		/// <summary>
		/// Reset object to the initial state.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();

			// Zero records means GetRecords returns an empty array until a count is set.
			numOfRecords = 0;
			sortByColumn = null;
			firstColumn = null;
			sortDescending = false;
		}

		#region Serialization

		/// <summary>
		/// Serialize chart XML (this is called by default Serialize, implement it instead of Serialize when possible)
		/// </summary>
		/// <param name="report">Parent report.</param>
		/// <param name="writer">XML writer.</param>
		/// <returns>
		/// Null or <see cref="AdditionalSerializationModifications"/>.
		/// </returns>
		protected override AdditionalSerializationModifications Serialize(
			IAdmObject report,
			XmlWriter writer
			)
		{
			if( report == null )
			{
				throw new ArgumentNullException( "report" );
			}

			if( writer == null )
			{
				throw new ArgumentNullException( "writer" );
			}

			// <xml version="1.0"/>
			XmlSerializationHelper.WriteVersionAttribute(
				writer, currentXmlVersion );

			// <recordCount/>
			XmlSerializationHelper.WriteIntAttribute(
				writer, xmlAttributeRecordCount, null, numOfRecords );

			// <sortByCol>
			string sortByColumnId =
				SortByColumn.Column == null
				? String.Empty
				: ReportUtils.GetColumnStringIdentifier( SortByColumn.Column );
			// A missing sort column is written as an empty identifier, which Deserialize passes to
			// GetColumnByIdentifier.
			writer.WriteAttributeString( xmlAttributeSortByColumn, sortByColumnId );

			// <sortByColName>
			writer.WriteAttributeString(
				xmlAttributeSortByColumnDisplayName,
				SortByColumn.CustomDisplayName );

			// <firstByCol>
			string firstColumnId =
				FirstColumn.Column == null
				? String.Empty
				: ReportUtils.GetColumnStringIdentifier( FirstColumn.Column );
			writer.WriteAttributeString( xmlAttributeFirstColumn, firstColumnId );

			// <firstColName>
			writer.WriteAttributeString(
				xmlAttributeFirstColumnDisplayName,
				FirstColumn.CustomDisplayName );

			// <sortDescending>
			XmlSerializationHelper.WriteBoolAttribute(
				writer, xmlAttributeSortDescending, null, sortDescending );

			return null;
		}

		/// <summary>
		/// Deserializes chart XML (this is called by default Deserialize, implement it instead of Deserialize when possible)
		/// </summary>
		/// <param name="report">Parent report.</param>
		/// <param name="reader">XML reader.</param>
		protected override void Deserialize(
			IAdmObject report,
			XmlReader reader
			)
		{
			if( report == null )
			{
				throw new ArgumentNullException( "report" );
			}

			if( reader == null )
			{
				throw new ArgumentNullException( "reader" );
			}

			// <recordCount/>
			numOfRecords = XmlSerializationHelper.ReadIntAttribute(
				reader, xmlAttributeRecordCount, null, true );

			// <sortByCol>
			string sortByColumnId = XmlSerializationHelper.ReadStringAttribute(
				reader, xmlAttributeSortByColumn, null, true );
			// Columns can be null, and then the column stays null and GetRecords returns nothing.
			SortByColumn.Column = Columns?.GetColumnByIdentifier( sortByColumnId );

			// <sortByColName>
			SortByColumn.CustomDisplayName =
				XmlSerializationHelper.ReadStringAttribute(
					reader, xmlAttributeSortByColumnDisplayName, null, true );

			// <firstByCol>
			string firstColumnId =
				XmlSerializationHelper.ReadStringAttribute(
					reader, xmlAttributeFirstColumn, null, true );
			FirstColumn.Column = Columns?.GetColumnByIdentifier( firstColumnId );

			// <firstColName>
			FirstColumn.CustomDisplayName =
				XmlSerializationHelper.ReadStringAttribute(
					reader, xmlAttributeFirstColumnDisplayName, null, true );

			// <sortDescending>
			sortDescending =
				XmlSerializationHelper.ReadBoolAttribute(
					reader, xmlAttributeSortDescending, null, true );
		}

		#endregion Serialization

		/// <summary>
		/// Chart type.
		/// </summary>
		public override Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM Type
		{
			get
			{
				return Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS;
			}
		}

		/// <summary>
		/// Gets list of AD properties required by this report chart to calculate.
		/// </summary>
		/// <returns>
		/// List of AD properties or null.
		/// </returns>
		public override string[] GetInvolvedAdObjectProperties()
		{
			string firstColumnAdProperty =
				AdmReportChartBase.GetAdPropertyNameForColumn(
					FirstColumn.Column, excludeAdaxesCalculatedProperties: false );

			string sortColumnAdProperty =
				AdmReportChartBase.GetAdPropertyNameForColumn(
					SortByColumn.Column, excludeAdaxesCalculatedProperties: false );

			if( String.IsNullOrEmpty( firstColumnAdProperty ) && String.IsNullOrEmpty( sortColumnAdProperty ) )
			{
				return null;
			}

			var properties = new List<string>();

			if( !String.IsNullOrEmpty( firstColumnAdProperty ) )
			{
				properties.Add( firstColumnAdProperty );
			}

			if (!string.IsNullOrEmpty(sortColumnAdProperty))
			{
				properties.Add(sortColumnAdProperty);
			}

			return properties.ToArray();
		}

		#endregion AdmReportChartBase implementation

		#region IAdmReportChartTopRecords

		/// <summary>
		/// Number of records to be retrieved (top N).
		/// </summary>
		public int NumberOfRecords
		{
			get { return numOfRecords; }
			set { numOfRecords = value; }
		}

		/// <summary>
		/// Gets column to show in the first column with object name.
		/// </summary>
		public IAdmReportTopRecordsChartColumnInfo FirstColumn
		{
			// Both column-info getters create the object on first use, so they never return null
			// and Serialize can read them without checks.
			get { return firstColumn ?? (firstColumn = new AdmReportTopRecordsChartColumnInfo()); }
		}

		/// <summary>
		/// Gets column by which items are sorted.
		/// </summary>
		public IAdmReportTopRecordsChartColumnInfo SortByColumn
		{
			get { return sortByColumn ?? (sortByColumn = new AdmReportTopRecordsChartColumnInfo()); }
		}

		/// <summary>
		/// If set to True, result is sorted in the descending order by <see cref="SortByColumn" />.
		/// </summary>
		public bool SortDescending
		{
			get { return sortDescending; }
			set { sortDescending = value; }
		}

		/// <summary>
		/// Gets report "top records".
		/// </summary>
		/// <param name="itemsArg">Result items.</param>
		/// <param name="columnsToFetchArg">Array of columns to fetch. Optional, might be null.</param>
		/// <returns>
		/// Array of report results.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///   <para><paramref name="itemsArg"/> is null.</para>
		/// </exception>
		/// <exception cref="COMException">Error: 'invalid pointer'.</exception>
		/// <exception cref="COMException">Error: 'specified interface not supported'.</exception>
		public IAdmSearchResult[] GetRecords(
			IAdmListItems itemsArg,
			object[] columnsToFetchArg
			)
		{
			if( itemsArg == null )
			{
				throw new ArgumentNullException( "itemsArg" );
			}

			if( SortByColumn == null || SortByColumn.Column == null )
			{
				// if there is no column to sort by - return nothing
				// (there are legacy VBSerialized reports that don't have it)
				return Array.Empty<IAdmSearchResult>();
			}

			Log.Clear();

			// The column syntax is used to drop sort values of the wrong type, so those records
			// never reach the comparer.
			AdsType columnType =
				AdmReportHelper.GetColumnSyntax( SortByColumn.Column ).AdsType;

			// get all records
			int[] allResultIDs = itemsArg.GetAllItemIDs( true );
			IAdmSearchResult[] allResults =
				itemsArg.GetColumnValues(
					allResultIDs, new object[] { SortByColumn.Column } );

			string sortColumnId =
				ReportUtils.GetColumnStringIdentifier( SortByColumn.Column );

			var filteredResults = new List<IAdmSearchResult>();

			// collection with sort values
			for( int i = 0; i < allResults.Length; i++ )
			{
				var result = allResults[ i ];

				object sortValue = null;
				if( result != null && result.ContainsProperty( sortColumnId ) )
				{
					var values = (object[])result.GetPropertyByName( sortColumnId ).Values;
					if( values.Length > 0 )
					{
						var value = values[ 0 ];
						if( columnType.IsTypeSuitable( value ) )
						{
							sortValue = values[ 0 ];
						}
					}
				}

				if( sortValue != null )
				{
					// Each kept result is tagged with its own item ID, because after sorting the
					// position no longer matches allResultIDs.
					result.AddEx(
						innerObjectIdPropertyName,
						Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_INTEGER,
						allResultIDs[ i ] );

					filteredResults.Add( result );
				}
			}

			// if no records found - return empty array to save some time
			if( filteredResults.Count == 0 )
			{
				return Array.Empty<IAdmSearchResult>();
			}

			// create sorting comparer
			var comparer = AdmReportHelper.CreateColumnComparer( SortByColumn.Column );
			// The comparer sorts ascending, and descending order comes from reversing afterwards,
			// so records with equal keys also come out in reverse order.
			filteredResults.Sort( comparer );

			if( SortDescending )
			{
				filteredResults.Reverse();
			}

			// get first X elements
			int numberOfElements = Math.Min( filteredResults.Count, NumberOfRecords );
			IAdmSearchResult[] sortedResults = new IAdmSearchResult[ numberOfElements ];

			filteredResults.CopyTo( 0, sortedResults, 0, numberOfElements );

			// get columns additionally (results might only contain the sorting column)
			List<object> columns = new List<object>();

			if( FirstColumn.Column != null )
			{
				columns.Add( FirstColumn.Column );
			}

			if( columnsToFetchArg != null )
			{
				columns.AddRange( columnsToFetchArg );
			}

			List<int> firstResultIDs = null;
			if( columns.Count > 0 )
			{
				firstResultIDs = new List<int>();
			}

			foreach( var result in sortedResults )
			{
				if( firstResultIDs != null )
				{
					int objectId = (int)((object[])result.GetPropertyByName(
								innerObjectIdPropertyName ).Values)[ 0 ];
					firstResultIDs.Add( objectId );
				}

				// The tag is removed even when no more columns are needed, so callers never see
				// the temporary property.
				result.Remove( innerObjectIdPropertyName );
			}

			if( firstResultIDs != null )
			{
				// get columns
				var otherResults = itemsArg.GetColumnValues(
					firstResultIDs.ToArray(), columns.ToArray() );

				// columns from other fetch results to use
				var otherResultsColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach( var column in columns )
				{
					var columnId = ReportUtils.GetColumnStringIdentifier( column );
					// The sort column is skipped because each result already holds it from the
					// first fetch, and adding it again would duplicate it.
					if( StringComparer.OrdinalIgnoreCase.Equals( columnId, sortColumnId ) )
					{
						continue;
					}

					otherResultsColumns.Add( columnId );
				}

				// add columns to results
				for( int i = 0; i < otherResults.Length; i++ )
				{
					var otherResult = otherResults[ i ];
					var sortedResult = sortedResults[ i ];
					foreach( var columnId in otherResultsColumns )
					{
						// skip missing columns - NB: we already expand the columnId to complete form
						if( StringComparer.OrdinalIgnoreCase.Equals( columnId, "adspath" ) )
						{
							sortedResult.AdsPath = otherResult.AdsPath;
						}
						else if( otherResult.ContainsProperty( columnId ) )
						{
							IAdmSearchResultProperty propertyValue =
								otherResult.GetPropertyByName( columnId );
							sortedResult.Add( propertyValue );
						}
					}
				}
			}

			return sortedResults;
		}

		#endregion IAdmReportChartTopRecords

		// Data

		#region Constants

		/// <summary>
		/// Name of the temporary property that stores the inner object ID of a result.
		/// </summary>
		private const string innerObjectIdPropertyName = "{76A3441E9FE6-43FA99D8-3CBB0A8EEF72}";

		#region XML

		/// <summary>
		/// Current XML version.
		/// </summary>
		/// <remarks>
		/// This version should be modified and serialization/deserialization code should handle version change.
		/// </remarks>
		private const string currentXmlVersion = "1.0";

		/// <summary>
		/// Name of attribute of report, that stores number of records.
		/// </summary>
		private const string xmlAttributeRecordCount = "recordCount";

		/// <summary>
		/// Name of attribute of report, that stores sortByColumn
		/// </summary>
		private const string xmlAttributeSortByColumn = "sortByCol";

		/// <summary>
		/// Name of attribute of report, that stores name of sortByColumn
		/// </summary>
		private const string xmlAttributeSortByColumnDisplayName = "sortByColName";

		/// <summary>
		/// Name of attribute of report, that stores firstColumn
		/// </summary>
		private const string xmlAttributeFirstColumn = "firstByCol";

		/// <summary>
		/// Name of attribute of report, that stores name of firstColumn
		/// </summary>
		private const string xmlAttributeFirstColumnDisplayName = "firstColName";

		/// <summary>
		/// Name of attribute of report, that stores sortDescending flag.
		/// </summary>
		private const string xmlAttributeSortDescending = "sortDescending";

		#endregion XML

		#endregion Constants

		#region Data

		private int numOfRecords;
		private AdmReportTopRecordsChartColumnInfo sortByColumn;
		private AdmReportTopRecordsChartColumnInfo firstColumn;
		private bool sortDescending;

		#endregion Data
	}
}
