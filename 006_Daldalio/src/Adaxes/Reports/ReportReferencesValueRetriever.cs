using System;
using System.Collections;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Reports
{
    /// <summary>
    /// Retrieves the values that value references in a report refer to: names that start with
    /// "param-" are the report's parameters, all other names are properties of the report
    /// recipient.
    /// </summary>
    class ReportReferencesValueRetriever : PropertyValueRetriever
    {
        private readonly IAdmReportArguments arguments;
        private readonly ADM_VALUETARGET_ENUM? valueTarget;

        public ReportReferencesValueRetriever(IAdmReportArguments args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            this.arguments = args;
        }

        /// <summary>
        /// Parameters give their values as text for <paramref name="valueTarget"/>
        /// (<see cref="IAdmReportArguments.GetParameterValue"/>) instead of as stored.
        /// </summary>
        public ReportReferencesValueRetriever(IAdmReportArguments args, ADM_VALUETARGET_ENUM valueTarget)
            : this(args)
        {
            this.valueTarget = valueTarget;
        }

        /// <summary>
        /// Gets the report arguments whose parameters and recipient supply the values.
        /// </summary>
        protected IAdmReportArguments Arguments
        {
            get { return this.arguments; }
        }

        /// <summary>
        /// A parameter without a value, or a property that the recipient does not have (or no
        /// recipient), gives null.
        /// </summary>
        public override object[] GetPropertyValues(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            if (propertyName.StartsWith(ParameterConstants.Prefix, StringComparison.OrdinalIgnoreCase))
            {
                if (this.valueTarget.HasValue)
                {
                    return ToValues(this.arguments.GetParameterValue(propertyName, this.valueTarget.Value));
                }
                return ToValues(this.arguments.GetParameterValueAsIs(propertyName));
            }

            IAdmTop recipient = this.arguments.Recipient;
            if (recipient == null)
            {
                return null;
            }
            return new AdmObjectPropertyValueRetriver(recipient).GetPropertyValues(propertyName);
        }

        /// <summary>
        /// A multi-valued parameter value (an array) gives its items; any other value gives one
        /// value.
        /// </summary>
        private static object[] ToValues(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is object[] values)
            {
                return values;
            }
            if (value is Array array && !(value is byte[]))
            {
                object[] result = new object[array.Length];
                array.CopyTo(result, 0);
                return result;
            }
            return new object[] { value };
        }
    }
}
