using System;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Encapsulates logic of operations with custom attributes.
    /// </summary>
    public abstract class SingleCustomPropertyHandler : CustomPropertyHandler
    {
        private readonly string propertyName;
        private readonly bool isReadOnly;
        private readonly ADSTYPEENUM adsPropertyType;

        /// <summary>
        ///   Initializes a new instance of the <see cref="SingleCustomPropertyHandler"/> class.
        /// </summary>
        /// <param name="propertyName">
        ///   Name of the handled property.
        /// </param>
        /// <param name="isReadOnly">
        ///   <see langword="true"/> if <paramref name="propertyName"/> is a read only property; otherwise, <see langword="false"/>.
        /// </param>
        /// <param name="adsPropertyType">
        ///   Identifies the syntax used to read and write the attribute value.
        /// </param>
        protected SingleCustomPropertyHandler(string propertyName, bool isReadOnly, ADSTYPEENUM adsPropertyType)
        {
            // Null or empty names are rejected here, so PropertyName is never empty.
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            this.propertyName = propertyName;
            this.isReadOnly = isReadOnly;
            this.adsPropertyType = adsPropertyType;
        }

        #region ---- Overrides of CustomPropertyHandler methods ----

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.PrepareRead" />.
        /// </summary>
        public override void PrepareRead(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The entry is removed after claiming it, so a later handler for the same name never
            // sees it.
            if (context.ExplicitlyRequestedProperties.ContainsKey(this.propertyName))
            {
                // ReadProperties will be called next
                // store value in the context to be able to use it there
                context.SaveCustomPropertyHandlerState(this, true);

                // since we are processing this property, we should remove it form
                // requested properties of the target object
                context.ExplicitlyRequestedProperties.Remove(this.propertyName);

                this.OnPropertyRequesting(context);
            }
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.ReadProperties" />.
        /// </summary>
        public override void ReadProperties(ReadPropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // check whether we are supposed to process this property now
            object subsArrayObj = context.LoadCustomPropertyHandlerState(this);
            // No state means PrepareRead did not claim the property in this context.
            if ((subsArrayObj == null) || !((bool)subsArrayObj))
            {
                return;
            }

            object[] subordinates = this.FetchPropertyValues(context);
            // Nothing found leaves the property out of the list instead of adding an empty entry.
            if ((subordinates == null) || (subordinates.Length == 0))
            {
                return;
            }

            var adsProperty = new AdsPropertyEntry(
                this.propertyName, this.adsPropertyType, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, subordinates);

            // The entry was just built here, so it is stored without a copy.
            context.TargetObject.PropertyList.SetEntryWithoutCloning(adsProperty);
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.PrepareWrite" />.
        /// </summary>
        public override void PrepareWrite(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PropertyModification propertyModification;

            if (context.PropertiesToWrite.ContainsKey(this.propertyName))
            {
                // Read-only is enforced before any state is saved, so a failed write leaves the
                // context unchanged.
                if (this.isReadOnly)
                {
                    ReadOnlyPropertyExceptionBuilder builder = new ReadOnlyPropertyExceptionBuilder(this.propertyName);
                    throw builder.CreateException();
                }

                // store property modification in the context to write property in the WriteProperties
                propertyModification = context.PropertiesToWrite[this.propertyName];
                context.SaveCustomPropertyHandlerState(this, propertyModification);

                // remove the pair from the PropertiesToWrite collection of the context to avoid double operation of write property
                context.PropertiesToWrite.Remove(this.propertyName);

                this.OnPropertyWriting(propertyModification, context);
            }
        }

        /// <summary>
        ///   See <see cref="CustomPropertyHandler.WriteProperties" />.
        /// </summary>
        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            PropertyModification propertyModification = this.GetPropertyModification(context);

            if (propertyModification != null)
            {
                // property is being set, so now we just need
                // to perform this operation
                try
                {
                    this.WriteProperty(propertyModification, context);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // While the object is being created a failed custom property is only logged,
                    // so creation still succeeds; on an existing object the error is rethrown.
                    if (context.IsObjectBeingCreated)
                    {
                        string logMsg = ExceptionHelper.FormatMessage(
                            AdsiStrings.ErrorPropertyWasNotSetTemplate,
                            propertyModification.PropertyName,
                            ex.Message);

                        var logEntry = new AdmExecutionLogEntry(ex.ErrorCode, MessageType.Error, logMsg);

                        context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        #endregion ---- Overrides of CustomPropertyHandler methods ----

        /// <summary>
        ///   Gets name of the handled property.
        /// </summary>
        protected string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        /// <summary>
        ///   Identifies the syntax used to read and write the attribute value.
        /// </summary>
        public ADSTYPEENUM AdsPropertyType
        {
            get
            {
                return this.adsPropertyType;
            }
        }

        /// <summary>
        ///   Returns values of handled attribute.
        /// </summary>
        /// <param name="context">
        ///   Properties read context.
        /// </param>
        /// <returns>
        ///   The array with values of handled attribute.
        /// </returns>
        protected abstract object[] FetchPropertyValues(ReadPropertiesContext context);

        /// <summary>
        ///   Raises just before reading process is began for all requesting
        ///   handled property.
        /// </summary>
        /// <param name="context">
        ///   Properties read context.
        /// </param>
        protected virtual void OnPropertyRequesting(ReadPropertiesContext context)
        {
        }

        /// <summary>
        ///   Raises just before for the modifying process is began
        ///   for handled property.
        /// </summary>
        /// <param name="propertyModification">
        ///   Handled property modification.
        /// </param>
        /// <param name="context">
        ///   Properties write context.
        /// </param>
        protected virtual void OnPropertyWriting(PropertyModification propertyModification, WritePropertiesContext context)
        {
        }

        /// <summary>
        ///   Performs modifying of the handled property.
        /// </summary>
        /// <param name="propertyModification">
        ///   Handled property modification.
        /// </param>
        /// <param name="context">
        ///   Properties write context.
        /// </param>
        protected virtual void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
        {
        }

        private PropertyModification GetPropertyModification(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Null when PrepareWrite did not claim the property, which makes WriteProperties do
            // nothing.
            return (PropertyModification)context.LoadCustomPropertyHandlerState(this);
        }
    }
}
