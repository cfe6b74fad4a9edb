/*
 * A mutable, serializable, COM-visible holder that pairs a string key with an object value; both
 * stay null until the two-argument constructor or the property setters assign them.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Adsi.Utils
{
	[Serializable]
	[ComVisible(true)]
	[Guid("EC0F693E-A0FB-4FBA-8578-A2756A56A394")]
	public class AdmKeyValuePair : Interop.Adsi.IAdmKeyValuePair
	{
		private string key;
		private object value;


		public AdmKeyValuePair()
		{ }

		public AdmKeyValuePair(string key, object value)
		{
			this.key = key;
			this.value = value;
		}
		#region Properties

		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		public object Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		#endregion Properties
	}
}
