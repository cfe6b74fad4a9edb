using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The AdmKeyValuePair class represents a key/value pair.
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	[Guid("EC0F693E-A0FB-4FBA-8578-A2756A56A394")]
	public class AdmKeyValuePair : IAdmKeyValuePair
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public AdmKeyValuePair()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public AdmKeyValuePair(string key, object value)
		{
			// The value is stored as given, with no copy made, so a mutable value stays shared
			// with the caller.
			this.key = key;
			this.value = value;
		}

        #region Private Fields

        private string key;
		object value = null;
		
		#endregion

		#region Public Properties

		/// <summary>
		/// Key.
		/// </summary>
		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		/// <summary>
		/// Value
		/// </summary>
		public object Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		#endregion
	}
}
