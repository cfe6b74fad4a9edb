/*
 * Adapts a directory property column to the list view. It maps the attribute's NTDS syntax to a
 * list view column type and supplies the ColumnInfo that the base adapter uses for display,
 * filtering, grouping and sorting. ListViewColumnAdapterProvider passes the schema syntax, or
 * Undefined when the schema lacks the attribute.
 */
using System;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	/// <summary>
	/// Column adapter for directory object properties.
	/// </summary>
	public class ListViewDirectoryPropertyColumnAdapter : ColumnValueProcessorListViewColumnAdapter
	{
		private NtdsSyntax propertySyntax;

		/// <summary>
		/// Initializes the new instance of the <see cref="ListViewDirectoryPropertyColumnAdapter"/> class.
		/// </summary>
		/// <param name="columnName">Name of the column.</param>
		/// <param name="propertySyntax">The property syntax.</param>
		public ListViewDirectoryPropertyColumnAdapter(string columnName, NtdsSyntax propertySyntax)
			: base(columnName)
		{
			this.propertySyntax = propertySyntax;
		}

		/// <see cref="IListViewColumnAdapter.ColumnType"/>
		public override ListViewColumnType ColumnType
		{
			get
			{
				// The syntax is fixed at construction, so this mapping gives the same type on
				// every call.
				switch (this.propertySyntax)
				{
					case NtdsSyntax.String_ObjectIdentifier:
					case NtdsSyntax.String_Case:
					case NtdsSyntax.String_Teletex:
					case NtdsSyntax.String_Printable:
					case NtdsSyntax.String_IA5:
					case NtdsSyntax.String_Numeric:
					case NtdsSyntax.String_Unicode:
					case NtdsSyntax.Object_PresentationAddress:
						return ListViewColumnType.String;

					case NtdsSyntax.Object_DSDNWithBinary:
					case NtdsSyntax.Object_ORName:
						return ListViewColumnType.DnWithBinary;

					case NtdsSyntax.Boolean:
						return ListViewColumnType.Boolean;

					case NtdsSyntax.Integer:
					case NtdsSyntax.Enumeration:
						return ListViewColumnType.Int32;

					case NtdsSyntax.String_Octet:
					case NtdsSyntax.Object_ReplicaLink:
						return ListViewColumnType.Binary;

					case NtdsSyntax.UTCTime:
					case NtdsSyntax.GeneralizedTime:
						return ListViewColumnType.DateTime;

					case NtdsSyntax.Object_DSDNWithString:
						return ListViewColumnType.DnWithString;

					case NtdsSyntax.Object_SecurityDescriptor:
						return ListViewColumnType.SecurityDescriptor;

					// Large integers split by name. Names in AttributeNames.TimestampAttributes
					// become Timestamp, so the base adapter sorts them as TimestampValue; all
					// other names become Int64 and sort as long.
					case NtdsSyntax.LargeInteger:
						if (AttributeNames.TimestampAttributes.Contains(this.ColumnName))
						{
							return ListViewColumnType.Timestamp;
						}
						else
						{
							return ListViewColumnType.Int64;
						}

					case NtdsSyntax.Object_SidString:
						return ListViewColumnType.Sid;

					// Reached for Undefined, for example, and for distinguishedName, which the
					// provider gives String_DN syntax. Unknown values sort by their display text.
					default:
						// undefined, string_dn, object_accesspoint
						return ListViewColumnType.Unknown;
				}
			}
		}

		/// <see cref="ColumnValueProcessorListViewColumnAdapter.CreateColumnInfo"/>
		protected override ColumnInfo CreateColumnInfo()
		{
			// The same syntax that drives ColumnType also drives value processing; the base
			// adapter creates this object once and caches it.
			return new ColumnInfo(this.ColumnName, this.propertySyntax, null);
		}
	}
}
