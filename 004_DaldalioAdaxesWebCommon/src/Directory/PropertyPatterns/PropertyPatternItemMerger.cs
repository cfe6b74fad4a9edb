/*
 * Combines the settings that several property patterns give for one property into a single item.
 * The constructor seeds the working item from the first pattern, each Merge call folds in another
 * pattern, and GetResult returns a copy whose default value is wrapped by the value-references
 * factory. Merging is conservative: per-field flags record whether all patterns so far agreed.
 * Once the default value, the required flag or a constraint type disagrees, it is cleared and
 * stays cleared for every later merge. The factory sets ObjectType after construction, and only
 * GetResult reads it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Directory.ValueReferences;

namespace Daldalio.Adaxes.Web.Common.Directory.PropertyPatterns
{
	///<summary>Adaxes property pattern item merger.</summary>
	public class PropertyPatternItemMerger : IPropertyPatternItemMerger
	{
		///<summary>Initializes a new instance of the <see cref="PropertyPatternItemMerger"/> class.</summary>
		///<param name="propertyPatterInfo">The property patter info holder.</param>
		///<param name="propertyPatternDisplayName">The property pattern display name.</param>
		///<param name="creatingNewObject">Indicates whether property pattern items are merged for new object or for editing.</param>
		///<param name="propertyValueWithValueReferencesFactory">The factory that creates property values with value references.</param>
		///<param name="propertyValueConverter">The directory property value converter object.</param>
		public PropertyPatternItemMerger(IAdmPropertyPatternItemInfo propertyPatterInfo, string propertyPatternDisplayName,
			bool creatingNewObject, IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory,
			IDirectoryPropertyValueConverter propertyValueConverter)
		{
			if (propertyPatterInfo == null)
			{
				throw new ArgumentNullException("propertyPatterInfo");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");
			if (propertyValueWithValueReferencesFactory == null)
			{
				throw new ArgumentNullException("propertyValueWithValueReferencesFactory");
			}
			if (propertyValueConverter == null)
			{
				throw new ArgumentNullException("propertyValueConverter");
			}

			this.propertyName = propertyPatterInfo.PropertyName;

			this.propertyValueWithValueReferencesFactory = propertyValueWithValueReferencesFactory;
			this.propertyValueConverter = propertyValueConverter;
			this.creatingNewObject = creatingNewObject;
			this.item = new PropertyPatternItem(propertyPatternDisplayName);
			// GetDefaultValue reads creatingNewObject and propertyValueConverter, so both
			// assignments above must come first. The value stays in raw form until GetResult
			// converts it.
			item.DefaultValue = GetDefaultValue(propertyPatterInfo);
			item.IsPropertyRequired = propertyPatterInfo.IsPropertyRequired;

			// This cast throws InvalidCastException when the info object lacks the second
			// interface. MergeHintHelp makes the same cast.
			IAdmPropertyPatternItemInfo2 itemInfo = (IAdmPropertyPatternItemInfo2) propertyPatterInfo;
			item.Hint = itemInfo.Hint;
			item.PropertyInfoMode = itemInfo.PropertyInfoMode;
			// Custom help text is taken only in HELP (custom help text) mode; in other modes it stays null.
			if (item.PropertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP)
			{
				item.CustomHelpText = itemInfo.CustomHelpText;
			}

			// Records which constraint types the first pattern has; these become the starting
			// flags for MergeConstraints. CreateConstraintInfo needs propertyName and the
			// converter, which are set above.
			SetConstraints(GetConstraintsList(propertyPatterInfo));
		}


		///<summary>Merges the property pattern info.</summary>
		///<param name="propertyPatterInfo">The property pattern info holder object.</param>
		///<param name="propertyPatternDisplayName">The property pattern display name.</param>
		///<exception cref="System.ArgumentNullException">The <paramref name="propertyPatterInfo"/> is null.</exception>
		///<exception cref="System.ArgumentException">The <paramref name="propertyPatternDisplayName"/> is null or empty.</exception>
		public void Merge(IAdmPropertyPatternItemInfo propertyPatterInfo, string propertyPatternDisplayName)
		{
			if (propertyPatterInfo == null)
			{
				throw new ArgumentNullException("propertyPatterInfo");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(propertyPatternDisplayName, "propertyPatternDisplayName");

			// Every merged pattern adds its display name, even when none of its settings survive
			// the merge.
			item.PropertyPatternDisplayNames.Add(propertyPatternDisplayName);

			MergeDefaultValue(GetDefaultValue(propertyPatterInfo));
			MergeIsPropertyRequired(propertyPatterInfo.IsPropertyRequired);
			MergeHintHelp(propertyPatterInfo);

			MergeConstraints(GetConstraintsList(propertyPatterInfo));
		}

		/// <summary>
		/// Gets the result of merging.
		/// </summary>
		/// <returns>The <see cref="PropertyPatternItem"/> object.</returns>
		public PropertyPatternItem GetResult()
		{
			// A null default skips the factory. Otherwise the factory gets propertyName and
			// objectType, so ObjectType must be set before this call.
			object convertedDefaultValue = null;
			if (item.DefaultValue != null)
			{
				convertedDefaultValue = propertyValueWithValueReferencesFactory.Create(item.DefaultValue, propertyName, objectType);
			}

			// A new item is built on each call, and its constructor copies the name and constraint
			// lists, so later Merge calls do not change a result already returned.
			return new PropertyPatternItem(item.PropertyPatternDisplayNames,
				item.IsPropertyRequired, convertedDefaultValue, item.Constraints, item.Hint, item.PropertyInfoMode, item.CustomHelpText);
		}


		#region Internal

		private object GetDefaultValue(IAdmPropertyPatternItemInfo itemInfo)
		{
			// Which flag counts depends on creatingNewObject. For example, when editing, a pattern
			// that generates defaults only during creation yields null.
			if ((creatingNewObject && itemInfo.GenerateDefaultValueDuringCreating)
				|| (!creatingNewObject && itemInfo.GenerateDefaultValueDuringEditing))
			{
				object theDefaultValue = null;
				// A COMException while reading the value is treated as having no default.
				try
				{
					theDefaultValue = itemInfo.DefaultValue;
				}
				catch (COMException)
				{
				}
				if (theDefaultValue == null)
				{
					return null;
				}

				// Plain strings are used as they are, except userParameters, which goes through
				// the converter even when it is a string.
				if (theDefaultValue is string && !StringComparer.OrdinalIgnoreCase.Equals(itemInfo.PropertyName, "userParameters"))
				{
					return theDefaultValue;
				}

				return ConvertDefaultValueFromAdsi(itemInfo.PropertyName, theDefaultValue, this.propertyValueConverter);
			}
			return null;
		}

		private static object ConvertDefaultValueFromAdsi(string propertyName, object defaultValue, IDirectoryPropertyValueConverter propertyValueConverter)
		{
			// unicodePwd byte arrays are decoded here; any other value type for unicodePwd falls
			// through to the converter.
			if (StringComparer.OrdinalIgnoreCase.Equals("unicodePwd", propertyName))
			{
				byte[] byteValue = defaultValue as byte[];
				if (byteValue != null)
				{
					return ConvertPasswordFromUnicodePwd(byteValue);
				}
			}

			return propertyValueConverter.FromAdsiValue(propertyName, ADSTYPEENUM.ADSTYPE_UNKNOWN, defaultValue);
		}

		private static string ConvertPasswordFromUnicodePwd(byte[] value)
		{
			// The bytes are read as UTF-16 and the first and last characters are cut off, because
			// unicodePwd holds the password wrapped in quotation marks. For example, a quote, then
			// abc, then a quote gives abc. Text shorter than two characters makes Substring throw
			// ArgumentOutOfRangeException.
			string unicodePwd = Encoding.Unicode.GetString(value);
			return unicodePwd.Substring(1, unicodePwd.Length - 2);
		}

		private List<PropertyPatternConstraintInfo> GetConstraintsList(IAdmPropertyPatternItemInfo itemInfo)
		{
			// A null array from GetConstraints yields an empty list, so callers can test Count
			// without a null check.
			IAdmPropertyPatternConstraintInfo[] constraints = itemInfo.GetConstraints();
			List<PropertyPatternConstraintInfo> constraintList;
			if (constraints != null)
			{
				constraintList = new List<PropertyPatternConstraintInfo>(constraints.Length);
				foreach (IAdmPropertyPatternConstraintInfo constraint in constraints)
				{
					PropertyPatternConstraintInfo constraintInfo = CreateConstraintInfo(constraint);
					constraintList.Add(constraintInfo);
				}
			}
			else
			{
				constraintList = null;
			}

			if (constraintList != null)
			{
				return new List<PropertyPatternConstraintInfo>(constraintList);
			}
			return new List<PropertyPatternConstraintInfo>(new PropertyPatternConstraintInfo[0]);
		}

		private PropertyPatternConstraintInfo CreateConstraintInfo(IAdmPropertyPatternConstraintInfo constraintInfo)
		{
			if (constraintInfo == null)
			{
				throw new ArgumentNullException("constraintInfo");
			}
			// The value range wrapper also gets propertyName and the converter. Any type not
			// listed throws ArgumentOutOfRangeException, which leaves the constructor or Merge.
			switch (constraintInfo.Type)
			{
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP:
					return new RegexpConstraintInfo((IAdmRegexpConstraintInfo) constraintInfo);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH:
					return new ValueLengthConstraintInfo((IAdmValueLengthConstraintInfo)constraintInfo);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE:
					return new ValueRangeConstraintInfo(propertyName, (IAdmValueRangeConstraintInfo)constraintInfo, propertyValueConverter);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE:
					return new StringValueConstraintInfo((IAdmStringValueConstraintInfo) constraintInfo);
				default:
					throw new ArgumentOutOfRangeException("constraintInfo");
			}
		}

		private void SetConstraints(List<PropertyPatternConstraintInfo> newConstraints)
		{
			foreach (PropertyPatternConstraintInfo newConstraint in newConstraints)
			{
				item.Constraints.Add(newConstraint);
			}

			// With no constraints the flags keep their initial true, so a later pattern's
			// constraint of any of the three types is adopted. Otherwise each flag is true only
			// for the types this pattern has.
			if (newConstraints.Count == 0)
			{
				return;
			}

			this.similarValueRangeConstraint = GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE) != null;
			this.similarValueLengthConstraint = GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH) != null;
			this.similarStringConstraint = GetConstraintByType(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE) != null;
		}

		/// <summary>
		/// Returns the first constraint of the type, or null; further constraints of the same type
		/// are ignored.
		/// </summary>
		private static PropertyPatternConstraintInfo GetConstraintByType(IList<PropertyPatternConstraintInfo> constraintList, ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType)
		{
			foreach (PropertyPatternConstraintInfo propertyPatternConstraintInfo in constraintList)
			{
				if (propertyPatternConstraintInfo.ConstraintType == constraintType)
				{
					return propertyPatternConstraintInfo;
				}
			}
			return null;
		}


		private void MergeDefaultValue(object newDefaultValue)
		{
			// Once cleared, the default is never restored, and a pattern with no default also
			// clears it. For example, defaults A, A, B, A end with no default.
			if (!similarDefaultValue)
			{
				return;
			}

			if (item.DefaultValue != null
				&& newDefaultValue != null)
			{
				if (!AreDefaultValuesEqual(item.DefaultValue, newDefaultValue))
				{
					item.DefaultValue = null;
					similarDefaultValue = false;
				}
			}
			else
			{
				item.DefaultValue = null;
				similarDefaultValue = false;
			}
		}

		private void MergeIsPropertyRequired(bool newIsPropertyRequired)
		{
			// Disagreement makes the result not required and freezes it. For example, true, true,
			// false, true ends as false.
			if (similarIsPropertyRequired && item.IsPropertyRequired != newIsPropertyRequired)
			{
				item.IsPropertyRequired = false;
				similarIsPropertyRequired = false;
			}
		}

		private void MergeHintHelp(IAdmPropertyPatternItemInfo itemInfo)
		{
			IAdmPropertyPatternItemInfo2 itemInfo2 = (IAdmPropertyPatternItemInfo2) itemInfo;
			// The first non-empty hint is kept; later hints only fill it while it is still null or
			// empty.
			if (string.IsNullOrEmpty(item.Hint))
			{
				item.Hint = itemInfo2.Hint;
			}

			ADM_PROPERTYPATTERNINFOMODE_ENUM newHelpType = itemInfo2.PropertyInfoMode;
			// Only NONE can be replaced, so the first non-NONE mode met is kept from then on.
			if (item.PropertyInfoMode != newHelpType
				&& item.PropertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE)
			{
				item.PropertyInfoMode = newHelpType;
			}
			// While the kept mode is HELP, an empty help text is filled from the next pattern that
			// has one, even if that pattern's own mode differs.
			if (item.PropertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP
				&& string.IsNullOrEmpty(item.CustomHelpText))
			{
				item.CustomHelpText = itemInfo2.CustomHelpText;
			}
		}

		private void MergeConstraints(List<PropertyPatternConstraintInfo> newConstraints)
		{
			// A pattern with no constraints leaves the merged constraints and the flags untouched.
			if (newConstraints.Count == 0)
			{
				return;
			}

			// Only these three types are merged. REGEXP constraints from the first pattern remain
			// in the item, and REGEXP constraints of later patterns are not added.
			MergeConstraint(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUERANGE, ref this.similarValueRangeConstraint);
			MergeConstraint(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_VALUELENGTH, ref this.similarValueLengthConstraint);
			MergeConstraint(newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_STRINGVALUE, ref this.similarStringConstraint);
		}

		private void MergeConstraint(List<PropertyPatternConstraintInfo> newConstraints, ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType, ref bool isSimilar)
		{
			PropertyPatternConstraintInfo constraintInfo = GetConstraintByType(item.Constraints, constraintType);
			PropertyPatternConstraintInfo newConstraintInfo = GetConstraintByType(newConstraints, constraintType);

			// The type stays consistent if the item lacks it and the new pattern has it, or if
			// both have it and IsSimilar agrees. A pattern lacking the type ends it.
			if (isSimilar)
			{
				isSimilar = false;
				if (constraintInfo == null && newConstraintInfo != null)
				{
					isSimilar = true;
				}
				else if (constraintInfo != null && newConstraintInfo != null
					&& constraintInfo.IsSimilar(newConstraintInfo))
				{
					isSimilar = true;
				}
			}

			// The old constraint of this type is removed, and the new one is added only while the
			// type is consistent, so the latest similar constraint replaces the earlier one. When
			// there is no old one, Remove finds nothing. For example, with similar ranges R1 then
			// R2, R2 is kept; a third pattern with only a length constraint then removes R2 for
			// good.
			item.Constraints.Remove(constraintInfo);
			if (isSimilar)
			{
				item.Constraints.Add(newConstraintInfo);
			}
		}

		private bool AreDefaultValuesEqual(object value1, object value2)
		{
			if (value1 == null || value2 == null)
			{
				return value1 == value2;
			}
			// Values of different runtime types never match, for example an int 5 and a long 5.
			if (value1.GetType() != value2.GetType())
			{
				return false;
			}
			byte[] byteValue1 = value1 as byte[];
			byte[] byteValue2 = value2 as byte[];
			// Byte arrays compare by content and strings by case-sensitive ordinal comparison, so
			// abc and ABC differ. Anything else uses object.Equals.
			if (byteValue1 != null && byteValue2 != null)
			{
				return ByteArrayComparer.Default.Equals(byteValue1, byteValue2);
			}
			string strValue1 = value1 as string;
			string strValue2 = value2 as string;
			if (strValue1 != null && strValue2 != null)
			{
				return StringComparer.Ordinal.Equals(value1, value2);
			}
			return object.Equals(value1, value2);
		}

		#endregion


		/// <summary>
		/// Set after construction by the factory that creates this merger; only GetResult reads it.
		/// </summary>
		public string ObjectType
		{
			get { return objectType; }
			set { objectType = value; }
		}


		/// <summary>
		/// The working item, seeded by the constructor and changed by each Merge; GetResult never
		/// hands it out directly.
		/// </summary>
		private PropertyPatternItem item;

		/// <summary>
		/// Each flag is true while every pattern merged so far agreed on that field or constraint
		/// type; once false it stays false.
		/// </summary>
		private bool similarIsPropertyRequired = true;

		private bool similarStringConstraint = true;
		private bool similarValueLengthConstraint = true;
		private bool similarValueRangeConstraint = true;

		private bool similarDefaultValue = true;

        private IPropertyValueWithValueReferencesFactory propertyValueWithValueReferencesFactory;

		private bool creatingNewObject;
		private string objectType;
		private string propertyName;

		private IDirectoryPropertyValueConverter propertyValueConverter;
	}
}
