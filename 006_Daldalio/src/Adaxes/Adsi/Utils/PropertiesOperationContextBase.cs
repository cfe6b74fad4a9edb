/*
 * Per-operation context built around one target directory object that works out and caches facts
 * used while its properties are processed: whether the target sits directly in the
 * extending-objects container, the extending object fetched for it, and an opaque state slot for
 * each custom property handler. Each cached value is computed on first access and reused for the
 * life of the context, so ModifyExtendingObject writes through the same extending object instance
 * that the ExtendingObject property returned.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Utils
{
    // Not thread-safe.
    public abstract class PropertiesOperationContextBase
    {
        #region FIELDS

        private readonly AdmObject targetObject;

        /// <summary>
        /// Null until IsTargetObjectExtendingObject is first read; the nullable keeps "not yet
        /// checked" apart from a computed false.
        /// </summary>
        private bool? isTargetObjectExtendingObject;
        private AdmObject extendingObject;
        /// <summary>
        /// Created on first use through CustomPropertyHandlersState, so a context whose handlers
        /// never save state allocates no dictionary.
        /// </summary>
        private Dictionary<CustomPropertyHandler, object> customPropertyHandlersState;

        #endregion

        #region LIFECYCLE

        protected PropertiesOperationContextBase(AdmObject targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException(nameof(targetObject));
            }

            this.targetObject = targetObject;
        }

        #endregion

        #region PROPERTIES

        public AdmObject TargetObject
        {
            get
            {
                return this.targetObject;
            }
        }

        public bool IsTargetObjectExtendingObject
        {
            get
            {
                if (!this.isTargetObjectExtendingObject.HasValue)
                {
                    bool isExtendingObject = this.DetermineIsTargetObjectExtendingObject();
                    this.isTargetObjectExtendingObject = isExtendingObject;
                }

                return this.isTargetObjectExtendingObject.Value;
            }
        }

        public AdmObject ExtendingObject
        {
            get
            {
                if (this.extendingObject == null)
                {
                    // Fetched only once per context. A result that is not an AdmObject is wrapped
                    // in a new AdmContainer built from its ObjectInfo, so the cached field always
                    // holds an AdmObject.
                    IAdmObject extendingObject = this.TargetObject.FetchExtendingObject(
                        null, true);
                    this.extendingObject = extendingObject as AdmObject
                        ?? new AdmContainer(extendingObject.ObjectInfo, null);
                }

                return this.extendingObject;
            }
        }

        private Dictionary<CustomPropertyHandler, object> CustomPropertyHandlersState
        {
            get
            {
                if (this.customPropertyHandlersState == null)
                {
                    this.customPropertyHandlersState =
                        new Dictionary<CustomPropertyHandler, object>();
                }

                return this.customPropertyHandlersState;
            }
        }

        #endregion

        #region METHODS

        public object LoadCustomPropertyHandlerState(CustomPropertyHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            object state;
            // Returns null both for a handler that never saved state and for one that saved null,
            // so callers cannot tell the two apart.
            if (!this.CustomPropertyHandlersState.TryGetValue(handler, out state))
            {
                return null;
            }

            return state;
        }

        public void SaveCustomPropertyHandlerState(CustomPropertyHandler handler, object state)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // The indexer overwrites any earlier state for the same handler instead of throwing on
            // a duplicate key.
            CustomPropertyHandlersState[handler] = state;
        }

        public void ModifyExtendingObject(
            IReadOnlyCollection<PropertyModification> mods)
        {
            if (mods == null)
            {
                throw new ArgumentNullException(nameof(mods));
            }

            // Goes through the cached property, so repeated calls fetch the extending object only
            // once.
            var extendingObject = this.ExtendingObject;
            extendingObject.ModifyObjectInDirectory(mods);
        }

        private bool DetermineIsTargetObjectExtendingObject()
        {
            try
            {
                // Only DN-style paths can be compared with the container DN; any other path type
                // counts as not an extending object.
                if (this.targetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
                {
                    return false;
                }

                DN dn = this.targetObject.ObjectInfo.DN;
                DN extendingObjectsContainerDn =
                    new DN(BackendInfo.Instance.ExtendingObjectsContainerPath.DN);
                // True only for direct children: CN=A,CN=Ext,DC=x matches a container path of
                // CN=Ext,DC=x, but CN=A,CN=B,CN=Ext,DC=x does not.
                return Equals(dn.Parent, extendingObjectsContainerDn);
            }
            catch (Exception)
            {
                // Any failure while reading the path, the DN or the backend container path counts
                // as false, and the property then caches that false.
                return false;
            }
        }

        #endregion
    }
}
