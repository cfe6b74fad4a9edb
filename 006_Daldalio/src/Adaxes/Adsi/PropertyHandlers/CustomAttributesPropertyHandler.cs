/*
 * Routes writes of a configured set of custom attributes to the target's extending object instead
 * of the target itself. PrepareWrite takes matching modifications out of the context's write set
 * and stores them as handler state, split into DN-valued and plain ones. WriteProperties later
 * reads that state, writes the plain ones directly and passes the DN ones to
 * BackendDNPropertyHelper. Reads are not handled here. For on-premise targets a subclass can take
 * over the write through TryWriteBackendProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    public class CustomAttributesPropertyHandler : CustomPropertyHandler
    {
        /// <summary>
        /// Copied in the constructor, so later changes to the caller's collection do not reach the
        /// handler.
        /// </summary>
        private readonly IReadOnlyCollection<string> customAttributeNames;

        public CustomAttributesPropertyHandler(IEnumerable<string> customAttributeNames)
        {
            if (customAttributeNames == null)
            {
                throw new ArgumentNullException(nameof(customAttributeNames));
            }

            this.customAttributeNames = new List<string>(customAttributeNames).AsReadOnly();
        }

        public override IEnumerable<string> GetPropertyNames()
        {
            return customAttributeNames;
        }

        public override void PrepareRead(ReadPropertiesContext context)
        {
        }

        public override void ReadProperties(ReadPropertiesContext context)
        {
        }

        public override void PrepareWrite(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // When the target is itself the extending object, the attributes stay in the normal
            // write set.
            if (context.IsTargetObjectExtendingObject)
            {
                return;
            }

            WritePropertiesState state = null;

            foreach (var name in customAttributeNames)
            {
                PropertyModification propertyModification;
                if (!context.PropertiesToWrite.TryGetValue(name, out propertyModification))
                {
                    continue;
                }

                // State is created only on the first match, so nothing is saved when none of the
                // attributes is written, and WriteProperties then does nothing.
                if (state == null)
                {
                    state = new WritePropertiesState();
                }

                // Names in AttributeNames.BackendDNAttributes hold references that must be
                // converted to GUIDs before saving.
                if (AttributeNames.BackendDNAttributes.Contains(name))
                {
                    state.DNModifications.Add(propertyModification);
                }
                else
                {
                    state.PlainModifications.Add(propertyModification);
                }

                // Removing the entry keeps the normal write path from also sending the attribute
                // to the target object.
                context.PropertiesToWrite.Remove(name);
            }

            if (state != null)
            {
                context.SaveCustomPropertyHandlerState(this, state);
            }
        }

        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (context.LoadCustomPropertyHandlerState(this) is WritePropertiesState state)
            {
                // A true result means the subclass wrote everything and the code below is skipped;
                // the base version always returns false.
                if (context.TargetObject.DirectoryType == DirectoryType.OnPremise
                    && TryWriteBackendProperties(context, state.PlainModifications.Concat(state.DNModifications).ToArray()))
                {
                    return;
                }

                try
                {
                    // Plain modifications go first; if they throw, the DN modifications are not
                    // written.
                    if (state.PlainModifications.Count != 0)
                    {
                        context.ExtendingObject.ModifyObjectInDirectory(state.PlainModifications);
                    }

                    if (state.DNModifications.Count != 0)
                    {
                        BackendDNPropertyHelper.SavePropertyValues(context.ExtendingObject, state.DNModifications);
                    }
                }
                catch (Exception ex)
                {
                    // During object creation, the failure is reported as an error log entry
                    // carrying the exception's HRESULT instead of being thrown. For existing
                    // objects it propagates unchanged.
                    if (context.IsObjectBeingCreated)
                    {
                        int hr = ExceptionHelper.ExtractHResult(ex);
                        string message = ExceptionHelper.FormatMessage(Adaxes.Resources.AdsiStrings.ErrorSetCustomPropertiesTemplate, ex.Message);
                        AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(hr, MessageType.Error, message, null);
                        context.TargetObject.OnExecutionEventOccur(new ExecutionEventOccurEventArgs(logEntry));
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Receives the plain modifications followed by the DN modifications.
        /// </summary>
        protected virtual bool TryWriteBackendProperties(
            WritePropertiesContext context,
            IReadOnlyCollection<PropertyModification> modifications)
        {
            return false;
        }

        private class WritePropertiesState
        {
            public List<PropertyModification> PlainModifications { get; } =
                new List<PropertyModification>();

            public List<PropertyModification> DNModifications { get; } =
                new List<PropertyModification>();
        }
    }
}
