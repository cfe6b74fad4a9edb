using System;
using System.Collections;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// A search result property.
	/// </summary>
	[Serializable]
	[Guid("72F917C9-646A-4eb4-9642-D456D1FEE792")]
	[ComVisible(true)]
	public sealed class AdmSearchResultProperty : Interop.Adsi.IAdmSearchResultProperty
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSearchResultProperty"/> class.
		/// </summary>
		public AdmSearchResultProperty()
		{
			// Values is never null, even for properties built without arguments.
			this.values = new ArrayList();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="T:AdmSearchResultProperty"/> class.
		/// </summary>
		public AdmSearchResultProperty(string name, ADSTYPEENUM adsType, object[] values)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			if (values == null) {
				throw new System.ArgumentNullException("values");
			}

			// The array is copied into a new list, so later changes to the caller's array do not
			// affect this property.
			this.values = new ArrayList(values);
			this.adsType = adsType;
			this.name = name;
		}

		#endregion

		#region IAdmSearchResultProperty

		#region Public Properties

		/// <summary>
		/// Defines the attribute name of the property.
		/// </summary>
		/// <value>
		/// An attribute name.
		/// </value>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		private string name;

		/// <summary>
		/// The attribute data type.
		/// </summary>
		/// <value>
		/// A structure of type <see cref="ADSTYPEENUM"/> that specifies the data
		/// type of the attribute values that are passed through the Values property.
		/// </value>
		public ADSTYPEENUM AdsType
		{
            get { return this.adsType; }
			set { this.adsType = value; }
		}
		private ADSTYPEENUM adsType;

		/// <summary>
		/// The attribute values.
		/// </summary>
		/// <value>
		/// An array of the attribute values.
		/// </value>
		object Interop.Adsi.IAdmSearchResultProperty.Values
		{
			// COM callers get a snapshot array; changing it does not change the property.
			get { return this.values.ToArray(); }
			set
			{
				if (value == null) {
					throw new System.ArgumentNullException("value");
				}

				// Only an exact object[] is accepted; other array types are rejected with a
				// parameter-type error.
				object[] arrayValue = value as object[];
				if (arrayValue == null) {
					throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
				}
				// The contents are replaced in place, so references taken earlier from Values see
				// the new data.
				this.values.Clear();
				this.values.AddRange(arrayValue);
			}
		}
		private ArrayList values;

		/// <summary>
		/// The attribute values.
		/// </summary>
		/// <value>
		/// The list that contains attribute values.
		/// </value>
		public IList Values
		{
			// Returns the live list; changes through it alter the property directly.
			get { return this.values; }
		}

		/// <summary>
		/// The first value of the property.
		/// </summary>
		/// <value>
		/// The first value of the property, or null reference if the property
		/// has no values.
		/// </value>
		public object Value
		{
			get {
				// Null is returned both for no values and for a first value that is null.
				if (this.values.Count == 0) {
					return null;
				}
				return this.values[0];
			}
		}

		#endregion
		#endregion
	}
}
