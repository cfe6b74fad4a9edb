/*
 * Converts business-unit membership rules between the ADSI rule collection and the DTO hierarchy
 * in both directions. Each direction dispatches on the rule type to a per-type overload. The
 * overloads map the object reference, the scope flag and the type-specific fields. A reference
 * becomes a template DTO when the ADSI rule has a non-empty DN template, and a concrete key DTO
 * otherwise. Going back, template DTOs set the template and every other reference is cast to the
 * concrete type and written as an ADS path.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.Directory.MembershipRules
{
	public static class RulesConvertExtensions
	{
		public static MembershipRuleDto[] ToDto(this IAdmBusinessUnitMembershipRules instance)
		{
			ExceptionHelper.ThrowIfNull(instance, nameof(instance));
			
			// An empty collection returns the shared empty array without allocating a list.
			int count = instance.Count;
			if (count == 0)
			{
				return Array.Empty<MembershipRuleDto>();
			}
			
			List<MembershipRuleDto> list = new List<MembershipRuleDto>(count);
			
			for (int i = 0; i < count; i++)
			{
				// Each element is cast to the interface that matches its reported Type, so the
				// per-type overloads below assume that Type and the object agree.
				IAdmBusinessUnitMembershipRule rule = instance.GetObject(i);
				
				switch(rule.Type)
				{
					case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_QUERY:
						list.Add(ToDto((IAdmBusinessUnitQueryRule)rule));
						break;
					case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_CONTAINER:
						list.Add(ToDto((IAdmBusinessUnitContainerRule)rule));
						break;
					case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_GROUP:
						list.Add(ToDto((IAdmBusinessUnitGroupRule)rule));
						break;
					case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_SPECIFIC:
						list.Add(ToDto((IAdmBusinessUnitSpecificObjectRule)rule));
						break;
					case ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM.ADM_BUSINESSUNITMEMBERSHIPTYPE_OWNER:
						list.Add(new OwnerMembershipRuleDto
						{
							Disabled = rule.Disabled,
							Exclude = rule.Exclude,
						});
						break;
					// Rule types outside these five cases are skipped, so the result can be
					// shorter than Count.
					default:
						continue;
				}
			}
			
			return list.ToArray();
		}

		public static void FromDto(this IAdmBusinessUnitMembershipRules instance, MembershipRuleDto[] dto)
		{
			ExceptionHelper.ThrowIfNull(instance, nameof(instance));
			
			// replace all data
			instance.Clear();
			if (dto == null)
			{
				return;
			}
			
			foreach (MembershipRuleDto ruleDto in dto)
			{
				// Rules are added in array order. If one entry throws, the entries already added
				// stay in the collection, because it was cleared first.
				IAdmBusinessUnitMembershipRule admRule = FromDto(instance, ruleDto);
				instance.Add(admRule);
			}
		}

		private static SearchQueryMembershipRuleDto ToDto(IAdmBusinessUnitQueryRule admRule)
		{
			Daldalio.Adaxes.Directory.Criteria.Criteria crit = (Daldalio.Adaxes.Directory.Criteria.Criteria)admRule.GetCriteria();
			
			DirectoryObjectReference.DirectoryObjectReferenceDto baseObj;
			// A non-empty template takes priority over the path. An empty path yields a null
			// reference, which FromDto later turns back into an empty path.
			if (!string.IsNullOrEmpty(admRule.BaseObjectDnTemplate))
			{
				baseObj = new DirectoryObjectReference.TemplateDirectoryObjectReferenceDto(admRule.BaseObjectDnTemplate);
			}
			else
			{
				baseObj = CreateObjRef(admRule.BaseObjectPath);
			}

			// Only ONELEVEL maps to true; SUBTREE or any other scope becomes false. On the way
			// back false is written as SUBTREE.
			bool oneLevel = admRule.Scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

			return new SearchQueryMembershipRuleDto
			{
				BaseObject = baseObj,
				Criteria = crit.ToDto(),
				Disabled = admRule.Disabled,
				Exclude = admRule.Exclude,
				OneLevel = oneLevel,
			};
		}

		private static ContainerMembershipRuleDto ToDto(IAdmBusinessUnitContainerRule admRule)
		{
			DirectoryObjectReference.DirectoryObjectReferenceDto container;
			if (!string.IsNullOrEmpty(admRule.ContainerDnTemplate))
			{
				container = new DirectoryObjectReference.TemplateDirectoryObjectReferenceDto(admRule.ContainerDnTemplate);
			}
			else
			{
				container = CreateObjRef(admRule.ContainerPath);
			}

			bool oneLevel = admRule.Scope == ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;

			string[] objTypes = admRule.ObjectTypes;

			return new ContainerMembershipRuleDto
			{
				Container = container,
				DirectChildOnly = oneLevel,
				ObjectTypes = objTypes,
				Disabled = admRule.Disabled,
				Exclude = admRule.Exclude,
			};
		}

		private static GroupMembershipRuleDto ToDto(IAdmBusinessUnitGroupRule admRule)
		{
			DirectoryObjectReference.DirectoryObjectReferenceDto group;
			if (!string.IsNullOrEmpty(admRule.GroupDnTemplate))
			{
				group = new DirectoryObjectReference.TemplateDirectoryObjectReferenceDto(admRule.GroupDnTemplate);
			}
			else
			{
				group = CreateObjRef(admRule.GroupPath);
			}

			return new GroupMembershipRuleDto
			{
				Group = group,
				DirectMembersOnly = admRule.IncludeDirectMembersOnly,
				Disabled = admRule.Disabled,
				Exclude = admRule.Exclude,
			};
		}

		private static SpecificObjectMembershipRuleDto ToDto(IAdmBusinessUnitSpecificObjectRule admRule)
		{
			DirectoryObjectReference.DirectoryObjectReferenceDto obj;
			if (!string.IsNullOrEmpty(admRule.ObjectDnTemplate))
			{
				obj = new DirectoryObjectReference.TemplateDirectoryObjectReferenceDto(admRule.ObjectDnTemplate);
			}
			else
			{
				obj = CreateObjRef(admRule.ObjectPath);
			}

			return new SpecificObjectMembershipRuleDto
			{
				Object = obj,
				Disabled = admRule.Disabled,
				Exclude = admRule.Exclude,
			};
		}

		private static IAdmBusinessUnitMembershipRule FromDto(IAdmBusinessUnitMembershipRules admRules, MembershipRuleDto dto)
		{
			// Creates the ADSI rule by casting the DTO enum straight to the ADSI enum, so both
			// enums need the same numeric values. The shared flags are set before the
			// type-specific fields.
			IAdmBusinessUnitMembershipRule admRule = admRules.Create((ADM_BUSINESSUNITMEMBERSHIPTYPE_ENUM)dto.Type);
			admRule.Exclude = dto.Exclude;
			admRule.Disabled = dto.Disabled;
			switch(dto.Type)
			{
				case MembershipRuleType.Query:
					FromDto((IAdmBusinessUnitQueryRule)admRule, (SearchQueryMembershipRuleDto)dto);
					break;
				case MembershipRuleType.Container:
					FromDto((IAdmBusinessUnitContainerRule)admRule, (ContainerMembershipRuleDto)dto);
					break;
				case MembershipRuleType.Group:
					FromDto((IAdmBusinessUnitGroupRule)admRule, (GroupMembershipRuleDto)dto);
					break;
				case MembershipRuleType.Specific:
					FromDto((IAdmBusinessUnitSpecificObjectRule)admRule, (SpecificObjectMembershipRuleDto)dto);
					break;
				// Owner rules have nothing beyond Exclude and Disabled, which are already set.
				case MembershipRuleType.Owner:
					// already created - no need to do anything
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(dto));
			}
			return admRule;
		}

		private static void FromDto(IAdmBusinessUnitQueryRule admRule, SearchQueryMembershipRuleDto dto)
		{
			// Of the four reference fields, only the query base object has a null branch; it
			// clears the path. The other rule DTOs mark their reference as Required.
			if (dto.BaseObject == null)
			{
				admRule.BaseObjectPath = string.Empty;
			}
			else if (dto.BaseObject is DirectoryObjectReference.TemplateDirectoryObjectReferenceDto redirBase)
			{
				admRule.BaseObjectDnTemplate = redirBase.Template;
			}
			else
			{
				admRule.BaseObjectPath = ((DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)dto.BaseObject)
					.Id.ToAdsPath().ToString();
			}

			// A new Criteria object is filled from the DTO and handed to the rule, replacing
			// whatever criteria it had.
			var crit = new Daldalio.Adaxes.Directory.Criteria.Criteria();
			crit.FromDto(dto.Criteria);
			admRule.SetCriteria(crit);

			admRule.Scope = dto.OneLevel ? ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL : ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
		}

		private static void FromDto(IAdmBusinessUnitContainerRule admRule, ContainerMembershipRuleDto dto)
		{
			// DirectChildOnly true gives ONELEVEL and false gives SUBTREE, which mirrors the ToDto
			// mapping.
			admRule.Scope = dto.DirectChildOnly ? ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL : ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

			if (dto.Container is DirectoryObjectReference.TemplateDirectoryObjectReferenceDto redirCont)
			{
				admRule.ContainerDnTemplate = redirCont.Template;
			}
			else
			{
				admRule.ContainerPath = ((DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)dto.Container)
					.Id.ToAdsPath().ToString();
			}

			// The array is assigned as is, including a null value.
			admRule.ObjectTypes = dto.ObjectTypes;
		}

		private static void FromDto(IAdmBusinessUnitGroupRule admRule, GroupMembershipRuleDto dto)
		{
			if (dto.Group is DirectoryObjectReference.TemplateDirectoryObjectReferenceDto redirGroup)
			{
				admRule.GroupDnTemplate = redirGroup.Template;
			}
			else
			{
				admRule.GroupPath = ((DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)dto.Group)
					.Id.ToAdsPath().ToString();
			}

			admRule.IncludeDirectMembersOnly = dto.DirectMembersOnly;
		}

		private static void FromDto(IAdmBusinessUnitSpecificObjectRule admRule, SpecificObjectMembershipRuleDto dto)
		{
			if (dto.Object is DirectoryObjectReference.TemplateDirectoryObjectReferenceDto redirObj)
			{
				admRule.ObjectDnTemplate = redirObj.Template;
			}
			else
			{
				admRule.ObjectPath = ((DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto)dto.Object)
					.Id.ToAdsPath().ToString();
			}
		}

		/// <summary>
		/// Returns null for a null or empty path. Otherwise it parses the path and builds a key
		/// from it.
		/// </summary>
		private static DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto CreateObjRef(string objectPath)
		{
			if (string.IsNullOrEmpty(objectPath))
			{
				return null;
			}
			return new DirectoryObjectReference.ConcreteDirectoryObjectReferenceDto(DirectoryObjectKey.Create(new AdsPath(objectPath)));
		}
	}
}
