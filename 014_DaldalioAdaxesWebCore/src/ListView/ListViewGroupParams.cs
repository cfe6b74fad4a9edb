using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView
{
	/// <summary>
	/// Parameters to define the settings for a list view group.
	/// </summary>
	public sealed class ListViewGroupParams
	{
		private string column;
		private string mode;

		/// <summary>
		/// Initializes a new instance of the <see cref="ListViewGroupParams"/> class with the specified parameters.
		/// </summary>
		/// <param name="column">Column name by which to group.</param>
		/// <param name="mode">Grouping mode.</param>
		/// <remarks>
		/// <para>The table below describes all the grouping modes for all the types of columns that may occur in the list view.</para>
		/// <list type="table">
		/// <listheader>
		/// <term>GroupMode</term>
		/// <description>Description</description>
		/// </listheader>
		/// <item>
		/// <term>null or Default</term>
		/// <description>Group by an individual value. E.g. for a Name property having values of [first,first,second,first,first,third] the resulting groups will be [first,second,third].</description>
		/// </item>
		/// <item>
		/// <term>All</term>
		/// <description>Group by first letter. E.g. for above mentioned Name property values can be [f,s,t]</description>
		/// </item>
		/// <item>
		/// <term>Users</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>Computers</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>Groups</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>Organizations</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>Containers</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>ResourceProvisioning</term>
		/// <description>Applicable for Image, Type, Class, Recipient type columns.</description>
		/// </item>
		/// <item>
		/// <term>OUNotVisibleToAdaxes</term>
		/// <description>Applicable only for Image column. Container not visible to Adaxes (without view rights) with grouping rules processed on server side.</description>
		/// </item>
		/// <item>
		/// <term>OUVisibleToAdaxes</term>
		/// <description>Applicable only for Image column. Otherwise (container is visible to Adaxes) with grouping rules processed on server side.</description>
		/// </item>
		/// <item>
		/// <term>ClientGroup</term>
		/// <description>Applicable for GroupName column. Grouping prepared on client side.</description>
		/// </item>
		/// <item>
		/// <term>Today</term>
		/// <description>Applicable for Last Updated column. Included the objects modified today in the group.</description>
		/// </item>
		/// <item>
		/// <term>Last3Days</term>
		/// <description>Applicable for Last Updated column. Included the objects modified for the last three days in the group.</description>
		/// </item>
		/// <item>
		/// <term>LastWeek</term>
		/// <description>Applicable for Last Updated column. Included the objects modified for the last week in the group.</description>
		/// </item>
		/// <item>
		/// <term>Last2Weeks</term>
		/// <description>Applicable for Last Updated column. Included the objects modified for the last two weeks in the group.</description>
		/// </item>
		/// <item>
		/// <term>LastMonth</term>
		/// <description>Applicable for Last Updated column. Included the objects modified the last month in the group.</description>
		/// </item>
		/// <item>
		/// <term>Last2Months</term>
		/// <description>Applicable for Last Updated column. Included the objects modified the Last2Months in the group.</description>
		/// </item>
		/// <item>
		/// <term>EarlierThan2Months</term>
		/// <description>Applicable for Last Updated column. Included the objects modified earlier than two months ago.</description>
		/// </item>
		/// <item>
		/// <term>NA</term>
		/// <description>Applicable for Last Updated column. Included the objects with an unidentified modified state.</description>
		/// </item>
		/// </list>
		/// <para>For more information see 
		/// Adaxes API documentation. 
		/// Start topic: DirectorySearch method (Directory interface).
		/// </para>
		/// </remarks>
		public ListViewGroupParams(string column, string mode)
		{
			// Mode may be null or empty, which means default grouping.
			ExceptionHelper.ThrowIfNullOrEmpty(column, nameof(column));

			this.column = column;
			this.mode = mode;
		}

		/// <summary>
		/// Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <returns><see langword="true"/> if the specified object is equal to the current <see cref="ListViewGroupParams"/>; otherwise, <see langword="false"/>.</returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (!(obj is ListViewGroupParams other))
			{
				return false;
			}

			// Column and mode are compared ignoring case, so "Name"/"all" equals "name"/"ALL".
			return StringComparer.OrdinalIgnoreCase.Equals(this.column, other.column)
				&& StringComparer.OrdinalIgnoreCase.Equals(this.mode, other.mode);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current <see cref="ListViewGroupParams"/>.</returns>
		public override int GetHashCode()
		{
			var hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(this.column);
			// Null and empty mode hash the same; case-insensitive hashing keeps this consistent
			// with Equals.
			if (!string.IsNullOrEmpty(this.mode))
			{
				// This multiply may overflow; that is harmless only when the build does not check
				// arithmetic overflow.
				hashCode = (hashCode * 307) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.mode);
			}

			return hashCode;
		}

		/// <summary>
		/// Gets column name by which to group.
		/// </summary>
		/// <remarks>For more information see 
		/// Adaxes API documentation. 
		/// Start topic: DirectorySearch method (Directory interface).
		/// </remarks>
		public string Column
		{
			get { return this.column; }
		}

		/// <summary>
		/// Gets grouping mode.
		/// </summary>
		/// <remarks>For more information see 
		/// Adaxes API documentation. 
		/// Start topic: DirectorySearch method (Directory interface).
		/// </remarks>
		public string Mode
		{
			get { return this.mode; }
		}
	}
}
