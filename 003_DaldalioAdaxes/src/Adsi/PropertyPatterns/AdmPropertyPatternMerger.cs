/*
 * Combines the items of several property patterns into one item per property name. Each Add call
 * walks a pattern's items and sends each one to a per-property merger, created the first time a
 * name is seen. GetResult then asks every merger for its merged item and for the patterns that
 * actually changed it. Merging depends on order: for hints, info modes and constraints the first
 * pattern to supply a value wins, while a conflicting default value clears the default for good.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {
	
	[Guid("8AD4A849-717D-438C-8531-72156C4A0779")]
	[ComVisible(true)]
	[ProgId("Adaxes.AdmPropertyPatternMerger")]
	public class AdmPropertyPatternMerger : IAdmPropertyPatternMerger {

		/// <summary>
		/// Base for per-property mergers. It fixes the property name from the first item and keeps
		/// the list of contributing patterns, which subclasses fill and hand out in their result.
		/// </summary>
		private abstract class PropertyPatternItemMerger {

			private readonly string propertyName;
			private readonly List<IAdmPropertyPatternInfo> usedPropertyPatterns;

			protected PropertyPatternItemMerger(IAdmPropertyPatternItemInfo firstItem) {
				propertyName = firstItem.PropertyName;
				usedPropertyPatterns = new List<IAdmPropertyPatternInfo>();
			}

			protected string PropertyName {
				get { return propertyName; }
			}

			protected List<IAdmPropertyPatternInfo> UsedPropertyPatterns {
				get { return usedPropertyPatterns; }
			}

			public abstract void MergeWith(IAdmPropertyPatternItemInfo item, IAdmPropertyPatternInfo propertyPattern);

			public abstract IAdmPropertyPatternItemMergeResult GetResult();
		}

		private class DefaultPropertyPatternItemMerger : PropertyPatternItemMerger {

			/// <summary>
			/// Set once two patterns give different default values. After that no later default is
			/// taken, so the result has no default even if later patterns agree with one of the
			/// earlier values.
			/// </summary>
			private bool isDefaultValueReset;
			private object defaultValue;
			private bool generateDefaultValueDuringCreating;
			private bool generateDefaultValueDuringEditing;
			private bool isPropertyRequired;
			private readonly Dictionary<ADM_PROPERTYCONSTRAINTTYPE_ENUM, IAdmPropertyPatternConstraintInfo> constraints;
			private string hint;
			private ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode;
			private string customHelpText;

			/// <summary>
			/// Decided by the first item only. A later item of another kind is merged without
			/// domain options, and the type of the result follows this flag.
			/// </summary>
			private readonly bool isUsernameItem;
			private string[] usernameDomainOptions;

			/// <summary>
			/// The first item goes through the same merge path as later ones, so the first pattern
			/// is listed as used only if it supplies something.
			/// </summary>
			public DefaultPropertyPatternItemMerger(IAdmPropertyPatternItemInfo firstItem, IAdmPropertyPatternInfo firstPropertyPattern) : base(firstItem) {
				isUsernameItem = firstItem is IAdmUsernamePropertyPatternItemInfo;
				constraints = new Dictionary<ADM_PROPERTYCONSTRAINTTYPE_ENUM, IAdmPropertyPatternConstraintInfo>();
				MergeWithCore(firstItem, firstPropertyPattern);
			}

			public override void MergeWith(IAdmPropertyPatternItemInfo item, IAdmPropertyPatternInfo propertyPattern) {
				MergeWithCore(item, propertyPattern);
			}

			/// <summary>
			/// Constraints come out in dictionary enumeration order, one per constraint type.
			/// </summary>
			public override IAdmPropertyPatternItemMergeResult GetResult() {
				List<IAdmPropertyPatternConstraintInfo> constraintsList = new List<IAdmPropertyPatternConstraintInfo>(constraints.Count);
				foreach (KeyValuePair<ADM_PROPERTYCONSTRAINTTYPE_ENUM, IAdmPropertyPatternConstraintInfo> constraintRef in constraints) {
					constraintsList.Add(constraintRef.Value);
				}

				AdmPropertyPatternItemInfo mergedItem;
				if (isUsernameItem) {
					mergedItem = new AdmUsernamePropertyPatternItemInfo(
						PropertyName, defaultValue, generateDefaultValueDuringCreating, generateDefaultValueDuringEditing,
						isPropertyRequired, constraintsList.ToArray(), hint,
						propertyInfoMode, customHelpText, usernameDomainOptions);
				}
				else {
					mergedItem = new AdmPropertyPatternItemInfo(
						PropertyName, defaultValue, generateDefaultValueDuringCreating, generateDefaultValueDuringEditing,
						isPropertyRequired, constraintsList.ToArray(), hint,
						propertyInfoMode, customHelpText);
				}

				return new AdmPropertyPatternItemMergeResult(mergedItem, UsedPropertyPatterns.ToArray());
			}

			/// <summary>
			/// Each merge step runs whatever the others did, and the pattern is recorded once if
			/// any step took something from it. For example, an item that only repeats an
			/// already-taken hint and already-known constraint types adds nothing and is left out.
			/// An item marked required always counts, even when the merged item is already
			/// required.
			/// </summary>
			private void MergeWithCore(IAdmPropertyPatternItemInfo item, IAdmPropertyPatternInfo propertyPattern) {
				bool used = false;

				object defaultValue = GetDefaultValue(item);
				if (defaultValue != null) {
					MergeDefaultValue(defaultValue, item.GenerateDefaultValueDuringCreating, item.GenerateDefaultValueDuringEditing);
					used = true;
				}

				if (item.IsPropertyRequired) {
					isPropertyRequired = true;
					used = true;
				}

				if (MergeHintHelp(item)) {
					used = true;
				}

				if (MergeConstraints(item.GetConstraints())) {
					used = true;
				}

				if (isUsernameItem) {
					AdmUsernamePropertyPatternItemInfo itemInfo = item as AdmUsernamePropertyPatternItemInfo;
					if (itemInfo != null && MergeUsernameDomains(itemInfo.RawDomainOptions)) {
						used = true;
					}
				}

				if (used) {
					UsedPropertyPatterns.Add(propertyPattern);
				}
			}

			/// <summary>
			/// A COMException from the getter and a null value both end up as "no default".
			/// </summary>
			private static object GetDefaultValue(IAdmPropertyPatternItemInfo itemInfo) {
				try {
					return itemInfo.DefaultValue;
				}
				catch (COMException) {
					return null;
				}
			}

			/// <summary>
			/// Example with defaults "A", "A", "B" from three patterns in turn. The first sets A.
			/// The second matches, so the generate flags are ORed. The third differs, so the
			/// default and both flags are cleared and the reset flag blocks any later default.
			/// </summary>
			private void MergeDefaultValue(object newDefaultValue, bool newGenerateDefaultValueDuringCreating, bool newGenerateDefaultValueDuringEditing) {
				if (isDefaultValueReset) {
					return;
				}

				if (defaultValue == null) {
					defaultValue = newDefaultValue;
					generateDefaultValueDuringCreating = newGenerateDefaultValueDuringCreating;
					generateDefaultValueDuringEditing = newGenerateDefaultValueDuringEditing;
				}
				else {
					// The comparer comes from the ADS type of the value already stored, so the new
					// value is judged by the equality rules of the first value's type.
					AdsType defaultValueType = AdsType.GetAdsType(defaultValue);
					if (!defaultValueType.EqualityComparer.Equals(defaultValue, newDefaultValue)) {
						defaultValue = null;
						generateDefaultValueDuringCreating = false;
						generateDefaultValueDuringEditing = false;
						isDefaultValueReset = true;
					}
					else {
						generateDefaultValueDuringCreating = generateDefaultValueDuringCreating || newGenerateDefaultValueDuringCreating;
						generateDefaultValueDuringEditing = generateDefaultValueDuringEditing || newGenerateDefaultValueDuringEditing;
					}
				}
			}

			/// <summary>
			/// The hint and the info mode are taken separately, each from the first item that has a
			/// non-empty hint or a mode other than none. Custom help text is copied only when the
			/// mode taken is help.
			/// </summary>
			private bool MergeHintHelp(IAdmPropertyPatternItemInfo itemInfo) {
				bool used = false;
				if (String.IsNullOrEmpty(hint) && !String.IsNullOrEmpty(itemInfo.Hint)) {
					hint = itemInfo.Hint;
					used = true;
				}
				if (propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE
						&& itemInfo.PropertyInfoMode != ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_NONE) {
					propertyInfoMode = itemInfo.PropertyInfoMode;
					if (propertyInfoMode == ADM_PROPERTYPATTERNINFOMODE_ENUM.ADM_PROPERTYPATTERNINFOMODE_HELP) {
						customHelpText = itemInfo.CustomHelpText;
					}
					used = true;
				}
				return used;
			}

			/// <summary>
			/// The stored options change only when MergeDomainOptions returns true. That same
			/// result decides whether the pattern counts as used.
			/// </summary>
			private bool MergeUsernameDomains(string[] domainOptions) {
				string[] mergedDomainOptions;
				if (!AdmUsernamePropertyPatternItemInfo.MergeDomainOptions(usernameDomainOptions, domainOptions, out mergedDomainOptions)) {
					return false;
				}

				usernameDomainOptions = mergedDomainOptions;
				return true;
			}

			/// <summary>
			/// Keeps the first constraint seen for each constraint type and ignores later ones of
			/// that type, even if their settings differ. Returns true if any new type was added.
			/// </summary>
			private bool MergeConstraints(IAdmPropertyPatternConstraintInfo[] newConstraints) {
				bool used = false;

				foreach (IAdmPropertyPatternConstraintInfo constraintInfo in newConstraints) {
					ADM_PROPERTYCONSTRAINTTYPE_ENUM constraintType = constraintInfo.Type;
					if (!constraints.ContainsKey(constraintType)) {
						constraints.Add(constraintType, constraintInfo);
						used = true;
					}
				}

				return used;
			}
		}

		/// <summary>
		/// Maps each property name to its merger using an ordinal, case-insensitive comparison, so
		/// items named mail and Mail are merged together.
		/// </summary>
		private Dictionary<string, PropertyPatternItemMerger> itemsMap;

		public AdmPropertyPatternMerger() {
			itemsMap = new Dictionary<string, PropertyPatternItemMerger>(StringComparer.OrdinalIgnoreCase);
		}


		#region IAdmPropertyPatternMerger Members

		/// <summary>
		/// Can be called any number of times; each call merges into the existing state. Two items
		/// with the same name in one pattern are merged as if they came from separate patterns.
		/// That pattern can then appear twice in the used list.
		/// </summary>
		public void Add(IAdmPropertyPatternInfo propertyPatternArg) {
			if (propertyPatternArg == null) {
				throw new ArgumentNullException("propertyPatternArg");
			}

			foreach (IAdmPropertyPatternItemInfo itemArg in propertyPatternArg.Items) {
				PropertyPatternItemMerger itemMerger;
				if (!itemsMap.TryGetValue(itemArg.PropertyName, out itemMerger)) {
					itemMerger = new DefaultPropertyPatternItemMerger(itemArg, propertyPatternArg);
					itemsMap.Add(itemArg.PropertyName, itemMerger);
				}
				else {
					itemMerger.MergeWith(itemArg, propertyPatternArg);
				}
			}
		}

		/// <summary>
		/// Gives one result per distinct property name, in dictionary enumeration order. Calling it
		/// again rebuilds the results from the current state without clearing it.
		/// </summary>
		public IAdmPropertyPatternItemMergeResult[] GetResult() {
			List<IAdmPropertyPatternItemMergeResult> result = new List<IAdmPropertyPatternItemMergeResult>(itemsMap.Count);
			foreach (KeyValuePair<string, PropertyPatternItemMerger> itemRef in itemsMap) {
				result.Add(itemRef.Value.GetResult());
			}
			return result.ToArray();
		}

		#endregion
	}
}
