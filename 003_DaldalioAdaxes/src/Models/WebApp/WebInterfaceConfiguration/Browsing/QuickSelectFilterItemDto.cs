using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing
{
	/// <summary>
	/// Represents a single quick select filter item.
	/// </summary>
	[DataContract(Namespace = AdaxesDataContractNamespaces.WebInterfaceConfiguration)]
	public class QuickSelectFilterItemDto
	{
		/// <summary>
		/// Gets or sets the item identifier.
		/// </summary>
		[DataMember]
		public QuickSelectQuickFilterItem Id { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the item is enabled.
		/// </summary>
		[DataMember]
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the item priority.
		/// </summary>
		[DataMember]
		public int Priority { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the item should be placed in the more menu.
		/// </summary>
		[DataMember]
		public bool InMore { get; set; }

		/// <summary>
		/// Equality is by value over all four serialized members, so two items read from separate
		/// configurations compare equal when their settings match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Yields null for an object of any other type, so comparing with an unrelated type
			// returns false instead of throwing.
			var other = obj as QuickSelectFilterItemDto;
			if (other == null)
			{
				return false;
			}

			return Id == other.Id &&
				Enabled == other.Enabled &&
				Priority == other.Priority &&
				InMore == other.InMore;
		}

		/// <summary>
		/// Uses the same four members as Equals, so equal items always hash equally.
		/// </summary>
		public override int GetHashCode()
		{
			// Multiplying by 397 can overflow int; unchecked lets it wrap around instead of
			// throwing. Example: Id 1, Enabled true, Priority 2, InMore false gives 1, then 397 ^
			// 1 = 396, then 157212 ^ 2 = 157214, then 62413958 ^ 0.
			unchecked
			{
				var result = (int) Id;
				result = (result*397) ^ Enabled.GetHashCode();
				result = (result*397) ^ Priority;
				result = (result*397) ^ InMore.GetHashCode();
				return result;
			}
		}
	}
}
