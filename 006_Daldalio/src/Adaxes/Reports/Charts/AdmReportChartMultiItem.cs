using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Utils;

using IAdmReportArguments = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportArguments;
using IAdmReportColumns = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportColumns;
using IAdmReportChartItem = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportChartItem;
using IAdmReportChartMultiItem = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportChartMultiItem;

using IAdmListItems = Daldalio.Adaxes.Interop.Adsi.ListItems.IAdmListItems;
using IAdmSearchResult = Daldalio.Adaxes.Interop.Adsi.Search.IAdmSearchResult;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daldalio.Adaxes.Reports.Charts
{
	/// <summary>
	/// Administrative report chart with multiple counters/items (aka Dynamic report chart).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( true )]
	public class AdmReportChartMultiItem : AdmReportChartBase, IAdmReportChartMultiItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmReportChartMultiItem"/> class.
		/// </summary>
		/// <param name="chartType">Chart Type.</param>
		/// <param name="columns">Columns from parent report.</param>
		/// <param name="clientContext">The client context</param>
		/// <param name="pipelined">True, if report is pipelined.</param>
		public AdmReportChartMultiItem(
			Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM chartType,
			IAdmReportColumns columns,
			ClientContext clientContext,
			bool pipelined
			)
			: base( columns, clientContext, pipelined )
		{
			// Only the absolute-values and percentages types are accepted, because this class
			// serializes and reports whatever type it is given; any other chart type has its own
			// class.
			if( chartType != Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR
				&& chartType != Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE
				)
			{
				throw new ArgumentOutOfRangeException( ReportXmlAttrChartType );
			}

			// The type is set only here and in Deserialize, so a restored chart can carry any
			// value of the enum that passes the range check there.
			type = chartType;
		}

		#region AdmReportChartBase implementation

		/// <summary>
		/// Reset object to the initial state.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();

			// Clearing the items after the base reset makes Deserialize start from an empty chart
			// rather than merging into old items.
			items = null;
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
			XmlSerializationHelper.WriteVersionAttribute( writer, CurrentXmlVersion );

			// <chartType/>
			XmlSerializationHelper.WriteIntAttribute(
				writer, ReportXmlAttrChartType, null, (int)type );

			// The items element is always written, even when there are no items, so Deserialize
			// can find it by name in every saved chart.
			writer.WriteStartElement( ReportXmlElementItems );

			if( items != null )
			{
				foreach( var item in items )
				{
					// Null entries are dropped from the XML, so after a round trip the array is
					// shorter and the positions of later items move down.
					if( item == null )
						continue;

					IXmlSerializable serializable = item as IXmlSerializable;
					// Every item must implement IXmlSerializable; any other item stops the save
					// part-way, after earlier items have already been written.
					if( !(item is IXmlSerializable) )
					{
						throw new InvalidCastException
						(
							String.Format
							(
								global::System.Globalization.CultureInfo.CurrentCulture,
								Adsi.Resources.ReportStrings.ErrorCantCastReportChartItemTemplate,
								typeof( IXmlSerializable )
							)
						);
					}

					writer.WriteStartElement( ReportXmlElementItem );
					serializable.WriteXml( writer );
					writer.WriteEndElement();
				}
			}

			writer.WriteEndElement();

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

			var chartType = XmlSerializationHelper.ReadIntAttribute(
				reader, ReportXmlAttrChartType, null, true );
			// The stored integer is checked against the enum before the cast, so an unknown chart
			// type fails here instead of reaching Type.
			ExceptionHelper.ThrowIfValueNotInEnum(
				typeof( Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM ), chartType );

			type = (Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM)chartType;

			items = null;
			// ReadToFollowing moves forward from the current position, so the attributes above
			// must be read before this call.
			if( reader.ReadToFollowing( ReportXmlElementItems ) &&
				reader.ReadToDescendant( ReportXmlElementItem) )
			{
				Collection<IAdmReportChartItem> itemsCollection =
					new Collection<IAdmReportChartItem>();

				// The loop is do-while because ReadToDescendant has already placed the reader on
				// the first item element.
				do
				{
					AdmReportChartItem item = new AdmReportChartItem(
						Columns,
						ClientContext,
						Pipelined);

					item.ReadXml( reader );
					itemsCollection.Add( item );
				}
				while( reader.ReadToNextSibling( ReportXmlElementItem ) );

				// An items element with no item children leaves items null, not an empty array,
				// matching the unset state after Reset.
				if( itemsCollection.Count > 0 )
				{
					items = itemsCollection.ToArray();
				}
			}
		}

		#endregion Serialization

		/// <summary>
		/// Chart type.
		/// </summary>
		public override Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM Type
		{
			get { return type; }
		}

		/// <summary>
		/// Gets list of AD properties required by this report chart to calculate.
		/// </summary>
		/// <returns>
		/// List of AD properties or null.
		/// </returns>
		public override string[] GetInvolvedAdObjectProperties()
		{
			// The list is created only when a property name is found, so the method returns null,
			// never an empty array.
			List<string> properties = null;

			if( Items == null || Items.Length == 0 )
			{
				return null;
			}

			foreach( var item in Items )
			{
				if( item != null && item.ValueCalculator != null )
				{
					string propertyName =
						GetAdPropertyNameForColumn(
							item.ValueCalculator.Column, excludeAdaxesCalculatedProperties: false );

					if( !String.IsNullOrEmpty( propertyName ) )
					{
						if( properties == null )
						{
							properties = new List<string>();
						}
						// Duplicates are not removed; two items on the same column add that
						// property name twice.
						properties.Add( propertyName );
					}
				}
			}

			if( properties != null )
			{
				return properties.ToArray();
			}
			else
			{
				return null;
			}
		}

		#endregion AdmReportChartBase implementation

		#region IAdmReportChartMultiItem

		/// <summary>
		/// Array of report chart multi-item items.
		/// </summary>
		public IAdmReportChartItem[] Items
		{
			get { return items; }
			set { items = value; }
		}

		/// <summary>
		/// Calculates values of report chart multi-item items.
		/// </summary>
		/// <param name="itemsArg">Result items.</param>
		/// <param name="argumentsArg">Report arguments.</param>
		/// <returns>
		/// Array of calculated values.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		///    <para><paramref name="itemsArg"/> is null.</para>
		/// </exception>
		/// <exception cref="COMException">Error: 'invalid pointer'.</exception>
		/// <exception cref="COMException">Error: 'specified interface not supported'.</exception>
		public int[] CalculateChartItemValues(IAdmListItems itemsArg, IAdmReportArguments argumentsArg)
		{
			if( itemsArg == null )
			{
				throw new ArgumentNullException( "itemsArg" );
			}

			// The log is cleared before the early return, so an empty chart also leaves no
			// messages from an earlier run.
			Log.Clear();

			if( Items == null || Items.Length == 0 )
			{
				return Array.Empty<int>();
			}

			bool bindingRequired = false;
			List<object> columnsToFetch = new List<object>( Items.Length );

			foreach( var item in Items )
			{
				if( item != null && item.ValueCalculator != null )
				{
					if( item.ValueCalculator.Column != null )
					{
						columnsToFetch.Add( item.ValueCalculator.Column );
					}

					// The three binding columns are added only once, however many items need
					// binding.
					if( !bindingRequired && AdmReportChartItem.NeedToBindToObject( item ) )
					{
						bindingRequired = true;
						columnsToFetch.Add( "adspath" );
						columnsToFetch.Add( "objectClass" );
						columnsToFetch.Add( "objectGuid" );
					}
				}
			}

			// GetAllItemIDs and GetColumnValues are taken to return results in the same order; the
			// calculators rely on that match.
			int[] resultIDs = itemsArg.GetAllItemIDs( true );
			IAdmSearchResult[] adsiResults;

			if( columnsToFetch.Count > 0 )
			{
				adsiResults = itemsArg.GetColumnValues(
					resultIDs, columnsToFetch.ToArray() );
			}
			else
			{
				// When no columns are needed, the calculators still get one slot per result ID,
				// each slot null, so counts come from the array length.
				adsiResults = new IAdmSearchResult[ resultIDs.Length ];
			}

			// The output has one value per item, in item order, so callers can match values to
			// items by position.
			int[] chartValues = new int[ Items.Length ];

			for( int i = 0; i < Items.Length; i++ )
			{
				IAdmReportChartItem item = Items[i];

				if( item == null || item.ValueCalculator == null )
				{
					// -1 marks a missing item or calculator and is not a count; an example result
					// for three items is [5, -1, 12].
					chartValues[i] = -1;
				}
				else
				{
					chartValues[i] = item.ValueCalculator.CalculateValue(
						adsiResults, argumentsArg, Log );
				}
			}

			return chartValues;
		}

		/// <summary>
		/// Create new report chart item.
		/// </summary>
		/// <returns></returns>
		public IAdmReportChartItem CreateItem()
		{
			return new AdmReportChartItem(
				Columns,
				ClientContext,
				Pipelined);
		}

		#endregion IAdmReportChartMultiItem

		#region Constants

		/// <summary>
		/// Current XML version.
		/// </summary>
		/// <remarks>
		/// This version should be modified and serialization/deserialization code should handle version change.
		/// </remarks>
		private const string CurrentXmlVersion = "1.0";

		/// <summary>
		/// Name of attribute of report, that stores chart chartType.
		/// </summary>
		private const string ReportXmlAttrChartType = "chartType";

		/// <summary>
		/// Name of &lt;items&gt; element of report, that is parent for all chart items.
		/// </summary>
		private const string ReportXmlElementItems = "items";

		/// <summary>
		/// Name of &lt;item&gt; element of report, that store one report chart item.
		/// </summary>
		private const string ReportXmlElementItem = "item";

		#endregion Constants

		#region Data

		private Interop.Adsi.Reports.ADM_REPORTCHARTTYPE_ENUM type;
		private IAdmReportChartItem[] items;

		#endregion Data
	}
}
