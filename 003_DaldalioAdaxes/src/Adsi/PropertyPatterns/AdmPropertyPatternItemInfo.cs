/*
 * Stores one property's settings within a pattern: a default value and when to generate it,
 * whether the property is required, its constraints, hint, info mode and custom help text. Fields
 * are set once in the constructor and only read afterwards. The merger builds new instances of
 * this type from the combined settings of several patterns.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Adsi.PropertyPatterns {
	[Serializable]
	internal class AdmPropertyPatternItemInfo : IAdmPropertyPatternItemInfo {

		private string propertyName;
		private object defaultValue;
		private bool generateDefaultValueDuringCreating;
		private bool generateDefaultValueDuringEditing;
		private bool isPropertyRequired;
		private IAdmPropertyPatternConstraintInfo[] constraints;
		private string hint;
		private ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode;
		private string customHelpText;

		public AdmPropertyPatternItemInfo(string propertyName, object defaultValue, bool generateDefaultValueDuringCreating, bool generateDefaultValueDuringEditing,
				bool isPropertyRequired, IAdmPropertyPatternConstraintInfo[] constraints, string hint, ADM_PROPERTYPATTERNINFOMODE_ENUM propertyInfoMode, string customHelpText) {
			this.propertyName = propertyName;
			this.defaultValue = defaultValue;
			this.generateDefaultValueDuringCreating = generateDefaultValueDuringCreating;
			this.generateDefaultValueDuringEditing = generateDefaultValueDuringEditing;
			this.isPropertyRequired = isPropertyRequired;
			this.constraints = constraints;
			this.hint = hint;
			this.propertyInfoMode = propertyInfoMode;
			this.customHelpText = customHelpText;
		}

		public string PropertyName {
			get { return propertyName; }
		}

		public object DefaultValue {
			get {
				// A null default is reported by throwing a not-in-cache error for
				// adm-PropertyDefaultValue rather than by returning null. The merger's
				// GetDefaultValue turns a COMException from this getter into "no default".
				if (defaultValue == null) {
					throw new PropertyNotInCacheExceptionBuilder("adm-PropertyDefaultValue").CreateException();
				}
				else {
					return defaultValue;
				}
			}
		}

		public bool GenerateDefaultValueDuringCreating {
			get { return generateDefaultValueDuringCreating; }
		}

		public bool GenerateDefaultValueDuringEditing {
			get { return generateDefaultValueDuringEditing; }
		}

		public bool IsPropertyRequired {
			get { return isPropertyRequired; }
		}

		public string Hint {
			get { return hint; }
		}

		public ADM_PROPERTYPATTERNINFOMODE_ENUM PropertyInfoMode {
			get { return propertyInfoMode; }
		}

		public string CustomHelpText {
			get { return customHelpText; }
		}

		/// <summary>
		/// Returns the stored array, not a copy. The merger walks it with foreach, so a null array
		/// would make that loop throw.
		/// </summary>
		public IAdmPropertyPatternConstraintInfo[] GetConstraints() {
			return constraints;
		}
	}
}
