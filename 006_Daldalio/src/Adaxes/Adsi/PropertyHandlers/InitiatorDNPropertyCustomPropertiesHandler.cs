/*
 * Handles properties that describe an object related to the user who made the request. The
 * referenced object is resolved from that initiator instead of from the target. Reading is skipped
 * when the target has no client context. Writing stores nothing; it only drops cached values of
 * the handled properties when the write can change what they describe.
 */
using System;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.PropertyHandlers
{
    internal abstract class InitiatorDNPropertyCustomPropertiesHandler : DNPropertyCustomPropertiesHandler
    {
        public override void ReadProperties(ReadPropertiesContext context)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNull(context, "context");
            if (context.TargetObject.ObjectInfo.ClientContext == null)
            {
                return;
            }
            base.ReadProperties(context);
        }

        public override void WriteProperties(WritePropertiesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (NeedToRemoveProperties(context))
            {
                RemoveAllProperties(context.TargetObject.PropertyList, GetPropertyNames());
            }
        }

        /// <summary>
        /// Returns null when there is no initiator; otherwise the base resolution runs on the
        /// initiator, not on admObject.
        /// </summary>
        protected override IAdmObject GetReferencedObject(IAdmObject admObject)
        {
            var initiator = GetInitiator(admObject);
            if (initiator == null)
            {
                return null;
            }

            return base.GetReferencedObject(initiator);
        }

        protected override bool TargetObjectMustBeBound()
        {
            return false;
        }

        /// <summary>
        /// Returns false when none of the handled properties is cached or there is no initiator. If
        /// the target is the initiator itself, removal is needed only when this write originally
        /// included the handler's DN property, such as "manager". Otherwise removal is needed when
        /// the target is the object referenced from the initiator.
        /// </summary>
        private bool NeedToRemoveProperties(WritePropertiesContext context)
        {
            if (!DoesAnyPropertyExist(context.TargetObject.PropertyList, GetPropertyNames()))
            {
                return false;
            }

            var initiator = GetInitiator(context.TargetObject);
            if (initiator == null)
            {
                return false;
            }

            if (AdsiHelper.IsEqualObject(initiator, context.TargetObject))
            {
                return context.OriginalPropertiesToWrite.ContainsKey(GetReferencedObjectDNProperty());
            }

            var rootDSE = GetReferencedObject(context.TargetObject);
            if (rootDSE == null)
            {
                return false;
            }

            return AdsiHelper.IsEqualObject(rootDSE, context.TargetObject);
        }
    }
}
