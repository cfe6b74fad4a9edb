#region using directives

using System;

using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Directory.Schema;

#endregion

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	/// <summary>
	/// Column info.
	/// </summary>
	public sealed class ColumnInfo
	{
		private readonly object column;
		private SyntaxType syntax;

		/// <summary>
		/// <see cref="IAdmReportCustomColumn" /> if column is a custom column.
		/// </summary>
		private readonly IAdmReportCustomColumn columnAsCustomColumn;

		/// <summary>
		/// String if column is a property.
		/// </summary>
		private readonly string columnAsString;

		/// <summary>
		/// Virtual column object.
		/// </summary>
		private VirtualColumn virtualColumn;

		/// <summary>
		/// Accepts either a property name string or an IAdmReportCustomColumn. Any other object, or
		/// an empty string, gets Unknown syntax. A null schema is allowed and gives Unknown for
		/// names that are not virtual columns.
		/// </summary>
		public ColumnInfo(object column, IServiceDirectorySchema schema)
		{
			this.column = column ?? throw new ArgumentNullException(nameof(column));
			// A string column is never treated as a custom column, so at most one of the two typed
			// fields is set.
			columnAsString = column as string;
			if (columnAsString == null)
			{
				columnAsCustomColumn = column as IAdmReportCustomColumn;
			}

			if (columnAsCustomColumn != null)
			{
				InitFromCustomColumnType(columnAsCustomColumn.Type);
			}
			else if (!string.IsNullOrEmpty(columnAsString))
			{
				InitFromColumnName(columnAsString, schema);
			}
			else
			{
				syntax = SyntaxType.Unknown;
			}
		}

		/// <summary>
		/// Creates an instance of the <see cref="ColumnInfo"/> class for regular properties.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		/// <param name="syntax">Syntax.</param>
		public ColumnInfo(string propertyName, SyntaxType syntax)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

			this.column = propertyName;
			this.columnAsString = propertyName;
			this.syntax = syntax;
		}

		/// <summary>
		/// Creates an instance of the <see cref="ColumnInfo"/> class for virtual properties.
		/// </summary>
		/// <param name="virtualColumnName">Virtual column name.</param>
		/// <param name="virtualColumn">Virtual column.</param>
		public ColumnInfo(string virtualColumnName, VirtualColumn virtualColumn)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(virtualColumnName, nameof(virtualColumnName));
			if (virtualColumn == null)
			{
				throw new ArgumentNullException(nameof(virtualColumn));
			}

			this.column = virtualColumnName;
			this.columnAsString = virtualColumnName;
			this.syntax = virtualColumn.Syntax;
			this.virtualColumn = virtualColumn;
		}

		/// <summary>
		/// Column.
		/// </summary>
		public object Column
		{
			get
			{
				return column;
			}
		}

		/// <summary>
		/// Column syntax.
		/// </summary>
		public SyntaxType Syntax
		{
			get
			{
				return syntax;
			}
		}

		/// <summary>
		/// Gets the custom column object.
		/// </summary>
		public IAdmReportCustomColumn ColumnAsCustomColumn
		{
			get
			{
				return columnAsCustomColumn;
			}
		}

		/// <summary>
		/// Gets the column name.
		/// </summary>
		public string ColumnAsString
		{
			get
			{
				return columnAsString;
			}
		}

		/// <summary>
		/// Gets virtual column object.
		/// </summary>
		public VirtualColumn VirtualColumn
		{
			get
			{
				return virtualColumn;
			}
		}

		private void InitFromCustomColumnType(ADM_REPORTCUSTOMCOLUMNTYPE_ENUM columnType)
		{
			// Text, number and URL custom columns all use String syntax. Expression columns and
			// any unlisted type fall back to Unknown.
			switch (columnType)
			{
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TEXT:
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_NUMBER:
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_URL:
				{
					syntax = SyntaxType.String;
					break;
				}
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_DATETIME:
				{
					syntax = SyntaxType.DateTime;
					break;
				}
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_TIMESTAMP:
				{
					syntax = SyntaxType.Timestamp;
					break;
				}
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_BOOL:
				{
					syntax = SyntaxType.Boolean;
					break;
				}
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_ADOBJECT:
				{
					syntax = SyntaxType.DN;
					break;
				}
				case ADM_REPORTCUSTOMCOLUMNTYPE_ENUM.ADM_REPORTCUSTOMCOLUMNTYPE_EXPRESSION:
				default:
				{
					syntax = SyntaxType.Unknown;
					break;
				}
			}
		}

		private void InitFromColumnName(string columnName, IServiceDirectorySchema schema)
		{
			//Resolving column name
			//Step 1. Check virtual column
			if (VirtualColumns.Instance.IsVirtualColumn(columnName))
			{
				virtualColumn = VirtualColumns.Instance.GetColumn(columnName);
				syntax = virtualColumn.Syntax;
				return;
			}
			//Step 2. Check schema property
			if (schema != null)
			{
				var detector = new ServiceSchemaPropertySyntaxDetector(schema);
				syntax = detector.DetectSyntax(columnName).Type;
			}
			else
			{
				syntax = SyntaxType.Unknown;
			}
		}
	}
}
