using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration.Browsing
{
	/// <summary>
	/// Represents item of quick select or filter list.
	/// </summary>
	public class QuickSelectFilterItem
	{
		private readonly ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId;
		private readonly bool enabled;
		private readonly int priority;
		private readonly bool inMore;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickSelectFilterItem" /> class.
		/// </summary>
		public QuickSelectFilterItem(ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM itemId, bool enabled, int priority, bool inMore)
		{
			this.itemId = itemId;
			this.enabled = enabled;
			this.priority = priority;
			this.inMore = inMore;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			QuickSelectFilterItem other = obj as QuickSelectFilterItem;
			if (other == null)
			{
				return false;
			}

			// Two items are equal only when all four fields match, so items that differ only in
			// priority or placement count as different.
			return this.itemId == other.itemId && this.enabled == other.enabled
				&& this.priority == other.priority && this.inMore == other.inMore;
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Hash combined with the multiplier 397 and XOR, using the same four fields as Equals.
			// Overflow wraps around, because the project default is unchecked arithmetic.
			return (((((int)this.itemId * 397 ^ this.enabled.GetHashCode()) * 397)
				  ^ this.priority) * 397)
				  ^ this.inMore.GetHashCode();
		}

		/// <summary>
		/// Gets the id of the item, one of <see cref="ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM"/> values.
		/// </summary>
		public ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM ItemId
		{
			get
			{
				return this.itemId;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the item is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
		}

		/// <summary>
		/// Gets the item priority for sorting.
		/// </summary>
		public int Priority
		{
			get
			{
				return this.priority;
			}
		}

		/// <summary>
		/// Gets a value indicating whether whether the item is located inside <c>More</c> sub-menu.
		/// </summary>
		public bool InMore
		{
			get
			{
				return this.inMore;
			}
		}
	}
}
