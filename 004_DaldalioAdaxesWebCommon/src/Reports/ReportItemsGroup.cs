using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Represents a group of report items within the scope item tree.
	/// </summary>
	/// <typeparam name="T">Type of report items.</typeparam>
	/// <remarks>
	/// Items contained within a group are stored in the <see cref="Items"/>
	/// collection, subgroups - in <see cref="Groups"/> property.
	/// </remarks>
	public class ReportItemsGroup<T>
	{
		#region Constructors

		/// <summary>
		/// Creates a new item group.
		/// </summary>
		/// <param name="name">Group name.</param>
		public ReportItemsGroup(string name)
		{
			// The name may be null; both lists start empty and are mutable, so callers fill the
			// tree by adding to Groups and Items directly.
			this.name = name;

			groups = new List<ReportItemsGroup<T>>();
			items = new List<T>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the name of the group.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the subgroups (item groups) within the current group.
		/// </summary>
		public List<ReportItemsGroup<T>> Groups
		{
			get { return groups; }
		}

		/// <summary>
		/// Gets the collection of report items within the current group.
		/// </summary>
		public List<T> Items
		{
			get { return items; }
		}

		#endregion

		#region Private Fields

		string name;
		List<ReportItemsGroup<T>> groups;
		List<T> items;

		#endregion
	}
}
