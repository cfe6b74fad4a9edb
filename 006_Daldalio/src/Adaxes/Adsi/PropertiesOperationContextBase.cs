using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    ///   Provides access to all needed data to deal with the logic of custom properties of objects.
    /// </summary>
    public abstract class PropertiesOperationContextBase
    {
        /// <summary>
        /// Each handler keeps one state per context; saving again overwrites it.
        /// </summary>
        private Dictionary<CustomPropertyHandler, object> customPropertyHandlersState;
        private AdmObject targetObject;

        /// <summary>
        /// Null until first asked; the answer is then cached for the context's lifetime.
        /// </summary>
        private bool? isTargetObjectExtendingObject;
        private AdmObject extendingObject;

        /// <summary>
        ///   Initializes a new instance of the <see cref="PropertiesOperationContextBase" /> class.
        /// </summary>
        /// <param name="targetObject">
        ///   The object properties of which are being read or written.
        /// </param>
        protected PropertiesOperationContextBase(AdmObject targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            this.targetObject = targetObject;
        }

        /// <summary>
        ///   Gets the object which properties are being read or written.
        /// </summary>
        public AdmObject TargetObject
        {
            get
            {
                return this.targetObject;
            }
        }

        /// <summary>
        ///   Gets a value indicating whether target object is extending object.
        /// </summary>
        public bool IsTargetObjectExtendingObject
        {
            get
            {
                if (!this.isTargetObjectExtendingObject.HasValue)
                {
                    this.isTargetObjectExtendingObject = this.DetermineIsTargetObjectExtendingObject();
                }

                return this.isTargetObjectExtendingObject.Value;
            }
        }

        /// <summary>
        /// Gets extending object of the target object.
        /// </summary>
        public AdmObject ExtendingObject
        {
            get
            {
                // Fetched once on first use and reused for all later writes in this context.
                if (this.extendingObject == null)
                {
                    IAdmObject admObject = this.targetObject.FetchExtendingObject(null, true);
                    this.extendingObject = admObject as AdmObject;
                    if (this.extendingObject == null)
                    {
                        // A non-AdmObject result is wrapped in a container built from its object
                        // info so ModifyObjectInDirectory can be called on it.
                        this.extendingObject = new AdmContainer(admObject.ObjectInfo, null);
                    }
                }

                return this.extendingObject;
            }
        }

        /// <summary>
        ///   Gets custom properties operation state.
        /// </summary>
        private Dictionary<CustomPropertyHandler, object> CustomPropertyHandlersState
        {
            get
            {
                if (this.customPropertyHandlersState == null)
                {
                    this.customPropertyHandlersState = new Dictionary<CustomPropertyHandler, object>();
                }

                return this.customPropertyHandlersState;
            }
        }

        /// <summary>
        ///   Loads saved <see cref="CustomPropertyHandler" />'s state.
        /// </summary>
        /// <param name="handler">
        ///   The handler which state need to be saved.
        /// </param>
        /// <returns>
        ///   The saved state.
        /// </returns>
        public object LoadCustomPropertyHandlerState(CustomPropertyHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            object state;

            if (this.CustomPropertyHandlersState.TryGetValue(handler, out state))
            {
                return state;
            }

            // Null means no state was ever saved, which handlers read as "not claimed".
            return null;
        }

        /// <summary>
        ///   Saves <see cref="CustomPropertyHandler" />'s state.
        /// </summary>
        /// <param name="handler">
        ///   The handler which state need to be saved.
        /// </param>
        /// <param name="state">
        ///   The state to be saved.
        /// </param>
        public void SaveCustomPropertyHandlerState(CustomPropertyHandler handler, object state)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            this.CustomPropertyHandlersState[handler] = state;
        }

        /// <summary>
        /// Performs modifying object in directory.
        /// </summary>
        /// <param name="modifications">
        ///   Property modifications.
        /// </param>
        public void ModifyExtendingObject(ICollection<PropertyModification> modifications)
        {
            if (modifications == null)
            {
                throw new ArgumentNullException("modifications");
            }

            this.ExtendingObject.ModifyObjectInDirectory(modifications);
        }

        private bool DetermineIsTargetObjectExtendingObject()
        {
            try
            {
                if (this.targetObject.ObjectInfo.Path.PathType != AdsPathType.Override)
                {
                    return false;
                }

                DN targetObjDn = this.targetObject.ObjectInfo.DN;
                DN extendingObjectsContainerDn =
                    new DN(BackendInfo.Current.ReplicatedPartition.ExtendingObjectsContainerPath.DN);

                // The target counts as an extending object only when its direct parent is the
                // extending objects container.
                return object.Equals(targetObjDn.Parent, extendingObjectsContainerDn);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
