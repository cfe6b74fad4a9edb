/*
 * Checks a value against a constraint's list of values, where the list is either the allowed set
 * or the denied set, as AreValuesDenied says. On the server the input text is converted to the
 * property's type and compared with each listed value using that type's equality comparer. For the
 * client script, the same list is sent as strings produced by the converter for this property.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Security.Permissions;
    using System.Web;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.ManageDirectory;

    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    public class ValueRangeConstraintValidator : BaseConstraintValidator
    {
        private readonly ReadOnlyCollection<object> values;
        private readonly bool areValuesDenied;

        public ValueRangeConstraintValidator(
            ValueRangeConstraintInfo constraint, string propertyName, NtdsSyntax propertySyntax)
            : base(constraint, propertyName, propertySyntax)
        {
            if (constraint == null)
                throw new ArgumentNullException("constraint");

            this.values = constraint.Values;
            this.areValuesDenied = constraint.AreValuesDenied;
        }

        protected override string ClientScriptValidationFunction
        {
            get
            {
                return "Daldalio.Adaxes.ValueRangeConstraintValidator._validate";
            }
        }

        protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
        {
            if (initParameters == null)
                throw new ArgumentNullException("initParameters");

            base.AddClientScriptParameters(initParameters);
            PropertyValueConverter converter = PropertyValueConverter.GetConverter(this.PropertyName, this.PropertySyntax);
            List<string> valuesAsStrings = new List<string>(this.values.Count);
            foreach (object value in this.values)
            {
                // Each allowed or denied value is turned into text with the converter chosen by
                // property name and syntax, so the client script can compare strings.
                string valueAsString = converter.ConvertToString(value);
                valuesAsStrings.Add(valueAsString);
            }

            initParameters.Add("values", valuesAsStrings);
            initParameters.Add("arevaluesdenied", areValuesDenied);
        }

        protected override bool EvaluateIsValid()
        {
            string value = GetControlValidationValue(this.ControlToValidate);
            // An empty input passes. Another validator must enforce whether a value is required.
            if (String.IsNullOrEmpty(value))
                return true;

            // An empty list gives an empty deny list or an empty allow list. With a deny list
            // every value is valid, and with an allow list none is.
            if (this.values.Count == 0)
                return areValuesDenied;
            
            PropertyValueConverter converter = PropertyValueConverter.GetConverter(
                this.PropertyName, this.PropertySyntax);

            object convertedValue = converter.ConvertFromOtherAdsType(value);
            
            AdsType type = AdsType.GetAdsType(this.PropertyType);
            foreach (object otherValue in this.values)
            {
                // The first match decides the result: valid for an allow list, invalid for a deny
                // list. If no value matches, the result after the loop is the opposite.
                if (type.EqualityComparer.Equals(convertedValue, otherValue))
                    return !areValuesDenied;
            }

            return areValuesDenied;
        }
    }
}
