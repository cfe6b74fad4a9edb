/*
 * Thrown by FormViewInitializer.TryAddField when a required field cannot be added because the user
 * may not modify its property. DoesCurrentUserContainProperty tells whether the user already has a
 * value. It is written to and read from serialization data under a fixed name, so it survives
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.PasswordSelfService
{
    [Serializable]
    public class RequiredPropertyNotAllowedModifyException : Exception
    {
        private const string DoesCurrentUserContainPropertyFieldName = "DoesCurrentUserContainProperty";
        private bool doesCurrentUserContainProperty;

        public RequiredPropertyNotAllowedModifyException(bool doesCurrentUserContainProperty)
        {
            this.doesCurrentUserContainProperty = doesCurrentUserContainProperty;
        }

        public RequiredPropertyNotAllowedModifyException(bool doesCurrentUserContainProperty, string message)
            : base(message)
        {
            this.doesCurrentUserContainProperty = doesCurrentUserContainProperty;
        }

        public RequiredPropertyNotAllowedModifyException(bool doesCurrentUserContainProperty, string message, Exception innerException)
            : base(message, innerException)
        {
            this.doesCurrentUserContainProperty = doesCurrentUserContainProperty;
        }

        protected RequiredPropertyNotAllowedModifyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads the flag saved by GetObjectData. GetBoolean throws if the serialized data
            // lacks that entry.
            this.doesCurrentUserContainProperty = info.GetBoolean(DoesCurrentUserContainPropertyFieldName);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Base data is written first, so message and inner exception are kept along with the
            // flag.
            base.GetObjectData(info, context);
            info.AddValue(DoesCurrentUserContainPropertyFieldName, this.doesCurrentUserContainProperty);
        }

        public bool DoesCurrentUserContainProperty
        {
            get { return this.doesCurrentUserContainProperty; }
        }
    }
}
