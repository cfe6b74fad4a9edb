/*
 * Holds a named parameter with a list of values. Value is a single-value view over the same array:
 * it reads the first element, and setting it replaces the whole array.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

namespace Daldalio.Adaxes.Management.WebUI
{
	[Serializable]
	internal class AdmWebUIAdvancedParameter : IAdmWebUIAdvancedParameter
	{
		public AdmWebUIAdvancedParameter(string name, object[] values)
		{
			this.name = name;
			this.values = values;
		}

		public string Name
		{
			get { return name; }
		}

		public object[] Values
		{
			get { return values; }
			set { values = value; }
		}

		public object Value
		{
			get
			{
				// A null or empty array reads as null.
				return this.values == null || this.values.Length == 0 ? null : this.values[0];
			}

			set
			{
				if (value == null)
					this.values = null;
				else
					this.values = new object[] { value };
			}
		}

		string name;
		object[] values;
	}
}
