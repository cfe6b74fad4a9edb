using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// A typed view over the child controls of the owner panel; it keeps no storage of its own.
    /// </summary>
    public class OperationPanelCollection: ICollection<OperationPanel>, Daldalio.Adaxes.Web.Common.Controls.IOperationPanelCollection
	{
        private Panel parentPanel;

		/// <summary>
		/// Initializes a new instance of <see cref="OperationPanelCollection"/>.
		/// </summary>
		/// <param name="parentPanel">The owner <see cref="Panel"/>.</param>
		public OperationPanelCollection(Panel parentPanel)
		{
			// The parent is not checked for null; any later member call on a null parent throws.
			this.parentPanel = parentPanel;
		}

		#region Implementation of IEnumerable

		/// <summary>
		/// Initializes an enumerator that can be used to iterate through the contained controls.
		/// </summary>
		/// <returns>An enumerator that can iterate through the contained panels.</returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// The untyped enumerator returns every child control, whatever its type.
			foreach (Control childControl in parentPanel.Controls)
			{
				yield return childControl;
			}
		}

		IEnumerator<OperationPanel> IEnumerable<OperationPanel>.GetEnumerator()
		{
			// The typed enumerators cast each child and throw InvalidCastException if the panel
			// holds anything other than an OperationPanel.
			foreach (OperationPanel childControl in parentPanel.Controls)
			{
				yield return childControl;
			}
		}

		IEnumerator<Adaxes.Web.Common.Controls.IOperationPanel> IEnumerable<Adaxes.Web.Common.Controls.IOperationPanel>.GetEnumerator()
		{
			foreach (OperationPanel childControl in parentPanel.Controls)
			{
				yield return childControl;
			}
		}

		#endregion

		#region Implementation of ICollection

		/// <summary>
		/// Gets a value indicating the number of controls contained by the collection.
		/// </summary>
		/// <value></value>
		/// <returns>The number of controls in the collection.</returns>
		public int Count
		{
			// Counts every child of the panel, not just operation panels.
			get { return parentPanel.Controls.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		/// <value></value>
		/// <returns>true if the collection is read-only; otherwise, false.</returns>
		public bool IsReadOnly
		{
			get { return parentPanel.Controls.IsReadOnly; }
		}

		/// <summary>
		/// Adds the specified panel to the collection at the end of the array.
		/// </summary>
		/// <param name="item">An <see cref="OperationPanel"/> derrived object to add to the collection.</param>
		public void Add(OperationPanel item)
		{
			parentPanel.Controls.Add(item);
		}

		/// <summary>
		/// Removes all controls from the collection. 
		/// </summary>
		public void Clear()
		{
			// Clearing removes every child of the panel, not just operation panels.
			parentPanel.Controls.Clear();
		}

		/// <summary>
		/// Gets a value indicating whether the collection contains the specified control.
		/// </summary>
		/// <param name="item">A <see cref="OperationPanel"/> derrived object to locate in the collection.</param>
		/// <returns>true if the control is found; otherwise, false.</returns>
		public bool Contains(OperationPanel item)
		{
			return parentPanel.Controls.Contains(item);
		}

		/// <summary>
		/// Copies <see cref="OperationPanel"/> array members to parent <see cref="Panel"/> Controls collection,
		/// starting at the specified index location.
		/// </summary>
		/// <param name="array">A one-dimensional array into which to copy the specified portion of the collection.</param>
		/// <param name="arrayIndex">The index in the destination array at which copying starts.</param>
		public void CopyTo(OperationPanel[] array, int arrayIndex)
		{
			// Copies typed elements from the panel's child controls into the array; a child that
			// is not an OperationPanel makes the copy fail.
			parentPanel.Controls.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes an <see cref="OperationPanel"/> derrived object from the collection.
		/// </summary>
		/// <param name="item">The control being removed.</param>
		/// <returns>true if the item was successfully removed from the collection; otherwise false.</returns>
		public bool Remove(OperationPanel item)
		{
			// Checked first so that the method returns false when the item is absent.
			if (Contains(item))
			{
				parentPanel.Controls.Remove(item);
				return true;
			}
			return false;
		}

		#endregion

		#region Implementation of ICollection<IOperationPanel>

		/// <summary>
		/// Adds the specified <see cref="IOperationPanel"/> to the collection at the end of the array.
		/// </summary>
		/// <param name="item">An <see cref="IOperationPanel"/> to add to the collection.</param>
		public void Add(Adaxes.Web.Common.Controls.IOperationPanel item)
		{
			// An object that is not a Control becomes null through the as-cast, and Controls.Add
			// then throws for null.
			parentPanel.Controls.Add(item as Control);
		}

		/// <summary>
		/// Gets a value indicating whether the collection contains the specified <see cref="IOperationPanel"/>.
		/// </summary>
		/// <param name="item">An <see cref="IOperationPanel"/> to locate in the collection.</param>
		/// <returns>true if the control is found; otherwise, false.</returns>
		public bool Contains(Adaxes.Web.Common.Controls.IOperationPanel item)
		{
			// An object that is not a Control becomes null and is reported as not contained.
			return parentPanel.Controls.Contains(item as Control);
		}

		/// <summary>
		/// Copies <see cref="IOperationPanel"/> array members to parent <see cref="Panel"/> Controls collection,
		/// starting at the specified index location.
		/// </summary>
		/// <param name="array">A one-dimensional array into which to copy the specified portion of the collection.</param>
		/// <param name="arrayIndex">The index in the destination array at which copying starts.</param>
		public void CopyTo(Adaxes.Web.Common.Controls.IOperationPanel[] array, int arrayIndex)
		{
			parentPanel.Controls.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes an <see cref="IOperationPanel"/> from the collection.
		/// </summary>
		/// <param name="item">An <see cref="IOperationPanel"/>  to remove from the collection.</param>
		/// <returns>true if the item was successfully removed from the collection; otherwise false.</returns>
		public bool Remove(Adaxes.Web.Common.Controls.IOperationPanel item)
		{
			// An object that is not a Control is never contained, so the method returns false
			// without removing anything.
			if (Contains(item))
			{
				parentPanel.Controls.Remove(item as Control);
				return true;
			}
			return false;
		}

		#endregion

		#region Implementation of Adaxes.Web.Common.Controls.IOperationPanelCollection

		public void AddAt(int index, Adaxes.Web.Common.Controls.IOperationPanel item)
		{
			// The index follows Controls.AddAt, so it must be within 0 and Count; a non-Control
			// item becomes null.
			parentPanel.Controls.AddAt(index, item as Control);
		}
		#endregion

		/// <summary>
		/// Inserts at the given index among all of the panel's child controls.
		/// </summary>
		public void AddAt(int index, OperationPanel item)
		{
			parentPanel.Controls.AddAt(index, item);
		}
	}
}
