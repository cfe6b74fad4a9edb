/*
 * Reads attribute names of the form "ADAXESPARAMID:<guid>;x-adaxesparameter[;type]". It tells
 * whether a name is such a parameter, extracts the id part, and chooses a value syntax from a type
 * option such as x-dn or x-int. AdaxesParameterSyntaxDetector exposes ExtractSyntax through
 * IPropertySyntaxDetector. The option checks are case-insensitive substring searches over the
 * whole name, not exact matches of the semicolon-separated parts.
 */
using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.Schema.Syntaxes;

namespace Daldalio.Adaxes.Utils
{
    public static class AdaxesParameterAttributeOptions
    {
        #region variables

        private const string attributeOptionParameter = "x-adaxesparameter";
        private const string attributeOptionTypeText = "x-text";
        private const string attributeOptionTypeBin = "x-binary";
        private const string attributeOptionTypeBool = "x-bool";
        private const string attributeOptionTypeInt = "x-int";
        private const string attributeOptionTypeDn = "x-dn";
        private const string attributeOptionTypeDate = "x-date";
        private const string attributeOptionTypeTimestamp = "x-timestamp";

        #endregion

        #region methods

        /// <summary>
        /// The prefix must match exactly, including case, while the option may appear anywhere in
        /// any case, so "adaxesparamid:...;x-adaxesparameter" returns false.
        /// </summary>
        public static bool IsAdaxesParameter(string ldapAttributeName)
        {
            if (String.IsNullOrEmpty(ldapAttributeName))
            {
                return false;
            }
            // "ADAXESPARAMID:0d89e046-c47d-449c-b4b2-71c9c1b8c00f;x-adaxesparameter"
            // "ADAXESPARAMID:8704e610-8c27-41f0-b9f5-7c0fe930ffe2;x-adaxesparameter;x-dn"
            return (ldapAttributeName.StartsWith("ADAXESPARAMID:", StringComparison.Ordinal)) &&
                   (ldapAttributeName.IndexOf(AdaxesParameterAttributeOptions.attributeOptionParameter, StringComparison.OrdinalIgnoreCase) >= 0);
        }


        public static string ExtractParameterId(string ldapAttributeName)
        {
            // Null and empty input are returned as they are; any other name is handed to
            // AdsiHelper.GetAttributeDescription.
            if (String.IsNullOrEmpty(ldapAttributeName))
            {
                return ldapAttributeName;
            }

            return AdsiHelper.GetAttributeDescription(ldapAttributeName);
        }


        /// <summary>
        /// Extract syntax from parameter string, which includes an option:
        /// "ADAXESPARAMID:0d89e046-c47d-449c-b4b2-71c9c1b8c00f;x-adaxesparameter[;x-binary]"
        /// </summary>
        /// <param name="ldapAttributeName">Parameter ID, id has the follow prefix "ADAXESPARAMID:0d89e046-c47d-449c-b4b2-71c9c1b8c00f""</param>
        public static Syntax ExtractSyntax(string ldapAttributeName)
        {
            if (String.IsNullOrEmpty(ldapAttributeName))
            {
                return Syntax.String;
            }

            // The checks run in this order and the first hit wins, so a name that carries both
            // x-int and x-date gets Int32. The GUID part cannot cause a hit because x is not a hex
            // digit. For example, "...;x-adaxesparameter;x-dn" fails the first four checks and
            // then matches x-dn.
            if (ldapAttributeName.IndexOf(attributeOptionTypeText, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.String;
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeBin, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.Binary;
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeBool, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.Boolean;
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeInt, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.Int32;
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeDn, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // This DN case is the only one that builds a new syntax object on every call, and
                // it binds that object to ServiceContext.Instance.
                return new DNSyntax(SyntaxType.DN, ServiceContext.Instance);
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeDate, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.Date;
            }
            if (ldapAttributeName.IndexOf(attributeOptionTypeTimestamp, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return Syntax.Timestamp;
            }

            // A name with no type option, including one that has only x-adaxesparameter, falls
            // back to String, just as null or empty input does.
            return Syntax.String;
        }

        #endregion
    }

    #region IPropertySyntaxDetector Members

    public class AdaxesParameterSyntaxDetector : IPropertySyntaxDetector
    {
        public Syntax DetectSyntax(string name)
        {
            return AdaxesParameterAttributeOptions.ExtractSyntax(name);
        }
    }

    #endregion
}
