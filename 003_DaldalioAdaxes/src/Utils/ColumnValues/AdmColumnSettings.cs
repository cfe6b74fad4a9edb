/*
 * Holds a list of visible columns plus optional sort and group settings, and converts them between
 * three forms: a flat XML string, a ColumnsDto, and a copy of another IAdmColumnSettings. ToXml
 * writes a "columns" element with version, sort and group attributes and one "col" child per
 * non-empty column name, and FromXml parses such a string back through ReadXml. ToDto and FromDto
 * translate to and from the transfer object, where a missing sort or group is null rather than a
 * disabled flag. The properties assign fields directly with no checks, so the sort and group
 * columns need not appear in Columns.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using Daldalio.Adaxes.Models.Common;

using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;

#endregion


namespace Daldalio.Adaxes.Utils.ColumnValues
{
	/// <summary>
	/// IADMColumnSettings implementation.
	/// </summary>
	[Serializable]
	[Guid("A3D1D7B7-3470-4E08-B6BF-5A6A2E9D3C1E")]
	[ComVisible(true)]
	public class AdmColumnSettings : IAdmColumnSettings, System.Xml.Serialization.IXmlSerializable
	{
		// We save settings with this version prefix to allow backward compatible loading in the future
		private const string currentXmlVersion = "1.0";

		/// <summary>
		/// Columns.
		/// </summary>
		private const string xmlElementColumns = "columns";
		/// <summary>
		/// Column.
		/// </summary>
		private const string xmlElementColumn = "col";

		/// <summary>
		/// Enable sorting.
		/// </summary>
		private const string xmlAttributeEnableSorting = "sort";
		/// <summary>
		/// Sort descending.
		/// </summary>
		private const string xmlAttributeSortDescending = "sortDescending";
		/// <summary>
		/// Sort column.
		/// </summary>
		private const string xmlAttributeSortBy = "sortBy";
		/// <summary>
		/// Enable grouping.
		/// </summary>
		private const string xmlAttributeGroup = "group";
		/// <summary>
		/// Group column.
		/// </summary>
		private const string xmlAttributeGroupBy = "groupBy";

		/// <summary>
		/// Visible column names in display order; null means no saved selection, which ToDto turns
		/// into just "name".
		/// </summary>
		private string[] columns;

		private bool enableSorting;
		private string sortByColumn;
		private bool sortDescending;

		private bool enableGrouping;
		private string groupByColumn;

		public AdmColumnSettings()
		{
		}

		public AdmColumnSettings(string[] columns)
		{
			this.columns = columns;
		}

		public AdmColumnSettings(string[] columns, bool enableSorting, string sortByColumn, bool sortDescending,
			bool enableGrouping, string groupByColumn)
		{
			this.columns = columns;

			this.enableSorting = enableSorting;
			this.sortByColumn = sortByColumn;
			this.sortDescending = sortDescending;

			this.enableGrouping = enableGrouping;
			this.groupByColumn = groupByColumn;
		}

		/// <summary>
		/// Throws ArgumentNullException for a null prototype; otherwise takes each value as the
		/// prototype's properties return it.
		/// </summary>
		public AdmColumnSettings(IAdmColumnSettings prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}

			columns = prototype.Columns;

			enableSorting = prototype.EnableSorting;
			sortByColumn = prototype.SortBy;
			sortDescending = prototype.SortDescending;

			enableGrouping = prototype.EnableGrouping;
			groupByColumn = prototype.GroupBy;
		}

		#region IADMColumnSettings Members

		/// <summary>
		/// Gets/sets the columns collection.
		/// </summary>
		public string[] Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}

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

		public string SortBy
		{
			get
			{
				return sortByColumn;
			}
			set
			{
				sortByColumn = value;
			}
		}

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

		public string GroupBy
		{
			get
			{
				return groupByColumn;
			}
			set
			{
				groupByColumn = value;
			}
		}
		#endregion

		#region IXmlSerializable
		/// <summary>
		/// Returning null offers no schema to IXmlSerializable callers.
		/// </summary>
		public XmlSchema GetSchema()
		{
			return null;
		}
		/// <summary>
		/// Reads from the first "columns" descendant of the current position. For example, a
		/// "columns" element with two "col" children holding name and mail gives Columns ["name",
		/// "mail"]; with no "col" child, Columns stays null so defaults apply.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			// Go to the main element
			reader.ReadToDescendant(xmlElementColumns);

			// Read attributes.
			enableSorting = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeEnableSorting, null, true);
			sortDescending = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeSortDescending, null, true);
			sortByColumn = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeSortBy, null, true);

			enableGrouping = XmlSerializationHelper.ReadBoolAttribute(reader, xmlAttributeGroup, null, true);
			groupByColumn = XmlSerializationHelper.ReadStringAttribute(reader, xmlAttributeGroupBy, null, true);

			// Read elements.
			columns = null;

			// Load columns; if there are none, leave null to use defaults
			if (reader.ReadToDescendant(xmlElementColumn) == true)
			{
				List<string> columnsList = new List<string>();

				do
				{
					// ReadString returns the element's text, so an empty "col" element adds an
					// empty string here, although WriteXml never writes one.
					string columnValue = reader.ReadString();
					columnsList.Add(columnValue);
				}
				while (reader.ReadToNextSibling(xmlElementColumn));

				if (columnsList.Count > 0)
				{
					columns = columnsList.ToArray();
				}
			}

			// Moves the reader forward from where the column loop left it; FromXml reads nothing
			// after this call.
			reader.Read();
			reader.Read();
		}

		/// <summary>
		/// Writes one "columns" element with the version, sort and group attributes, then a "col"
		/// child per column name. A null sortBy or groupBy is written as an empty attribute, which
		/// ToDto treats the same as null.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			// Columns.
			writer.WriteStartElement(xmlElementColumns);
			XmlSerializationHelper.WriteVersionAttribute(writer, currentXmlVersion);

			// Sorting attributes
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeEnableSorting, null, enableSorting);
			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeSortDescending, null, sortDescending);
			writer.WriteAttributeString(xmlAttributeSortBy, sortByColumn);

			XmlSerializationHelper.WriteBoolAttribute(writer, xmlAttributeGroup, null, enableGrouping);
			writer.WriteAttributeString(xmlAttributeGroupBy, groupByColumn);

			if (columns != null)
			{
				foreach (string column in columns)
				{
					// Null or empty names are dropped, so an XML round trip can shorten the array:
					// ["name", "", "mail"] comes back as ["name", "mail"].
					if (string.IsNullOrEmpty(column) == false)
					{
						writer.WriteElementString(xmlElementColumn, column);
					}
				}
			}

			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Builds the transfer object and always includes a "name" column. Null Columns becomes
		/// ["name"]. If no entry equals "name" ignoring case, it is put first, so ["mail", "title"]
		/// becomes ["name", "mail", "title"], while ["Name", "mail"] is kept as is.
		/// </summary>
		public ColumnsDto ToDto()
		{
			string[] visibleColumns = Columns ?? new[] { "name" };

			// Name field is required
			bool hasNameColumn = visibleColumns.Any(col => StringComparer.OrdinalIgnoreCase.Equals(col, "name"));
			if( hasNameColumn == false )
			{
				List<string> modifiedVisibleColumns = new List<string>(visibleColumns.Length + 1) { "name" };
				modifiedVisibleColumns.AddRange(visibleColumns);

				visibleColumns = modifiedVisibleColumns.ToArray();
			}

			SortByDto sortBy = null;
			// Sorting is exported only when it is enabled and has a column; EnableSorting true
			// with SortBy "" gives a null sortBy.
			if( EnableSorting && string.IsNullOrEmpty(SortBy) == false )
			{
				var direction = SortDescending ? SortDirection.Desc : SortDirection.Asc;
				sortBy = new SortByDto(SortBy, direction); ;
			}

			string groupBy = null;
			if( EnableGrouping && string.IsNullOrEmpty(GroupBy) == false )
			{
				groupBy = GroupBy;
			}

			var columnSettings = new ColumnsDto(visibleColumns, sortBy, groupBy);

			return columnSettings;
		}

		/// <summary>
		/// Null VisibleColumns leaves the current Columns unchanged. The enable flags follow
		/// whether SortBy and GroupBy are null. A null SortBy keeps the old sort column and
		/// direction, only disabled, while GroupBy is always overwritten.
		/// </summary>
		public void FromDto(ColumnsDto columnSettings)
		{
			ExceptionHelper.ThrowIfNull(columnSettings, nameof(columnSettings));

			if( columnSettings.VisibleColumns != null )
			{
				Columns = columnSettings.VisibleColumns.ToArray();
			}

			EnableSorting = columnSettings.SortBy != null;
			if( columnSettings.SortBy != null )
			{
				SortBy = columnSettings.SortBy.Column;
				SortDescending = columnSettings.SortBy.Direction == SortDirection.Desc;
			}

			EnableGrouping = columnSettings.GroupBy != null;
			GroupBy = columnSettings.GroupBy;
		}

		/// <summary>
		/// Deserializes column settings from an XML document.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns></returns>
		public static AdmColumnSettings FromXml(string xml)
		{
			// Throws for null or empty input. The string is encoded as UTF-8 and read with
			// validation off and comments skipped; CheckCharacters false lets characters outside
			// the XML character range through.
			ExceptionHelper.ThrowIfNullOrEmpty(xml, nameof(xml));

			var result = new AdmColumnSettings();
			using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
			{
				var settings = new XmlReaderSettings()
				{
					ValidationType = ValidationType.None,
					IgnoreComments = true,
					CheckCharacters = false
				};
				using (XmlReader reader = System.Xml.XmlReader.Create(stream, settings))
				{
					result.ReadXml(reader);

					return result;
				}
			}
		}

		/// <summary>
		/// Serializes column settings to an XML document.
		/// </summary>
		/// <param name="columns">The column settings to serialize.</param>
		/// <returns></returns>
		public static string ToXml(IAdmColumnSettings columns)
		{
			// The cast below throws InvalidCastException for an IAdmColumnSettings that does not
			// also implement IXmlSerializable.
			ExceptionHelper.ThrowIfNull(columns, xmlElementColumns);

			using (var stream = new MemoryStream())
			{
				var settings = new XmlWriterSettings()
				{
					Encoding = Encoding.UTF8,
					Indent = false,
					CheckCharacters = false
				};
				// The writer must be disposed before stream.ToArray, because disposing flushes its
				// buffered output into the stream.
				using (XmlWriter writer = System.Xml.XmlWriter.Create(stream, settings))
				{
					((System.Xml.Serialization.IXmlSerializable) columns).WriteXml(writer);
				}

				string result = Encoding.UTF8.GetString(stream.ToArray());

				return result;
			}
		}
	}
}
