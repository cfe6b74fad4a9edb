/*
 * Pairs one service with its assigned state and a flag marking that state as a modification. The
 * Assigned setter raises the flag only when the value actually changes. The prototype constructor
 * deep-copies the service, and equality and hashing rely on AdmM365Service's own comparison.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    [Serializable]
    internal class AdmM365ServiceAssignment : IAdmM365ServiceAssignment
    {
        public AdmM365ServiceAssignment(AdmM365Service service)
        {
            // The service reference is stored as given, and both flags start false.
            this.service = service;
        }

        public AdmM365ServiceAssignment(IAdmM365ServiceAssignment prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }
            // Cloning the service keeps edits to this copy away from the prototype's service
            // object; a null prototype.Service makes the AdmM365Service copy constructor throw.
            this.service = new AdmM365Service(prototype.Service);
            this.assigned = prototype.Assigned;
            this.assignedModificationEnabled = prototype.AssignedModificationEnabled;
        }

        public IAdmM365Service Service => service;

        public bool Assigned
        {
            get => assigned;
            set
            {
                if (assigned != value)
                {
                    assigned = value;
                    assignedModificationEnabled = true;
                }
            }
        }

        public bool AssignedModificationEnabled
        {
            get => assignedModificationEnabled;
            set => assignedModificationEnabled = value;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var assignment = obj as AdmM365ServiceAssignment;
            if (assignment == null)
            {
                return false;
            }

            // Services are compared through AdmM365Service.Equals, so names that differ only by
            // case count as the same service.
            return Equals(this.service, assignment.service) && 
                   this.assigned == assignment.assigned &&
                   this.assignedModificationEnabled == assignment.assignedModificationEnabled;
        }

        public override int GetHashCode()
        {
            var result = (service != null ? service.GetHashCode() : 0);
            result = (result * 397) ^ assigned.GetHashCode();
            result = (result * 397) ^ assignedModificationEnabled.GetHashCode();
            return result;
        }

        private AdmM365Service service;
        private bool assigned;
        private bool assignedModificationEnabled;
    }
}
