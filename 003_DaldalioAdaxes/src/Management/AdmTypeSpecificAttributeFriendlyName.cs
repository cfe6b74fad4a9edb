using System;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents object class specific attribute friendly name.
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.Guid("B9304CFB-71F1-4A24-9E05-175791866CF8")]
	[System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("Adaxes.AdmTypeSpecificAttributeFriendlyName")]
    public class AdmTypeSpecificAttributeFriendlyName : IAdmTypeSpecificAttributeFriendlyName
	{
		#region Fields

		/// <summary>
		/// Both fields may be null; the XML loader passes trimmed values straight in without
		/// checks.
		/// </summary>
		private string objectType;
		private string friendlyName;

		#endregion

		#region Construction

		/// <summary>
		/// Default constructor.
		/// </summary>
		public AdmTypeSpecificAttributeFriendlyName()
		{
		}

		/// <summary>
		/// Constructs an object with the specified object class and friendly name.
		/// </summary>
		/// <param name="objectType">Object class name (LDAP display name).</param>
		/// <param name="friendlyName">Object class specific attribute friendly name. Joker masks are supported.</param>
		public AdmTypeSpecificAttributeFriendlyName(string objectType, string friendlyName)
		{
			this.objectType = objectType;
			this.friendlyName = friendlyName;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Object class name.
		/// </summary>
		public string ObjectType
		{
			get { return this.objectType; }
			set { this.objectType = value; }
		}

		/// <summary>
		/// Object class specific attribute friendly name. Joker masks are supported.
		/// </summary>
		public string FriendlyName
		{
			get { return this.friendlyName; }
			set { this.friendlyName = value; }
		}
		#endregion
	}
}
