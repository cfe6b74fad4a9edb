using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// JSON abstract base class converter for list view select item criteria.
	/// </summary>
	public class ListViewSelectItemCriterionConverter
		: AbstractClassConverter<ListViewSelectItemCriterion, ListViewSelectItemCriterionType>
	{
		#region Properties (1)

		/// <summary>
		/// Gets the name of the JSON object property, which contains the type id.
		/// </summary>
		/// <value>The name of the type id property.</value>
		protected override string PropertyName { [SuppressMessage("Microsoft.MSInternal", "CA903:InternalNamespacesShouldNotBeExposed")]get { return "CriterionType"; } }

		#endregion Properties

		#region Methods (1)

		/// <summary>
		/// Tries to determine the type of the specified object and return its type by the given id.
		/// </summary>
		/// <param name="typeId">The type id.</param>
		/// <returns>
		/// The CLR type associated with the given <paramref name="typeId"/>.
		/// </returns>
		/// <exception cref="System.ArgumentOutOfRangeException">If <paramref name="typeId"/> is out of range.</exception>
		/// <exception cref="System.NotSupportedException">If such type is not supported.</exception>
		protected override System.Type TryDetermineType(ListViewSelectItemCriterionType typeId)
		{
			// Each case must return the class whose CriterionType matches the id, or a round trip
			// through JSON yields the wrong criterion.
			switch (typeId)
			{
				case ListViewSelectItemCriterionType.Everything:
					return typeof(EverythingListViewSelectItemCriterion);
				case ListViewSelectItemCriterionType.SpecificItem:
					return typeof(SpecificItemListViewSelectItemCriterion);
				case ListViewSelectItemCriterionType.Range:
					return typeof(RangeListViewSelectItemCriterion);
				// Entities is a defined id without a class here, so it throws
				// NotSupportedException instead of falling to the out-of-range default.
				case ListViewSelectItemCriterionType.Entities:
					throw new System.NotSupportedException();
				case ListViewSelectItemCriterionType.ItemFilter:
					return typeof(ItemFilterListViewSelectItemCriterion);
				default:
					throw new System.ArgumentOutOfRangeException("typeId");
			}
		}

		#endregion Methods
	}
}
