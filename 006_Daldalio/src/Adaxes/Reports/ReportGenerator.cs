/*
 * Stores a report document's appearance settings as attributes on a directory object, and provides
 * an abstract base class for report generators. The static helper reads each setting with a
 * fallback and clears the attribute when given a null or empty value. The base class exposes
 * scopes, parameters, columns and chart from its configuration, and checks arguments before
 * handing generation to a subclass's GenerateCore. It saves subclass state as UTF-8 XML wrapped in
 * a "generator" element, with the generator kind stored next to it as an integer.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using ExceptionHelper = Daldalio.Adaxes.Utils.ExceptionHelper;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Reports
{
    using ReportStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;
    using Resources = Daldalio.Adaxes.Properties.Resources;

    using LogEntries = Daldalio.Adaxes.Interop.IAdmExecutionLogEntryCollection;
    using System.Drawing;
    using System.IO;
    using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

    using AdmImageFormat = System.Drawing.Imaging.ImageFormat;

    /// <summary>
    /// Each getter returns a fixed default when the attribute has no value, so callers can read
    /// settings from an unconfigured container.
    /// </summary>
    internal static class AdmReportDocumentGeneralSettingsHelper
    {
        /// <summary>
        /// Font returned by GetFontName when adm-DocumentFontName is unset or cleared by
        /// SetFontName.
        /// </summary>
        public const string DefaultFontName = "Calibri";

        /// <summary>
        /// A missing attribute counts as enabled, because the default passed here is true.
        /// </summary>
        public static bool IsHeaderImageEnabled(IAdmObject container)
        {
            return AdsiHelper.GetAttributeValue<bool>(container, "adm-DocumentHeaderImageEnabled",
                true /* default value */, false /* is multivalued */);
        }

        public static void EnableHeaderImage(IAdmObject container, bool enable)
        {
            container.Put("adm-DocumentHeaderImageEnabled", enable);
        }

        /// <summary>
        /// When no bytes are stored, the built-in logo is returned instead of null, so a cleared
        /// header image still renders the default.
        /// </summary>
        public static byte[] GetHeaderImage(IAdmObject container)
        {
            byte[] bytes = AdsiHelper.GetAttributeValue<byte[]>(container, "adm-DocumentHeaderImage",
                null, false);
            if (bytes == null)
            {
                bytes = GetDefaultHeaderImage();
            }
            return bytes;
        }

        /// <summary>
        /// Renders the embedded logo resource to PNG bytes; ToArray still returns the buffer after
        /// the MemoryStream is closed.
        /// </summary>
        public static byte[] GetDefaultHeaderImage()
        {
            using (MemoryStream ms = new MemoryStream())
            using (Bitmap image = new Bitmap(Resources.DefaultLogoLarge))
            {
                    image.Save(ms, AdmImageFormat.Png);
                    ms.Close();
                    return ms.ToArray();
            }
        }

        public static void SetHeaderImage(IAdmObject container, byte[] imageBytes)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // Null and zero-length arrays both clear the attribute rather than store an empty
            // value, so GetHeaderImage then falls back to the default logo.
            if (imageBytes == null || imageBytes.Length == 0)
            {
                container.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-DocumentHeaderImage", null);
            }
            else // not empty
            {
                container.Put("adm-DocumentHeaderImage", imageBytes);
            }
        }

        public static ADM_DOCUMENTIMAGEALIGNMENT_ENUM GetHeaderImageAlignment(IAdmObject container)
        {
            // Alignment is stored as an int (see SetHeaderImageAlignment) and reads as
            // left-aligned when unset.
            return AdsiHelper.GetAttributeValue<ADM_DOCUMENTIMAGEALIGNMENT_ENUM>(container,
                "adm-DocumentHeaderImageAlignment", ADM_DOCUMENTIMAGEALIGNMENT_ENUM.ADM_DOCUMENTIMAGEALIGNMENT_LEFT,
                false);
        }

        public static void SetHeaderImageAlignment(IAdmObject container, ADM_DOCUMENTIMAGEALIGNMENT_ENUM alignment)
        {
            container.Put("adm-DocumentHeaderImageAlignment", (int)alignment);
        }

        public static string GetFontName(IAdmObject container)
        {
            return AdsiHelper.GetAttributeValue<string>(container, "adm-DocumentFontName",
                DefaultFontName, false);
        }

        public static void SetFontName(IAdmObject container, string fontName)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // Clearing instead of writing an empty string makes GetFontName return DefaultFontName
            // afterwards.
            if (string.IsNullOrEmpty(fontName))
            {
                container.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-DocumentFontName", null);
            }
            else // not empty
            {
                container.Put("adm-DocumentFontName", fontName);
            }
        }

        /// <summary>
        /// The color is kept as a decimal string in invariant culture, and -1 stands for no color.
        /// For example, "255" returns 255, while "", "abc" or "99999999999" (overflow) all land on
        /// -1 through the empty check or the catch.
        /// </summary>
        public static int GetTitleColor(IAdmObject container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            string strColor = AdsiHelper.GetAttributeValue<string>(container, "adm-DocumentTitleColor",
                string.Empty, false);

            if (string.IsNullOrEmpty(strColor))
            {
                return -1;
            }

            try
            {
                int result = Convert.ToInt32(strColor, CultureInfo.InvariantCulture);
                return result;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        public static void SetTitleColor(IAdmObject container, int color)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // Written with the invariant culture to match the parse in GetTitleColor; storing -1
            // reads back the same as an unset color.
            container.Put("adm-DocumentTitleColor", color.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetFooterText(IAdmObject container)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // Unlike the other text settings there is no fallback text: an unset footer comes back
            // as an empty string.
            string strText = AdsiHelper.GetAttributeValue<string>(container, "adm-DocumentFooterText",
                string.Empty, false);

            return strText;
        }

        public static void SetFooterText(IAdmObject container, string text)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            // An empty text clears the attribute, which GetFooterText then reports as an empty
            // string.
            if (string.IsNullOrEmpty(text))
            {
                container.PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, "adm-DocumentFooterText", null);
            }
            else // not empty
            {
                container.Put("adm-DocumentFooterText", text);
            }
        }
    }

    [ComVisible(true)]
    [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Report",
        Justification = "Class is visible from unmanaged code only and it is nearly internal for Adaxes .NET API")]
    public abstract class AdmReportGeneratorBase : AdmMarshalByRefObject, IAdmReportGenerator, IReportGenerator, ISerializableReportConfigSection
    {
        /// <summary>
        /// Root element that Serialize wraps around subclass output and that Deserialize seeks
        /// before handing the reader on.
        /// </summary>
        private const string xmlElementGenerator = "generator";
        /// <summary>
        /// Set once by the constructor; subclasses reach it through the Config property, which
        /// throws if it is null.
        /// </summary>
        private AdmReportConfiguration config;

        #region Internal properties/methods

        /// <summary>
        /// Persisted by WriteType and read back by ReadType through the adm-ReportGeneratorType
        /// attribute.
        /// </summary>
        public abstract ADM_REPORTGENERATORTYPE_ENUM Type { get; }

        /// <summary>
        /// Called at the start of Deserialize so that a report with no stored generator XML leaves
        /// the generator in its reset state.
        /// </summary>
        protected abstract void Reset();
        protected abstract AdditionalSerializationModifications Serialize(IAdmObject report, XmlWriter writer);
        protected abstract void Deserialize(IAdmObject report, XmlReader reader);
        /// <summary>
        /// Reached through Generate only after CheckReportArguments has accepted the arguments.
        /// </summary>
        protected internal abstract IAdmListItems GenerateCore(IAdmReportArguments arguments);

        protected AdmReportGeneratorBase(AdmReportConfiguration configuration)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");
            this.config = configuration;
        }
        #endregion

        #region IAdmReportGenerator Members

        /// <summary>
        /// These members pass straight through to the configuration given at construction;
        /// subclasses may override them.
        /// </summary>
        public virtual IAdmReportScope[] Scopes
        {
            get { return this.Config.Scopes; }
        }

        public virtual IAdmReportParameter[] Parameters
        {
            get { return this.Config.Parameters; }
        }

        public virtual IAdmReportColumns Columns
        {
            get { return this.Config.Columns; }
        }

        public virtual IAdmReportChart Chart
        {
            get { return this.Config.Chart; }
        }

        public virtual IAdmReport[] RelatedReports
        {
            get { return this.Config.RelatedReports; }
        }

        public virtual bool GenerateOnOpen
        {
            get { return this.Config.GenerateOnOpen; }
        }

        /// <summary>
        /// Argument checks run first, so GenerateCore only sees non-null AdmReportArguments whose
        /// ReportId matches this report.
        /// </summary>
        public IAdmListItems Generate(IAdmReportArguments argumentsArg)
        {
            CheckReportArguments(argumentsArg);
            return GenerateCore(argumentsArg);
        }

        #endregion

        #region IReportGenerator Members

        public AdditionalSerializationModifications Serialize(IAdmObject reportArg)
        {
            if (reportArg == null)
                throw new ArgumentNullException("reportArg");

            // The type attribute is written before the XML, so ReadType and Cleanup can identify
            // the generator kind stored on the object.
            this.WriteType(reportArg);

            AdditionalSerializationModifications result;

            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Encoding = Encoding.UTF8;
                xmlSettings.Indent = false;
                // CheckCharacters is off, so characters invalid in XML are written without an
                // exception; the reader below disables the same check so they load back.
                xmlSettings.CheckCharacters = false;

                using (XmlWriter writer = XmlWriter.Create(stream, xmlSettings))
                {
                    writer.WriteStartElement(xmlElementGenerator);
                    result = this.Serialize(reportArg, writer);
                    // The writer is disposed when its using block ends, before ToArray, so its
                    // buffered output is flushed into the stream first.
                    writer.WriteEndElement();
                }
                byte[] bytes = stream.ToArray();
                // The whole element is stored as one string attribute, decoded from the same UTF-8
                // bytes the writer produced.
                reportArg.Put("adm-ReportGenerator", Encoding.UTF8.GetString(bytes));
            }

            return result;
        }

        public void Deserialize(IAdmObject reportArg)
        {
            if (reportArg == null)
                throw new ArgumentNullException("reportArg");

            // Reset happens before any read, so an empty or missing adm-ReportGenerator still
            // clears earlier state.
            this.Reset();

            string xmlText = AdsiHelper.GetAttributeValue<string>(reportArg, "adm-ReportGenerator",
                null, false);

            if (string.IsNullOrEmpty(xmlText))
                return;

            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlText)))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.None;
                settings.IgnoreComments = true;
                settings.CheckCharacters = false;

                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    // Positions the reader on the generator element; if none is found,
                    // ReadToFollowing returns false and the subclass receives a reader at end of
                    // input.
                    reader.ReadToFollowing(xmlElementGenerator);
                    this.Deserialize(reportArg, reader);
                }
            }
        }

        #endregion

        #region Protected

        protected AdmReportConfiguration Config
        {
            get
            {
                // If no configuration is set, the getter throws a DirectoryComException carrying a
                // fixed HRESULT instead of returning null.
                if (config == null)
                {
                    throw new DirectoryComException(ReportStrings.ErrorReportGeneratorNotInitialized,
                        unchecked((int)0x80005005));
                }
                return this.config;
            }
        }

        /// <summary>
        /// Clears stored data for every generator kind except the one the report currently uses.
        /// For a script report, the search and proxy data are cleaned and the script data is kept.
        /// </summary>
        internal static void Cleanup(IAdmObject report)
        {
            if (report == null)
                throw new ArgumentNullException("report");

            ADM_REPORTGENERATORTYPE_ENUM genType = ReadType(report);
            if (genType != ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SEARCH)
                AdmReportGeneratorSearch.CleanupDirectoryObject(report);
            if (genType != ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_PROXY)
                AdmReportGeneratorProxy.CleanupDirectoryObject(report);
            if (genType != ADM_REPORTGENERATORTYPE_ENUM.ADM_REPORTGENERATORTYPE_SCRIPT)
                AdmReportGeneratorScript.CleanupDirectoryObject(report);
        }

        internal string[] GetPropertiesForChartBuilding()
        {
            // Returns null, not an empty array, when there is no chart or it is disabled, so
            // callers must check for null.
            if (this.Chart != null && this.Chart.Enabled)
            {
                string[] props = this.Chart.GetInvolvedAdObjectProperties();
                return props;
            }
            return null;
        }

        protected void CheckReportArguments(IAdmReportArguments arguments)
        {
            // Checks run in order: null arguments, a report ID mismatch (ordinal,
            // case-insensitive), then the concrete AdmReportArguments type.
            if (arguments == null)
                throw new DirectoryComException(ReportStrings.ErrorReportArgumentsNotSpecified,
                    unchecked((int)0x80005008));

            // Compares against the report held by the configuration, so arguments built for
            // another report are rejected even if they are otherwise valid.
            IAdmReport report = (IAdmReport)this.Config.Report;

            if (StringComparer.OrdinalIgnoreCase.Compare(arguments.ReportId, report.ReportId) != 0)
            {
                throw new ArgumentException(ReportStrings.ErrorArgumentsMeantForAnotherReport);
            }

            if (!(arguments is AdmReportArguments))
            {
                throw new InvalidCastException();
            }
        }

        protected static void AddWarningsToExecutionLog(LogEntries log, string[] warnings)
        {
            if (log == null)
                throw new ArgumentNullException("log");

            // A null warnings array adds nothing, but a null log throws first.
            if (warnings == null)
                return;

            foreach (String warning in warnings)
            {
                // Each warning becomes its own Warning-type entry, in array order.
                AdmExecutionLogEntry entry = new AdmExecutionLogEntry(1,
                    MessageType.Warning, warning, null);
                log.Add(entry);
            }
        }

        /// <summary>
        /// Returns report generator type.
        /// </summary>
        /// <returns> report generator type. </returns>
        internal static ADM_REPORTGENERATORTYPE_ENUM ReadType(IAdmObject report)
        {
            if (report == null)
                throw new ArgumentNullException("report");

            // An unset attribute reads as 0, which is then validated against the enum before the
            // cast, just like any stored value.
            int val = AdsiHelper.GetAttributeValue<int>(report, "adm-ReportGeneratorType", 0, false);
            ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_REPORTGENERATORTYPE_ENUM), val);
            return (ADM_REPORTGENERATORTYPE_ENUM)val;
        }
        #endregion

        #region Private

        /// <summary>
        /// Writes the type of the report generator.
        /// </summary>
        /// <param name="report"> The report object. </param>
        private void WriteType(IAdmObject report)
        {
            if (report == null)
                throw new ArgumentNullException("report");

            // Stored as the enum's integer value, which is the form ReadType parses and validates.
            report.Put("adm-ReportGeneratorType", (int)Type);
        }
        #endregion
    }
}
