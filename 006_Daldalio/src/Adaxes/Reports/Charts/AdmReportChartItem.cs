using System;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using System.Xml.Schema;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using System.Runtime.InteropServices;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Reports.Charts
{
    #region AdmReportChartItem class

    /// <summary>
    /// Represents a single item of an Adaxes report chart.
    /// </summary>
    [ComVisible(true)]
	public class AdmReportChartItem : AdmMarshalByRefObject, IAdmReportChartItem, IXmlSerializable
    {
        private ClientContext mClientContext;
        private Boolean mPipelined;

        private String mLabel = String.Empty;
		private AdmReportChartItemValueCalculator mValueCalculator;
		private String mToolTip = String.Empty;
		private Int32 mColor = -1;
        private IAdmReport mLinkedReport;
        private IAdmReportArguments mLinkedReportArguments;

        /// <summary>
        /// The ID is kept apart from the bound report so the report can be bound lazily; an empty
        /// string means there is no linked report.
        /// </summary>
        private String mLinkedReportID = String.Empty;

        #region Constants for chart item serialization

        private const String CurrentXmlVersion = "1.0";

        private const String XmlAttributeLabel = "label";
        private const String XmlAttributeTooltip = "tooltip";
        private const String XmlAttributeColor = "color";
        private const String XmlAttributeReportId = "reportId";

        private const String XmlElementValueCalculator = "valueCalculator";
        private const String XmlElementLinkedReport = "linkedReport";
        private const String XmlElementReportArguments = "reportArguments";

        #endregion

        /// <summary>
		/// Initializes a new instance of the <see cref="AdmReportChartItem"/> class.
		/// </summary>
		/// <param name="columns">Columns of a chart that owns this item.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Pipelined.</param>
		public AdmReportChartItem (IAdmReportColumns columns, ClientContext clientContext, Boolean pipelined)
		{
			if (columns == null)
			{
				throw new ArgumentNullException ("columns");
			}
			// Each item gets its own calculator bound to the owning chart's columns, so
			// ValueCalculator is never null.
			mValueCalculator = new AdmReportChartItemValueCalculator (columns);
            mClientContext = clientContext;
            mPipelined = pipelined;
		}

		#region Public methods

        /// <summary>
		/// Gets or sets the short description of the item.
		/// </summary>
		/// <value>The short description of the item.</value>
		public String Label
		{
			get
			{
				return mLabel;
			}
			set
			{
				mLabel = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="IAdmReportChartItemValueCalculator"/> object to compute the value of the item.
		/// </summary>
		/// <value>The <see cref="IAdmReportChartItemValueCalculator"/> object to compute the value of the item.</value>
		public IAdmReportChartItemValueCalculator ValueCalculator
        {
            get
            {
                return mValueCalculator;
            }
        }

        /// <summary>
        /// Gets or sets the extended item description.
        /// </summary>
        /// <value>The extended item description.</value>
        public String Tooltip
		{
			get
			{
				return mToolTip;
			}
			set
			{
				mToolTip = value;
			}
		}

        /// <summary>
        /// Gets or sets the index (ID) of the object's color.
        /// </summary>
        /// <value>The index (ID) of the report object's color.</value>
        public Int32 Color
        {
			get
			{
				return mColor;
			}
			set
			{
				mColor = value;
			}
		}

        /// <summary>
        /// Gets or sets the report to be (possibly) displayed when you click on the column representing this item
        /// in the chart.
        /// </summary>
        /// <value>Linked report.</value>
        /// <remarks>Can be <b>null</b>.</remarks>
        public IAdmReport LinkedReport
        {
            get
            {
                // The report is found and bound on first access only, then cached. If the ID was
                // set by ReadXml, reading this property starts a directory search.
                if (mLinkedReport == null && !String.IsNullOrEmpty (mLinkedReportID)) //string is short so it's ok to use empty check
                {
                    AdmSearchResult searchResult = ReportQueries.FindReportById (mLinkedReportID, true);
                    mLinkedReport = (IAdmReport) AdmObjectBinder.BindToObject (searchResult, mClientContext, mPipelined);
                }
                return mLinkedReport;
            }
            set
            {
                mLinkedReport = value;
                if (value != null)
                {
                    // The ID is taken from the assigned report so WriteXml stores it even if the
                    // getter is never called.
                    mLinkedReportID = value.ReportId;
                }
                else
                {
                    mLinkedReportID = String.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the arguments of the linked report.
        /// </summary>
        /// <value>Linked report's arguments.</value>
        /// <remarks>Can be <b>null</b>.</remarks>
        public IAdmReportArguments LinkedReportArguments
        {
            get
            {
                return mLinkedReportArguments;
            }
            set
            {
                mLinkedReportArguments = value;
            }
        }

		/// <summary>
		/// This method is reserved and should not be used.
		/// </summary>
		/// <returns>Always <b>null</b>.</returns>
		public XmlSchema GetSchema ()
		{
			return null;
		}

		/// <summary>
        /// Reads the serialized state of this object from the specified XML reader.
        /// </summary>
        /// <param name="reader">The XML reader to read serialized data from.</param>
		public void ReadXml (XmlReader reader)
		{
            if (reader == null)
            {
                throw new ArgumentNullException ("reader");
            }
            // The item's attributes are read from the current node, so the reader must already be
            // on the item element.
            if (reader.NodeType != XmlNodeType.Element)
            {
                throw new ArgumentException (Daldalio.Adaxes.Adsi.Resources.Strings.ErrorCurrentNodeMustBeElement, "reader");
            }

            //item attributes
            mLabel = reader.ReadStringAttribute (XmlAttributeLabel, null, true);
            mToolTip = reader.ReadStringAttribute (XmlAttributeTooltip, null, true);
            mColor = reader.ReadIntAttribute (XmlAttributeColor, null, true);

            //value calculator
            reader.ReadToFollowing (XmlElementValueCalculator);
            mValueCalculator.ReadXml (reader);

            //linked report
            reader.ReadToFollowing (XmlElementLinkedReport);
            mLinkedReportID = reader.ReadStringAttribute (XmlAttributeReportId, null, true); 
            reader.ReadToFollowing (XmlElementReportArguments);
            // An empty reportArguments element is how WriteXml records null arguments, so it is
            // read back as null.
            if (reader.IsEmptyElement)
            {
                mLinkedReportArguments = null;
            }
            else
            {
                // Arguments are created with the report ID read just above, so the ID must be read
                // first.
                AdmReportArguments arguments = new AdmReportArguments (mLinkedReportID, mClientContext);
                arguments.ReadXml (reader);
                mLinkedReportArguments = arguments;
            }
            // This Read and the next one step past the end of the arguments and item elements, so
            // a caller reading several items finds the reader on the next sibling.
            reader.Read ();

            //"item" element
            reader.Read ();
		}

        /// <summary>
        /// Writes the complete state of this object to a specified XML writer for serialization.
        /// </summary>
        /// <param name="writer">The XML writer to write serialized data to.</param>
		public void WriteXml (XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException ("writer");
			}

            // WriteXml writes attributes onto an element the caller has already opened, and it
            // also closes that element at the end.
            writer.WriteVersionAttribute (CurrentXmlVersion);

            //item attributes
            writer.WriteAttributeString (XmlAttributeLabel, mLabel);
            writer.WriteAttributeString (XmlAttributeTooltip, mToolTip);
            writer.WriteIntAttribute (XmlAttributeColor, null, mColor);

            //value calculator
            writer.WriteStartElement (XmlElementValueCalculator);
            mValueCalculator.WriteXml (writer);
            writer.WriteEndElement ();

            //linked report
            writer.WriteStartElement (XmlElementLinkedReport);
            writer.WriteAttributeString (XmlAttributeReportId, mLinkedReportID);
            writer.WriteStartElement (XmlElementReportArguments);
            if (mLinkedReportArguments != null)
            {
                IXmlSerializable xmlSerializableArguments = mLinkedReportArguments as IXmlSerializable;
                if (xmlSerializableArguments == null)
                {
                    // Arguments that cannot write themselves as XML would not round-trip, so an
                    // exception is thrown instead of silently dropping them.
                    throw new InvalidCastException (String.Format (
                        CultureInfo.CurrentCulture,
                        Daldalio.Adaxes.Adsi.Resources.ReportStrings.ErrorCantCastReportArgumentsTemplate,
                        typeof (IXmlSerializable)));
                }
                xmlSerializableArguments.WriteXml (writer);
            }
            writer.WriteEndElement ();
            
            // This closes the linkedReport element that was opened above.
            writer.WriteEndElement ();
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Determines if the specified chart item needs to be bound to an object.
        /// </summary>
        /// <returns><b>True</b> if <paramref name="chartItem"/> has to be bound to an object, otherwise — <b>false</b>.</returns>
        internal static Boolean NeedToBindToObject (IAdmReportChartItem chartItem)
        {
            if (chartItem == null)
            {
                // A null item has no calculator, so it never needs an object bound to it.
                return false;
            }

            if (chartItem.ValueCalculator.Type == ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM.ADM_REPORTCHARTITEMCALCULATORTYPE_SPECFICVALUECOUNT)
            {
                String column = chartItem.ValueCalculator.Column as String;
                // The column name is compared without regard to case, because LDAP attribute names
                // are not case-sensitive.
                if (!String.IsNullOrEmpty (column)
                    && StringComparer.OrdinalIgnoreCase.Equals (column, "userAccountControl"))
                {
                    //UserAccountControl is mentioned
                    if ((chartItem.ValueCalculator.SpecificValueMask
                         & 64) != 0
                        || (chartItem.ValueCalculator.SpecificValueMask & Int32.MinValue)
                        != 0)
                    {
                        return true; //these flags depend on the object state
                    }
                }
            }
            return false;
        }
        #endregion
	}
	#endregion
}
