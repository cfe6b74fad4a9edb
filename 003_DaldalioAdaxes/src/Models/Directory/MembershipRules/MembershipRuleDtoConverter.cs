using System;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	//NOTE: it has to be public so that JSON.NET handles it as a custom converter while it is a part of DirectoryValueDto
	public class MembershipRuleDtoConverter : AbstractClassConverter<MembershipRuleDto, MembershipRuleType>
	{
		/// <summary>
		/// The JSON field whose MembershipRuleType value selects the concrete rule subtype.
		/// </summary>
		protected override string PropertyName
		{
			get { return "Type"; }
		}

		/// <summary>
		/// Each MembershipRuleType maps to one DTO subtype; adding a rule type requires a case
		/// here.
		/// </summary>
		protected override Type TryDetermineType(MembershipRuleType typeId)
		{
			switch (typeId)
			{
				case MembershipRuleType.Query:
					return typeof(SearchQueryMembershipRuleDto);
				case MembershipRuleType.Container:
					return typeof(ContainerMembershipRuleDto);
				case MembershipRuleType.Group:
					return typeof(GroupMembershipRuleDto);
				case MembershipRuleType.Specific:
					return typeof(SpecificObjectMembershipRuleDto);
				case MembershipRuleType.Owner:
					return typeof(OwnerMembershipRuleDto);
				// Null means no subtype is known for this value.
				default:
					//this is not a derived type supported by the converter, so the converter will use default (de)serialization behavior
					return null;
			}
		}
	}
}
