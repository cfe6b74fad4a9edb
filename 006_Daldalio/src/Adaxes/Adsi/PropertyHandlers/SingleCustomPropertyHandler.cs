/*
 * Base for a custom property handler that serves exactly one computed property. Reading has two
 * phases: PrepareRead marks the handler in the context when the property was explicitly requested,
 * and ReadProperties then calls FetchPropertyValues and stores the values on the target as an
 * entry of the configured ADSI type. Writing also has two phases: PrepareWrite rejects read-only
 * properties, takes the modification out of the pending writes and saves it as handler state, and
 * WriteProperties then passes it to WriteProperty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    public abstract class SingleCustomPropertyHandler : CustomPropertyHandler
    {
        /// <summary>
        /// Holds just the one name, so GetPropertyNames can return it as a sequence.
        /// </summary>
        private readonly string[] properties;
        private readonly bool isReadOnly;
        private readonly ADSTYPEENUM adsPropertyType;

        protected SingleCustomPropertyHandler(string propertyName, bool isReadOnly, ADSTYPEENUM adsPropertyType)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            this.properties = new[] { propertyName };
            this.isReadOnly = isReadOnly;
            this.adsPropertyType = adsPropertyType;
        }
        
        public override IEnumerable<string> GetPropertyNames()
        {
            return properties;
        }

        /// <summary>
        /// The state is saved before the name is removed from ExplicitlyRequestedProperties, and
        /// ReadProperties acts only when that state is true.
        /// </summary>
        public override void PrepareRead(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (IsPropertyRequested(context))
            {
                context.SaveCustomPropertyHandlerState(this, true);
                context.ExplicitlyRequestedProperties.Remove(PropertyName);
                OnPropertyRequesting(context);
            }
        }

        public override void ReadProperties(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            object handlerState = context.LoadCustomPropertyHandlerState(this);
            // No state means PrepareRead did not see the property requested, so nothing is
            // fetched.
            if (handlerState == null || !((bool)handlerState))
            {
                return;
            }

            object[] propertyValue = FetchPropertyValues(context);
            // A null result still produces an entry, one with no values.
            if (propertyValue == null)
            {
                propertyValue = new object[] { };
            }

            AdsPropertyEntry propertyEntry = new AdsPropertyEntry(PropertyName, adsPropertyType, 0, propertyValue);
            context.TargetObject.PropertyList.SetEntryWithoutCloning(propertyEntry);
        }

        public override void PrepareWrite(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (!context.PropertiesToWrite.ContainsKey(PropertyName))
            {
                return;
            }

            // Read-only properties throw here, before any state is saved.
            if (isReadOnly)
            {
                throw new ReadOnlyPropertyExceptionBuilder(PropertyName).CreateException();
            }

            PropertyModification propertyModification = context.PropertiesToWrite[PropertyName];
            context.SaveCustomPropertyHandlerState(this, propertyModification);
            context.PropertiesToWrite.Remove(PropertyName);
            OnPropertyWriting(propertyModification, context);
        }

        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Null when PrepareWrite did not take a modification for this property.
            PropertyModification propertyModification = GetPropertyModification(context);
            if (propertyModification == null)
            {
                return;
            }

            try
            {
                WriteProperty(propertyModification, context);
            }
            catch (COMException e)
            {
                // While the object is being created, a COMException does not fail the operation;
                // it is raised as a warning execution event that carries its error code and
                // message. In every other case it propagates.
                if (context.IsObjectBeingCreated)
                {
                    string msg = Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
                        Daldalio.Adaxes.Resources.AdsiStrings.ErrorPropertyWasNotSetTemplate, propertyModification.PropertyName, e.Message);
                    AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(e.ErrorCode, MessageType.Warning, msg, null);
                    context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                }
                else
                {
                    throw;
                }
            }
        }

        protected virtual bool IsPropertyRequested(ReadPropertiesContext context)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(context, "context");
            return context.ExplicitlyRequestedProperties.ContainsKey(PropertyName);
        }

        protected virtual void OnPropertyRequesting(ReadPropertiesContext context)
        {
        }

        protected virtual void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
        {
        }

        /// <summary>
        /// Does nothing by default, so a writable subclass that does not override it accepts the
        /// value and drops it.
        /// </summary>
        protected virtual void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
        {

        }

        /// <summary>
        /// May return null, which ReadProperties treats as no values.
        /// </summary>
        protected abstract object[] FetchPropertyValues(ReadPropertiesContext context);


        /// <summary>
        /// The single name given to the constructor.
        /// </summary>
        protected string PropertyName
        {
            get
            {
                return properties[0];
            }
        }

        public ADSTYPEENUM AdsPropertyType
        {
            get
            {
                return adsPropertyType;
            }
        }

        /// <summary>
        /// Reads back the state that PrepareWrite saved; the cast expects a PropertyModification or
        /// null.
        /// </summary>
        private PropertyModification GetPropertyModification(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return (PropertyModification)context.LoadCustomPropertyHandlerState(this);
        }
    }
}
