using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// The polymorphic contract of <see cref="ListViewSelectItemCriteria"/>: each derived type with its
	/// <see cref="ListViewSelectItemCriteriaType"/> value as the type discriminator (read by
	/// LegacyPolymorphicJsonConverter).
	/// </summary>
	[JsonPolymorphic]
	[JsonDerivedType(typeof(EverythingListViewSelectItemCriteria), (int)ListViewSelectItemCriteriaType.Everything)]
	[JsonDerivedType(typeof(SpecificItemsListViewSelectItemCriteria), (int)ListViewSelectItemCriteriaType.SpecificItem)]
	[JsonDerivedType(typeof(RangeListViewSelectItemCriteria), (int)ListViewSelectItemCriteriaType.Range)]
	[JsonDerivedType(typeof(FirstItemListViewSelectItemCriteria), (int)ListViewSelectItemCriteriaType.FirstItem)]
	[JsonDerivedType(typeof(ItemFilterListViewSelectItemCriteria), (int)ListViewSelectItemCriteriaType.ItemFilter)]
	public interface IStronglyTypedListViewSelectItemCriteria
	{
		/// <summary>
		/// Gets the type that tells the derived types apart.
		/// </summary>
		ListViewSelectItemCriteriaType CriteriaType { get; }
	}
}
