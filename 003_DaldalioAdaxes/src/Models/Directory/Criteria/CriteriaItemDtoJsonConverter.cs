using System;
using Daldalio.Adaxes.Directory.Criteria;

namespace Daldalio.Adaxes.Models.Directory.Criteria
{
	//NOTE: it has to be public so that JSON.NET handles it as a custom converter while it is a part of DirectoryValueDto
	public class CriteriaItemDtoJsonConverter : AbstractClassConverter<CriteriaItemDtoBase, CriteriaItemType>
	{
		/// <summary>
		/// Criteria items use "Type" as the field that selects the subtype.
		/// </summary>
		protected override string PropertyName
		{
			get { return "Type"; }
		}

		/// <summary>
		/// Simple, advanced and compound items each map to their own DTO; other values return null.
		/// </summary>
		protected override Type TryDetermineType(CriteriaItemType typeId)
		{
			switch (typeId)
			{
				case CriteriaItemType.Simple:
					return typeof(SimpleCriteriaItemDto);
				case CriteriaItemType.Advanced:
					return typeof(AdvancedCriteriaItemDto);
				case CriteriaItemType.Compound:
					return typeof(CompoundCriteriaItemDto);
				default:
					//this is not a derived type supported by the converter, so the converter will use default (de)serialization behavior
					return null;
			}
		}
	}
}
