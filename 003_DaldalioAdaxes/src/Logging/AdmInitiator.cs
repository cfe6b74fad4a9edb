using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;

namespace Daldalio.Adaxes.Logging
{
	/// <summary>
	/// Provides information about the user whose actions yield system changes, finally recorded in the logs of changes.
	/// </summary>
	[System.Serializable]
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.Guid("1EFA7158-7764-4A3B-A8A0-788A39D59C79")]
	public class AdmInitiator : IAdmInitiator
	{
		/// <summary>
		/// Only the binary SID and GUID are supplied by the constructor; the string forms below are
		/// computed from them on first read and cached in the string fields.
		/// </summary>
		private string adsPath;
		private string name;
		private string logonComputer;
		private byte[] sidBinaryForm;
		private byte[] guidBinaryForm;
		private string sid;
		private string guid;
		private string objectClass;

		/// <summary>
		/// Initializes a new instance of <see cref="AdmInitiator"/>.
		/// </summary>
		/// <param name="adsPath">ADSI ADsPath to the user which is the initiator of the operation.</param>
		/// <param name="name">Account name of the user which is the initiator of the operation.</param>
		/// <param name="logonComputer">Computer name that the client was connected from.</param>
		/// <param name="sidBinaryForm">Binary form of SID of the user which is the initiator of the operation.</param>
		/// <param name="guidBinaryForm">Binary form of GUID of the user which is the initiator of the operation.</param>
		/// <param name="objectClass">Object class of the user which is the initiator of the operation.</param>
		public AdmInitiator(
				string adsPath,
				string name,
				string logonComputer,
				byte[] sidBinaryForm,
				byte[] guidBinaryForm,
				string objectClass)
		{
			// Every argument is stored as given, with no null check and no copy of the byte
			// arrays, so later changes to the caller's arrays remain visible here.
			this.adsPath = adsPath;
			this.name = name;
			this.logonComputer = logonComputer;
			this.sidBinaryForm = sidBinaryForm;
			this.guidBinaryForm = guidBinaryForm;
			this.objectClass = objectClass;
		}

		#region IAdmInitiator Members

		/// <summary>
		/// ADSI ADsPath to the user which is the initiator of the operation.
		/// </summary>
		public string AdsPath
		{
			get
			{
				return adsPath;
			}
		}

		/// <summary>
		/// Account name of the user which is the initiator of the operation.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Computer name that the client was connected from.
		/// </summary>
		public string LogonComputer
		{
			get { return this.logonComputer; }
		}

		/// <summary>
		/// SID of the user which is the initiator of the operation.
		/// </summary>
		public string Sid
		{
			get
			{
				// The cache test treats null and empty alike, so an empty conversion result is
				// recomputed on every read.
				if( string.IsNullOrEmpty(this.sid))
				{
					// The binary form is read from offset 0, so the array must start with the SID
					// itself.
					Sid sidObj = new Sid(this.sidBinaryForm, 0);
					this.sid = sidObj.ToString();
				}
				return this.sid;
			}
		}

		/// <summary>
		/// GUID of the user which is the initiator of the operation.
		/// </summary>
		public string Guid
		{
			get
			{
				if(string.IsNullOrEmpty(this.guid))
				{
					// "B" gives the braced form, for example
					// "{01234567-89ab-cdef-0123-456789abcdef}"; the System.Guid constructor
					// requires exactly 16 bytes.
					this.guid = new System.Guid(this.guidBinaryForm).ToString("B");
				}
				return this.guid;
			}
		}

		/// <summary>
		/// Object class of the user which is the initiator of the operation.
		/// </summary>
		public string ObjectClass
		{
			get
			{
				return this.objectClass;
			}
		}

		#endregion

		#region Internal properties

		internal byte[] SidBinaryForm
		{
			get
			{
				// A fresh copy is returned on each read so internal callers cannot alter the
				// stored bytes; a null array would throw here.
				byte[] copy = new byte[this.sidBinaryForm.Length];
				this.sidBinaryForm.CopyTo(copy, 0);
				return copy;
			}
		}

		internal byte[] GuidBinaryForm
		{
			get
			{
				byte[] copy = new byte[this.guidBinaryForm.Length];
				this.guidBinaryForm.CopyTo(copy, 0);
				return copy;
			}
		}

		#endregion
	}
}
