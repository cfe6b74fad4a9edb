/*
 * Reads and writes the items of a report overview section, each stored as a separate byte value
 * that holds one overviewItem XML element. Writing gives each item its array position as an index
 * attribute; reading binds each referenced report by ID, drops items and related reports that
 * cannot be bound, and sorts by that index to restore the order. Inside an item, reportArguments
 * is written last and the reader stops at it, so the two methods must keep that element order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Utils;

using ReportStrings = Daldalio.Adaxes.Adsi.Resources.ReportStrings;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// Converts the items of a report overview section to and from the values of its multi-valued
	/// octet-string attribute (adm-ReportOverviewMainReports and the like). Each value is the UTF-8
	/// XML of one item; the item's position is stored with it, since the directory does not keep
	/// the order of values.
	/// </summary>
	internal static class ReportOverviewItems
	{
		/// <summary>
		/// Written as the version attribute of every item; it is not checked when reading.
		/// </summary>
		private const string currentXmlVersion = "1.0";

		private const string xmlElementItem = "overviewItem";
		private const string xmlElementRelatedReports = "relatedReports";
		private const string xmlElementReport = "report";
		private const string xmlElementReportArguments = "reportArguments";

		private const string xmlAttributeReportId = "reportID";
		private const string xmlAttributeCustomTitle = "customTitle";
		private const string xmlAttributeType = "type";
		private const string xmlAttributeIndex = "index";

		/// <summary>
		/// Items whose report no longer exists are left out, so the result can be shorter than
		/// <paramref name="values"/>; related reports that no longer exist are dropped the same way.
		/// The items come back in their stored order.
		/// </summary>
		public static IAdmReportOverviewItem[] CreateItems(ClientContext clientContext, bool pipelined, byte[][] values)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			// The capacity is an upper bound, since unreadable items and items with missing
			// reports are skipped.
			var items = new List<AdmReportOverviewItem>(values.Length);
			foreach (byte[] value in values)
			{
				AdmReportOverviewItem item = ReadItem(clientContext, pipelined, value);
				if (item != null)
				{
					items.Add(item);
				}
			}

			// OrderBy is stable: items with equal (or no) index keep the order of the values.
			return items.OrderBy(item => item.Index).ToArray<IAdmReportOverviewItem>();
		}

		/// <summary>
		/// Null or empty <paramref name="items"/> give null.
		/// </summary>
		public static byte[][] ConvertToPropertyValues(IAdmReportOverviewItem[] items)
		{
			if (items == null || items.Length == 0)
			{
				return null;
			}

			var values = new byte[items.Length][];
			for (int i = 0; i < items.Length; i++)
			{
				// The position i becomes the stored index; e.g. items {A, B, C} get indexes 0, 1,
				// 2, which CreateItems sorts by.
				values[i] = WriteItem(items[i], i);
			}

			return values;
		}

		private static AdmReportOverviewItem ReadItem(ClientContext clientContext, bool pipelined, byte[] value)
		{
			// Empty values give null, so CreateItems skips them instead of failing.
			if (value == null || value.Length == 0)
			{
				return null;
			}

			using (var stream = new MemoryStream(value))
			{
				var settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.None;
				settings.IgnoreComments = true;
				settings.CheckCharacters = false;

				using (XmlReader xmlReader = XmlReader.Create(stream, settings))
				{
					// A value without an overviewItem element counts as no item.
					if (!xmlReader.ReadToDescendant(xmlElementItem))
					{
						return null;
					}

					string reportId = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeReportId, null, true);
					// Binding happens before the item is built, so a deleted report drops the
					// whole item.
					IAdmReport report = BindToReport(reportId, clientContext, pipelined);
					if (report == null)
					{
						return null;
					}

					var item = new AdmReportOverviewItem();
					item.Report = report;
					item.CustomTitle = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeCustomTitle, null, false);
					item.Type = (ADM_REPORTOVERVIEWITEMTYPE_ENUM)XmlSerializationHelper.ReadIntAttribute(xmlReader, xmlAttributeType, null, true);
					// A missing or empty index leaves Index at its default; int.Parse throws on a
					// non-integer value.
					string index = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeIndex, null, false);
					if (!string.IsNullOrEmpty(index))
					{
						item.Index = int.Parse(index, NumberStyles.Integer, CultureInfo.InvariantCulture);
					}

					// Checked while still on the item element; after the next Read it would
					// describe a child instead.
					bool isEmptyItem = xmlReader.IsEmptyElement;
					if (!isEmptyItem)
					{
						var relatedReports = new List<IAdmReport>();
						bool hasRelatedReports = false;
						// Moves the reader onto the item's first child node.
						xmlReader.Read();
						while (xmlReader.NodeType != XmlNodeType.EndElement && !xmlReader.EOF)
						{
							if (xmlReader.NodeType != XmlNodeType.Element)
							{
								// Text, whitespace and similar nodes are stepped over one by one.
								xmlReader.Read();
							}
							else if (xmlReader.LocalName == xmlElementRelatedReports)
							{
								// Set even if no report inside can be bound, so an existing
								// element gives an empty array rather than leaving RelatedReports
								// unset.
								hasRelatedReports = true;
								if (xmlReader.ReadToDescendant(xmlElementReport))
								{
									do
									{
										string relatedId = XmlSerializationHelper.ReadStringAttribute(xmlReader, xmlAttributeReportId, null, true);
										IAdmReport related = BindToReport(relatedId, clientContext, pipelined);
										if (related != null)
										{
											relatedReports.Add(related);
										}
									}
									while (xmlReader.ReadToNextSibling(xmlElementReport));
								}
								// Moves past the end of relatedReports to the next sibling.
								xmlReader.Read();
							}
							else if (xmlReader.LocalName == xmlElementReportArguments)
							{
								// An empty element means the item has no arguments of its own. The
								// arguments are written last, so reading stops after them.
								if (!xmlReader.IsEmptyElement)
								{
									var args = new AdmReportArguments(report.ReportId, clientContext);
									args.ReadXml(xmlReader);
									item.ReportArguments = args;
								}
								// Leaves the loop whether or not arguments were read; any elements
								// after reportArguments are ignored.
								break;
							}
							else
							{
								// Unknown elements are skipped together with their contents.
								xmlReader.Skip();
							}
						}

						// Absent element leaves RelatedReports as it is, matching WriteItem, which
						// writes the element only for a non-null list.
						if (hasRelatedReports)
						{
							item.RelatedReports = relatedReports.ToArray();
						}
					}

					return item;
				}
			}
		}

		private static byte[] WriteItem(IAdmReportOverviewItem item, int index)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			if (item.Report == null)
			{
				throw new ArgumentException(ReportStrings.ErrorReportOverviewItemNotCompleted, "item");
			}

			using (var stream = new MemoryStream())
			{
				var settings = new XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				settings.Indent = false;
				settings.CheckCharacters = false;

				using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
				{
					xmlWriter.WriteStartElement(xmlElementItem);
					XmlSerializationHelper.WriteVersionAttribute(xmlWriter, currentXmlVersion);
					xmlWriter.WriteAttributeString(xmlAttributeReportId, item.Report.ReportId);
					if (item.CustomTitle != null)
					{
						xmlWriter.WriteAttributeString(xmlAttributeCustomTitle, item.CustomTitle);
					}
					XmlSerializationHelper.WriteIntAttribute(xmlWriter, xmlAttributeType, null, (int)item.Type);
					// The index comes from the array position, not from item.Index.
					XmlSerializationHelper.WriteIntAttribute(xmlWriter, xmlAttributeIndex, null, index);

					if (item.RelatedReports != null)
					{
						xmlWriter.WriteStartElement(xmlElementRelatedReports);
						foreach (IAdmReport related in item.RelatedReports)
						{
							// Null entries are left out, so they disappear after a round trip.
							if (related == null)
							{
								continue;
							}
							xmlWriter.WriteStartElement(xmlElementReport);
							xmlWriter.WriteAttributeString(xmlAttributeReportId, related.ReportId);
							xmlWriter.WriteEndElement();	// xmlElementReport
						}
						xmlWriter.WriteEndElement();		// xmlElementRelatedReports
					}

					// Written even without arguments: an empty element means "none".
					xmlWriter.WriteStartElement(xmlElementReportArguments);
					if (item.ReportArguments != null)
					{
						// Only arguments that can write themselves as XML are stored; anything
						// else throws.
						var argumentsXml = item.ReportArguments as IXmlSerializable;
						if (argumentsXml == null)
						{
							throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture, ReportStrings.ErrorCantCastReportArgumentsTemplate, typeof(IXmlSerializable)));
						}

						argumentsXml.WriteXml(xmlWriter);
					}
					xmlWriter.WriteEndElement();		// xmlElementReportArguments

					xmlWriter.WriteEndElement();		// xmlElementItem
				}

				return stream.ToArray();
			}
		}

		private static IAdmReport BindToReport(string reportId, ClientContext clientContext, bool pipelined)
		{
			if (string.IsNullOrEmpty(reportId))
			{
				return null;
			}

			// A malformed ID makes the Guid constructor in FindReportById throw; an ID that is not
			// found gives null.
			AdmSearchResult found = ReportQueries.FindReportById(reportId, false);
			if (found == null)
			{
				return null;
			}

			// The cast gives null when the bound object is not a report, and callers treat that
			// like a missing report.
			return AdmObjectBinder.BindToObject(found, clientContext, pipelined) as IAdmReport;
		}
	}
}
