/*
 * Orders business unit membership rules by rule type, then places include rules before exclude
 * rules of the same type. A single shared instance serves both the generic and the non-generic
 * comparer interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits
{
	public class BusinessUnitMembershipRuleComparer : IComparer<IAdmBusinessUnitMembershipRule>, IComparer
	{
		private static readonly IComparer<IAdmBusinessUnitMembershipRule> instance = new BusinessUnitMembershipRuleComparer();

		private BusinessUnitMembershipRuleComparer()
		{
		}

		public int Compare(IAdmBusinessUnitMembershipRule x, IAdmBusinessUnitMembershipRule y)
		{
			// Null sorts before any rule, and two nulls are equal.
			if (x == null)
				return y == null ? 0 : -1;
			if (y == null)
				return 1;

			if (x.Type != y.Type)
				return TypePriority(x.Type) - TypePriority(y.Type);

			// include rules go before exclude rules of the same type
			if (x.Exclude != y.Exclude)
				return x.Exclude ? 1 : -1;

			// Rules with the same type and exclude flag compare equal, so their relative order
			// depends on the sort used.
			return 0;
		}

		public int Compare(object x, object y)
		{
			IAdmBusinessUnitMembershipRule rl1 = x as IAdmBusinessUnitMembershipRule;
			IAdmBusinessUnitMembershipRule rl2 = y as IAdmBusinessUnitMembershipRule;
			// A non-null argument that is not a rule throws; nulls are passed on.
			if (rl1 == null && x != null)
				throw new ArgumentException(ExceptionHelper.FormatMessage(
					Strings.ErrorObjectNotImplementInterfaceTemplate,
					// ReSharper disable once RedundantArgumentName
					typeof (IAdmBusinessUnitMembershipRule)),
					"x");
			if (rl2 == null && y != null)
				throw new ArgumentException(ExceptionHelper.FormatMessage(Strings.ErrorObjectNotImplementInterfaceTemplate, typeof (IAdmBusinessUnitMembershipRule)), "y");
			return Compare(rl1, rl2);
		}
		
		public static IComparer<IAdmBusinessUnitMembershipRule> Instance
		{
			get { return instance; }
		}

		private static int TypePriority(ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM type)
		{
			// Types outside the five listed get 0, which places them before specific rules.
			switch (type)
			{
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC:
					return 1;
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER:
					return 2;
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP:
					return 3;
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER:
					return 4;
				case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY:
					return 5;
			}
			// invalid type 
			return 0;
		}
	}
}
