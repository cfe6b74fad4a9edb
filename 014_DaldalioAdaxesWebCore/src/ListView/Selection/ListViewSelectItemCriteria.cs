/*
 * Base of every selection criteria. Each subclass fixes CriteriaType, which ListViewSelection
 * switches on before casting, and the property is marked as the legacy type discriminator for the
 * class's JSON converter.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	[JsonConverter(typeof(LegacyPolymorphicJsonConverter<ListViewSelectItemCriteria, IStronglyTypedListViewSelectItemCriteria>))]
	public abstract class ListViewSelectItemCriteria : IStronglyTypedListViewSelectItemCriteria
	{
		[LegacyTypeDiscriminator]
		public abstract ListViewSelectItemCriteriaType CriteriaType { get; }
	}
}
