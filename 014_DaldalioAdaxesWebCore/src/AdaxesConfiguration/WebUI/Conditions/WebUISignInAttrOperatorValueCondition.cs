/*
 * A sign-in condition that compares a directory attribute against a value using a comparison
 * operator, with a value type and a case-sensitivity flag. All five settings are assigned once in
 * the constructor to readonly fields and exposed through getter-only properties. Its ConditionType
 * is the ADM_WEBUI_COND_TYPE_ATTR_OPERATOR_VALUE value, which the sign-in condition converter maps
 * back to this class.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions
{
    public class WebUISignInAttrOperatorValueCondition : WebUISignInCondition
    {
        private readonly string attributeName;
        private readonly ADM_COMPARISONOPERATOR_ENUM comparisonOperator;
        /// <summary>
        /// Typed as object, so read it together with valueType, which names its directory property
        /// type.
        /// </summary>
        private readonly object value;
        private readonly DirectoryPropertyType valueType;
        private readonly bool caseSensitive;

        /// <summary>
        /// Stores the arguments as given, with no null or consistency checks; id is passed to the
        /// base sign-in condition.
        /// </summary>
        public WebUISignInAttrOperatorValueCondition(
            string id,
            string attributeName,
            ADM_COMPARISONOPERATOR_ENUM comparisonOperator,
            object value,
            DirectoryPropertyType valueType,
            bool caseSensitive)
            : base(id)
        {
            this.attributeName = attributeName;
            this.comparisonOperator = comparisonOperator;
            this.value = value;
            this.valueType = valueType;
            this.caseSensitive = caseSensitive;
        }

        /// <summary>
        /// Fixed per class; this is the value the sign-in condition converter maps back to this
        /// type.
        /// </summary>
        public override ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType
        {
            get
            {
                return ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_COND_TYPE_ATTR_OPERATOR_VALUE;
            }
        }

        public string AttributeName
        {
            get
            {
                return attributeName;
            }
        }

        public ADM_COMPARISONOPERATOR_ENUM ComparisonOperator
        {
            get
            {
                return comparisonOperator;
            }
        }

        public object Value
        {
            get
            {
                return value;
            }
        }

        public DirectoryPropertyType ValueType
        {
            get
            {
                return valueType;
            }
        }

        public bool CaseSensitive
        {
            get
            {
                return caseSensitive;
            }
        }
    }
}
