namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	using Interop.Adsi.CloudServices.Office365;


	/// <summary>
	/// Defines an assignment of a service to an Office 365 account.
	/// </summary>
	[System.Serializable]
	internal class AdmO365ServiceAssignment : IAdmO365ServiceAssignment
	{
		/// <summary>
		/// The service is held as the concrete type, so equality and hashing use its value-based
		/// Equals and GetHashCode.
		/// </summary>
		private AdmO365Service service;
		private bool assigned;
		private bool assignedModificationEnabled;


		/// <summary>
		/// Creates instance of this class and initializes it with specified service instance.
		/// </summary>
		/// <param name="service">The service object.</param>
		public AdmO365ServiceAssignment(AdmO365Service service)
		{
			// No null check here, unlike the prototype constructor; Equals and GetHashCode
			// tolerate a null service.
			this.service = service;
		}


		/// <summary>
		/// Creates instance of this class and initializes it with specified prototype.
		/// </summary>
		public AdmO365ServiceAssignment(IAdmO365ServiceAssignment prototype)
		{
			if (prototype == null)
				throw new System.ArgumentNullException(nameof(prototype));

			// The prototype's service is always copied into a new instance, even when it is
			// already the concrete type, so the copy does not share it.
			this.service = new AdmO365Service(prototype.Service);
			this.assigned = prototype.Assigned;
			this.assignedModificationEnabled = prototype.AssignedModificationEnabled;
		}


		/// <summary>
		/// Gets the service.
		/// </summary>
		public IAdmO365Service Service
		{
			get
			{
				return service;
			}
		}


		/// <summary>
		/// Gets or sets a value that indicates that service should be assigned or is assigned. In the case when
		/// the service is bundled with a parent service (the <see cref="AdmO365License"/> constraint requires to assign
		/// both) then it might be assigned but with unsuccessful assignment status.
		/// </summary>
		public bool Assigned
		{
			get
			{
				return assigned;
			}

			set
			{
				// Setting the same value leaves the modification flag untouched, so only a real
				// change marks the assignment as modified.
				if (this.assigned != value)
				{
					this.assigned = value;
					this.assignedModificationEnabled = true;
				}
			}
		}


		/// <summary>
		/// Represents the state of this object. If this is <see langword="true"/> it means that value of <see cref="Assigned"/> was changed.
		/// </summary>
		public bool AssignedModificationEnabled
		{
			get
			{
				return assignedModificationEnabled;
			}

			set
			{
				assignedModificationEnabled = value;
			}
		}


		/// <summary>
		/// Determines whether the specified object is equal to the current instance.
		/// </summary>
		/// <returns>
		/// <see langword="true"/> if the specified object  is equal to the current object; otherwise, <see langword="false"/>.
		/// </returns>
		/// <param name="obj">
		/// The object to compare with the current instance.
		/// </param>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			AdmO365ServiceAssignment assignment = obj as AdmO365ServiceAssignment;
			if (assignment == null)
				return false;

			// The modification flag takes part in equality, so two assignments with the same state
			// but different change tracking are not equal.
			bool isEquals = object.Equals(this.service, assignment.service) &&
							this.assigned == assignment.assigned &&
							this.assignedModificationEnabled == assignment.assignedModificationEnabled;

			return isEquals;
		}


		/// <summary>
		/// Serves as a hash function for the current instance.
		/// </summary>
		/// <returns>
		/// A hash code for current instance.
		/// </returns>
		public override int GetHashCode()
		{
			int hash = (this.service != null ? this.service.GetHashCode() : 0);

			hash = (hash * 397) ^ this.assigned.GetHashCode();
			hash = (hash * 397) ^ this.assignedModificationEnabled.GetHashCode();

			return hash;
		}
	}
}
