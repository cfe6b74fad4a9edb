/*
 * One template to resolve: its text, which must not be null, and the target property type; the
 * resolve handler treats DirectoryValueType.None as resolving without type conversion.
 */
using Daldalio.Adaxes.Models;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class ValueReferenceTemplate
    {
        private readonly string value;
        private readonly DirectoryValueType targetPropertyType;

        public ValueReferenceTemplate(string value, DirectoryValueType targetPropertyType)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            this.value = value;
            this.targetPropertyType = targetPropertyType;
        }

        public string Value { get { return this.value; } }
        public DirectoryValueType TargetPropertyType { get { return this.targetPropertyType; } }
    }
}
