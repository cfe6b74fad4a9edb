using System;

using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Reports.Document
{
	/// <summary>
	/// Base class for extended report document objects which support modification of main page settings.
	/// </summary>
	/// <remarks>
	/// Defines properties that specify page layout options for the document object.
	/// </remarks>
	[System.Runtime.InteropServices.ComVisible(true)]
	public abstract class AdmReportDocumentExtendedWithLayout : AdmReportDocumentExtended, IAdmReportDocumentPageLayout
	{
		#region Private fields

		ADM_DOCUMENTORIENTATION_ENUM orientation;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes an instance of the <see cref="AdmReportDocumentExtendedWithLayout"/> class.
		/// </summary>
		/// <param name="type">The report document type.</param>
		/// <param name="report">The report entity the document is associated with.</param>
		protected AdmReportDocumentExtendedWithLayout(ADM_REPORTDOCUMENTTYPE_ENUM type, Interop.Adsi.Reports.IAdmReport report)
			: base(type, report)
		{
		}
		#endregion

		#region IAdmReportDocumentPageLayout members

		/// <summary>
		/// Gets or sets the page orientation of a report document.
		/// </summary>
		/// <value>A value from the <see cref="ADM_DOCUMENTORIENTATION_ENUM"/> enumeration.</value>
		public ADM_DOCUMENTORIENTATION_ENUM Orientation
		{
			get { return this.orientation; }
			set { this.orientation = value; }
		}
		#endregion

		#region Overriden methods

		const string CurrentXmlVersion = "1.0";
		const string XmlElementPageLayout = "pageLayout";
		const string XmlAttributeOrientation = "orientation";

		/// <summary>
		/// Implements the SerializeToXml template method that represents standard XML persistence format of report document settings.
		/// </summary>
		protected override void SerializeToXml(System.Xml.XmlWriter writer)
		{
			// first write base class settings
			base.SerializeToXml(writer);

			// The base call has already rejected a null writer, so this check is never reached
			// with null.
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// then write other settings

			writer.WriteStartElement(XmlElementPageLayout);

			XmlSerializationHelper.WriteVersionAttribute(writer, CurrentXmlVersion);
			XmlSerializationHelper.WriteIntAttribute(writer, XmlAttributeOrientation, null, (int)this.orientation);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Implements the DeserializeFromXml template method that represents standard XML persistence format of report document settings.
		/// </summary>
		protected override void DeserializeFromXml(System.Xml.XmlReader reader)
		{
			// first read the base class settings 
			// NOTE: it may leave reader at the end of an element so we have to check for element name and node type below)
			base.DeserializeFromXml(reader);

			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// then read extended settings
			if (string.Compare(reader.Name, XmlElementPageLayout, StringComparison.OrdinalIgnoreCase) == 0)
			{
				int value = XmlSerializationHelper.ReadIntAttribute(reader, XmlAttributeOrientation, null, true);
				// Unlike the base content value, orientation is validated, so an unknown stored
				// number throws instead of being kept.
				ExceptionHelper.ThrowIfValueNotInEnum(typeof(ADM_DOCUMENTORIENTATION_ENUM), value);
				this.orientation = (ADM_DOCUMENTORIENTATION_ENUM)value;
			}
			else
			{
				this.orientation = ADM_DOCUMENTORIENTATION_ENUM.ADM_DOCUMENTORIENTATION_AUTO;
			}
		}
		#endregion
	}
}
