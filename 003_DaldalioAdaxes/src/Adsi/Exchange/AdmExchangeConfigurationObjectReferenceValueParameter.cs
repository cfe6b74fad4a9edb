/*
 * An object-reference parameter that stores only AdmExchangeConfigurationObjectReference instances
 * of the reference type given at construction. Other references are rebuilt from their serialized
 * form. The clone and identifier factories produce the same subclass with that type.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [Serializable]
    internal class AdmExchangeConfigurationObjectReferenceValueParameter : AdmObjectReferenceValueParameter
    {
        public AdmExchangeConfigurationObjectReferenceValueParameter(string directoryPropertyName,
                                                                     ExchangeConfigurationObjectReferenceType objectReferenceType) : base (directoryPropertyName)
        {
            this.objectReferenceType = objectReferenceType;
        }

        internal override AdmObjectReference ValueInternal
        {
            get
            {
                return base.ValueInternal;
            }

            set
            {
                if (value == null)
                {
                    base.ValueInternal = null;
                    return;
                }

                // If it isn't exchange AdmObjectReference
                AdmExchangeConfigurationObjectReference configObjRef = value as AdmExchangeConfigurationObjectReference;

                // A reference that is already this subclass with the matching type is stored as
                // is; anything else is rebuilt with its serialized text as the identifier.
                if (configObjRef == null || configObjRef.ObjectReferenceType != objectReferenceType)
                {
                    configObjRef = new AdmExchangeConfigurationObjectReference(value.Serialize(), objectReferenceType);
                }

                base.ValueInternal = configObjRef;
            }
        }

        protected override AdmObjectReference CloneObjectReference(IAdmObjectReference source)
        {
            // Copies made by the base class take this parameter's reference type, whatever type
            // the source had.
            return new AdmExchangeConfigurationObjectReference(source, objectReferenceType);
        }

        protected override AdmObjectReference CreateFromIdentifier(string identifier)
        {
            return new AdmExchangeConfigurationObjectReference(identifier, objectReferenceType);
        }

        private ExchangeConfigurationObjectReferenceType objectReferenceType;
    }
}
