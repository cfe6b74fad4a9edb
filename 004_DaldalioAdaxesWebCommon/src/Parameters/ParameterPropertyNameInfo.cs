using System.Collections.Generic;
using JetBrains.Annotations;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    /// <summary>
    /// Provides information about a parameter of an ActiveDirectory directory object's property name type.
    /// </summary>
    public class ParameterPropertyNameInfo : ParameterInfo
    {
        /// <summary>
        /// Both arrays are stored as given, without copying, so a later change to the caller's
        /// array shows through the properties.
        /// </summary>
        private readonly string[] objectTypes;
        private readonly string[] specificProperties;
        private readonly bool allowEmptyValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterPropertyNameInfo"/> class.
        /// </summary>
        /// <param name="id">Parameter ID.</param>
        public ParameterPropertyNameInfo([NotNull] string id, string name, string displayName, object defaultValue,
            string hint, string helpText, string[] objectTypes, string[] specificProperties, bool allowEmptyValue)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            this.objectTypes = objectTypes;
            this.specificProperties = specificProperties;
            this.allowEmptyValue = allowEmptyValue;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PARAMETERTYPE_PROPERTYNAME; }
        }

        /// <summary>
        /// Gets a list of dedicated schema classes, each property of which may be selected to perform the action on.
        /// </summary>
        public IReadOnlyCollection<string> ObjectTypes
        {
            // A null array passed to the constructor comes back as null, so callers should check
            // before enumerating.
            get { return this.objectTypes; }
        }

        /// <summary>
        /// Gets a list of properties along with their names to which the action should be restricted.
        /// </summary>
        public IReadOnlyCollection<string> SpecificProperties
        {
            // As with ObjectTypes, the array is only wrapped in a read-only interface and can
            // still be cast back and changed.
            get { return this.specificProperties; }
        }

        /// <summary>
        /// Gets a value indicating whether the parameter value may be empty.
        /// </summary>
        public bool AllowEmptyValue
        {
            get { return this.allowEmptyValue; }
        }
    }
}
