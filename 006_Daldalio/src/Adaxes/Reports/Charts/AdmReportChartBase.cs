using System;
using System.IO;
using System.Xml;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Reports.Charts
{
	#region AdmReportChartBase class

	/// <summary>
	/// Represents a base class for all Adaxes report charts.
	/// The derived classes should override <see cref="GetInvolvedAdObjectProperties()"/> method and Serialize/Deserialize methods. 
	/// </summary>
	[ComVisible(true)]
	public abstract class AdmReportChartBase : AdmMarshalByRefObject, IAdmReportChart, ISerializableReportConfigSection
	{
        private IAdmReportColumns mColumns;
        private ClientContext mClientContext;
        private Boolean mPipelined;
        /// <summary>
        /// Field defaults match Reset, so a new chart and one read from a report without chart XML
        /// are in the same state.
        /// </summary>
        private Boolean mEnabled = true;
 		/// <summary>
 		/// -1 is the colour value used when none has been set; Reset and Deserialize fall back to
 		/// it too.
 		/// </summary>
 		private Int32 mColor = -1;
		private Boolean mDisplayTotalCount = true;
        private IAdmExecutionLogEntryCollection mLog;

        #region Constants for chart serialization

        private const String CurrentXmlVersion = "1.0";

        private const String XmlElementChart = "chart";
        private const String XmlElementTypeSpecific = "typeSpecific";

        private const String XmlAttributeEnabled = "enabled";
        private const String XmlAttributeColor = "color";
		private const String XmlAttributeDisplayTotal = "displayTotal";

        #endregion

        #region Constructors


		/// <summary>
		/// Initializes a new instance of the <see cref="AdmReportChartBase"/> class.
		/// </summary>
		/// <param name="columns">Columns.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="pipelined">Pipelined</param>
		protected AdmReportChartBase (IAdmReportColumns columns, ClientContext clientContext, Boolean pipelined)
		{
			// A null collection is replaced with an empty one, so Columns is never null for
			// derived charts.
			if (columns == null)
			{
				mColumns = new AdmReportColumns ();
			}
			else
			{
				mColumns = columns;
			}
            mClientContext = clientContext;
            mPipelined = pipelined;
		}
			#endregion

		#region Public methods

		/// <summary>
		/// Gets the type of the chart.
		/// </summary>
		/// <value>The type of the chart.</value>
		public abstract ADM_REPORTCHARTTYPE_ENUM Type { get; }


		/// <summary>
		/// Gets or sets a flag indicating if this chart must be displayed.
		/// </summary>
		/// <value>The <see cref="System.Boolean"/> that indicates whether or not this chart is enabled.</value>
		public Boolean Enabled
		{
			get
			{
				return mEnabled;
			}
			set
			{
				mEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the color of the chart (according to host class).
		/// </summary>
		/// <value>The <see cref="System.Int32"/> value specifying the color.</value>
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
		/// Gets or sets the flag indicating whether the number of groups must be displayed.
		/// </summary>
		/// <value>The <see cref="System.Boolean"/> that indicates whether or not the total group count will be displayed.</value>
		public Boolean DisplayTotalCount
		{
			get
			{
				return mDisplayTotalCount;
			}
			set
			{
				mDisplayTotalCount = value;
			}
		}

        /// <summary>
        /// Gets the log of the chart execution.
        /// </summary>
        /// <value>Read-only collection of log entries.</value>
        public IAdmExecutionLogEntryCollection Log
        {
            get
            {
                // The log collection is created on first access and the same instance is returned
                // after that.
                if (mLog == null)
                {
                    mLog = new AdmExecutionLogEntryCollection();
                }
                return mLog;
            }
        }

        /// <summary>
        /// Serializes this object and writes it to a report.
        /// </summary>
        /// <param name="reportArg">The report to write the serialized data to.</param>
        /// <returns>An object that represents additional serialization modifications.</returns>
        public AdditionalSerializationModifications Serialize (IAdmObject reportArg)
        {
            if (reportArg == null)
            {
                throw new ArgumentNullException ("reportArg");
            }

            // The chart type is written to its own attribute before the XML, so ReadType can find
            // it without parsing the chart content.
            WriteType (reportArg);

            AdditionalSerializationModifications additionalSerializationModifications;
            using (MemoryStream memoryStream = new MemoryStream ())
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings ();
                writerSettings.Encoding = System.Text.Encoding.UTF8;
                writerSettings.Indent = false;
                // Character checking is off so that label or setting text holding characters XML
                // does not allow is still written, and does not throw partway through.
                writerSettings.CheckCharacters = false;

                Byte[] buffer;
                using (XmlWriter writer = XmlWriter.Create (memoryStream, writerSettings))
                {
                    writer.WriteStartElement (XmlElementChart);

                    writer.WriteVersionAttribute (CurrentXmlVersion);
                    writer.WriteBoolAttribute (XmlAttributeEnabled, null, mEnabled);
                    writer.WriteIntAttribute (XmlAttributeColor, null, mColor);
                    writer.WriteBoolAttribute (XmlAttributeDisplayTotal, null, mDisplayTotalCount);

                    // Derived charts write their settings inside this element, so their attribute
                    // and element names cannot clash with the base attributes on the chart
                    // element.
                    writer.WriteStartElement (XmlElementTypeSpecific);
                    additionalSerializationModifications = Serialize (reportArg, writer);
                    writer.WriteEndElement ();

                    writer.WriteEndElement ();
                }
                // ToArray is called only after the writer is disposed, because disposing flushes
                // its buffered output into the stream.
                buffer = memoryStream.ToArray ();

                // The bytes are turned back into a string because the report attribute holds text;
                // encoding and decoding both use UTF-8, so the text survives the round trip.
                reportArg.Put ("adm-ReportChart",
                    System.Text.Encoding.UTF8.GetString (buffer));
            }

            return additionalSerializationModifications;
        }

        /// <summary>
        /// Deserializes a report object and populates the object with the data read from the specified report.
        /// </summary>
        /// <param name="reportArg">The report to deserialize from.</param>
        public void Deserialize (IAdmObject reportArg)
        {
            if (reportArg == null)
            {
                throw new ArgumentNullException ("reportArg");
            }

            // State is reset first, so a report with no chart XML leaves the defaults instead of
            // values from an earlier read.
            Reset ();

            String content = AdsiHelper.GetAttributeValue<String> (reportArg, "adm-ReportChart", null, false);
            // A missing or empty attribute means the chart was never saved; the defaults then
            // stand and the type-specific reader is not called.
            if (String.IsNullOrEmpty (content))
            {
                return;
            }

            using (MemoryStream memoryStream = new MemoryStream (System.Text.Encoding.UTF8.GetBytes (content)))
            {
                XmlReaderSettings settings = new XmlReaderSettings ();
                settings.ValidationType = ValidationType.None;
                settings.IgnoreComments = true;
                // This matches the writer's settings, so text saved with characters XML does not
                // allow can be read back.
                settings.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create (memoryStream, settings))
                {
                    // The reader is moved onto the chart element because the attribute reads that
                    // follow work on the current node.
                    reader.ReadToFollowing (XmlElementChart);
                    mEnabled = reader.ReadBoolAttribute (XmlAttributeEnabled, null, true);
                    mColor = reader.ReadIntAttribute (XmlAttributeColor, null, true);
                    mDisplayTotalCount = reader.ReadBoolAttribute (XmlAttributeDisplayTotal, null, true);

                    // This places the reader on the typeSpecific element before handing it to the
                    // derived class, which reads from that element.
                    reader.ReadToFollowing (XmlElementTypeSpecific);
                    Deserialize (reportArg, reader);
                }
            }
        }
		#endregion
		#region Protected methods

		/// <summary>
		/// Gets the columns collection.
		/// </summary>
		/// <value>The <see cref="IAdmReportColumns"/> collection of <see cref="System.String"/> values that specify the columns.</value>
		protected IAdmReportColumns Columns
		{
			get 
			{
				return mColumns;
			}
		}

        /// <summary>
        /// Client context.
        /// </summary>
        protected ClientContext ClientContext
        {
            get
            {
                return mClientContext;
            }
        }

        /// <summary>
        /// Pipelined.
        /// </summary>
        protected Boolean Pipelined
        {
            get
            {
                return mPipelined;
            }
        }

        /// <summary>
        /// When implemented in a derived class, returns a collection of internal AD object properties,
        /// on which the resulting chart depends. 
        /// </summary>
        /// <remarks>This method is used when constructing the report's attribute list. The returned 
        /// collection of property names is added to the list. 
        /// </remarks>
        /// <returns>A collection of property names.</returns>
        public abstract String[] GetInvolvedAdObjectProperties ();

        /// <summary>
		/// Writes type-specific data to the report object.
		/// </summary>
        /// <returns>Additional serialization information.</returns>
        protected abstract AdditionalSerializationModifications Serialize (IAdmObject report, XmlWriter writer);

		/// <summary>
		/// Reads type-specific data from the report object.
		/// </summary>
		/// <param name="report">The report object.</param>
		/// <param name="reader">The XML reader to read type-specific data from.</param>
        protected abstract void Deserialize (IAdmObject report, XmlReader reader);

		/// <summary>
		/// Resets this chart to the default state.
		/// </summary>
		protected virtual void Reset ()
		{
			// These values must stay equal to the field initialisers. Derived classes that
			// override this should call the base method.
			mEnabled = true;
			mColor = -1;
			mDisplayTotalCount = true;
		}
		#endregion

        #region Static methods

        /// <summary>
        /// Reads the type of the chart from the report object.
        /// </summary>
        /// <param name="report">The report object.</param>
        /// <returns>The enumeration value, indicating the type of the chart.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="report"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">Report chart type from attribute is not in corresponding enum.</exception>
        internal static ADM_REPORTCHARTTYPE_ENUM ReadType (IAdmObject report)
        {
            if (report == null)
            {
                throw new ArgumentNullException ("report");
            }

            // A missing type attribute reads as 0; ThrowIfValueNotInEnum then rejects 0 if it is
            // not a member of the enum.
            Int32 type = AdsiHelper.GetAttributeValue<Int32> (report, "adm-ReportChartType", 0, false);
            ExceptionHelper.ThrowIfValueNotInEnum (typeof (ADM_REPORTCHARTTYPE_ENUM), type);
            return (ADM_REPORTCHARTTYPE_ENUM) type;
        }

        /// <summary>
        /// Gets AD property name for the specified chart column.
        /// </summary>
        /// <param name="column">Column.</param>
        /// <param name="excludeAdaxesCalculatedProperties">Flag to exclude Adaxes-calculated properties.</param>
        /// <returns>AD property name for the specified column.</returns>
        /// <remarks>
        /// <para>If <paramref name="excludeAdaxesCalculatedProperties"/> is <b>true</b> and the column name specified by <paramref name="column"/>
        /// is the name of an Adaxes-calculated property, then <b>null</b> is returned.</para>
        /// </remarks>
        internal static String GetAdPropertyNameForColumn (Object column, Boolean excludeAdaxesCalculatedProperties)
        {
            // Columns that are not strings have no AD property name, so null is returned for them.
            String result = column as String;
            if (result == null)
            {
                return null;
            }

            // Calculated attributes are excluded when asked, so callers do not request properties
            // the directory does not hold.
            if (excludeAdaxesCalculatedProperties && Daldalio.Adaxes.Ldap.AttributeNames.AdaxesCalculatedAttributes.Contains (result))
            {
                return null;
            }
            return result;
        }
        #endregion

        #region Private methods

        private void WriteType (IAdmObject report)
        {
            if (report == null)
            {
                throw new ArgumentNullException ("report");
            }

            report.Put ("adm-ReportChartType", (Int32) Type);
        }
        #endregion
	}
	#endregion
}
