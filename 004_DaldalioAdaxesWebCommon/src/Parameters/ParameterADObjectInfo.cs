/*
 * Describes a parameter whose value is a directory object. It carries the object-picker settings,
 * whether an empty value is accepted and a list of predefined objects. Its Type always reports
 * ADM_PT_AD_OBJECT, and all values are fixed at construction and exposed read-only.
 */
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Web.Common.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Parameters
{
    public class ParameterADObjectInfo : ParameterInfo
    {
        /// <summary>
        /// Stored as passed with no null check, so SelectObjectParameters may return null.
        /// </summary>
        private SelectObjectParameters selectObjectParameters;
        private bool allowEmptyValue;
        private PredefinedDirectoryObject[] predefinedObjects;

        public ParameterADObjectInfo(
            string id,
            string name,
            string displayName,
            object defaultValue,
            string hint,
            string helpText,
            SelectObjectParameters selectObjectParameters,
            bool allowEmptyValue,
            PredefinedDirectoryObject[] predefinedObjects)
            : base(id, name, displayName, defaultValue, hint, helpText)
        {
            this.selectObjectParameters = selectObjectParameters;
            this.allowEmptyValue = allowEmptyValue;
            // A null list becomes an empty array, so PredefinedObjects never returns null and
            // callers can enumerate it without a check.
            this.predefinedObjects = predefinedObjects ?? new PredefinedDirectoryObject[0];
        }

        public override ADM_PARAMETERTYPE_ENUM Type
        {
            get { return ADM_PARAMETERTYPE_ENUM.ADM_PT_AD_OBJECT; }
        }

        public SelectObjectParameters SelectObjectParameters
        {
            get { return selectObjectParameters; }
        }

        public bool AllowEmptyValue
        {
            get { return allowEmptyValue; }
        }

        public IReadOnlyList<PredefinedDirectoryObject> PredefinedObjects
        {
            get { return predefinedObjects; }
        }
    }
}
