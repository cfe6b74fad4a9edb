using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

using Daldalio.Adaxes.Interop.Adsi.AccessControl;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Managed security descriptor that the property cache keeps for the SecurityDescriptor
	/// syntax: its ADSI form (owner, group, DACL, SACL and their flags), the binary form as
	/// <see cref="RawData"/> and the SDDL form as its string.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public sealed class AdmSecurityDescriptor : IADsSecurityDescriptor, IAdmSecurityDescriptor
	{
		private int revision;
		private SECURITY_DESCRIPTOR_CONTROL control;
		private string owner;
		private bool ownerDefaulted;
		private string group;
		private bool groupDefaulted;
		private object discretionaryAcl;
		private bool daclDefaulted;
		private object systemAcl;
		private bool saclDefaulted;

		public AdmSecurityDescriptor()
		{
		}

		/// <summary>
		/// Builds a copy of a security descriptor given in its ADSI form
		/// (<see cref="IADsSecurityDescriptor"/>), its binary form (byte[]) or its SDDL form (string).
		/// </summary>
		public AdmSecurityDescriptor(object value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			AdmSecurityDescriptor source;
			if (value is IADsSecurityDescriptor adsDescriptor)
			{
				// The copy goes through the binary form, so the ACLs are not shared.
				source = SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(
					SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(adsDescriptor));
			}
			else if (value is byte[] binaryForm)
			{
				source = SecurityDescriptorConvertor.ConvertBinaryFormToSecurityDescriptor(binaryForm);
			}
			else if (value is string sddlForm)
			{
				source = SecurityDescriptorConvertor.ConvertSddlFormToSecurityDescriptor(sddlForm);
			}
			else
			{
				throw new ArgumentException(
					"The value is not a security descriptor in its ADSI, binary or SDDL form.", "value");
			}

			this.revision = source.revision;
			this.control = source.control;
			this.owner = source.owner;
			this.ownerDefaulted = source.ownerDefaulted;
			this.group = source.group;
			this.groupDefaulted = source.groupDefaulted;
			this.discretionaryAcl = source.discretionaryAcl;
			this.daclDefaulted = source.daclDefaulted;
			this.systemAcl = source.systemAcl;
			this.saclDefaulted = source.saclDefaulted;
		}

		#region IADsSecurityDescriptor members

		public int Revision
		{
			get { return this.revision; }
			set { this.revision = value; }
		}

		public SECURITY_DESCRIPTOR_CONTROL Control
		{
			get { return this.control; }
			set { this.control = value; }
		}

		public string Owner
		{
			get { return this.owner; }
			set { this.owner = value; }
		}

		public bool OwnerDefaulted
		{
			get { return this.ownerDefaulted; }
			set { this.ownerDefaulted = value; }
		}

		public string Group
		{
			get { return this.group; }
			set { this.group = value; }
		}

		public bool GroupDefaulted
		{
			get { return this.groupDefaulted; }
			set { this.groupDefaulted = value; }
		}

		public object DiscretionaryAcl
		{
			get { return this.discretionaryAcl; }
			set { this.discretionaryAcl = value; }
		}

		public bool DaclDefaulted
		{
			get { return this.daclDefaulted; }
			set { this.daclDefaulted = value; }
		}

		public object SystemAcl
		{
			get { return this.systemAcl; }
			set { this.systemAcl = value; }
		}

		public bool SaclDefaulted
		{
			get { return this.saclDefaulted; }
			set { this.saclDefaulted = value; }
		}

		public object CopySecurityDescriptor()
		{
			return new AdmSecurityDescriptor(this);
		}

		#endregion

		#region IAdmSecurityDescriptor members

		/// <summary>
		/// Gets the binary form of the descriptor (byte[]).
		/// </summary>
		public object RawData
		{
			get { return SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(this); }
		}

		#endregion

		/// <summary>
		/// Returns the SDDL form of the descriptor.
		/// </summary>
		public override string ToString()
		{
			byte[] binaryForm = SecurityDescriptorConvertor.ConvertSecurityDescriptorToBinaryForm(this);
			return new RawSecurityDescriptor(binaryForm, 0).GetSddlForm(AccessControlSections.All);
		}
	}
}
