using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	#region class AdvancedParameter

	/// <summary>
	/// Represents an advanced parameter.
	/// </summary>
	public class AdvancedParameter
	{
		private string name;
		private object[] values;
		private object defaultValue;
		private bool isNotSupported;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameter"/> class.
		/// </summary>
        /// <param name="name"> The name of the parameter.</param>
		/// <param name="value">The value of the parameter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception> 
		/// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception> 
		public AdvancedParameter(string name, bool value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.name = name;
			// The bool is boxed into a one-element array, so ExtractValue reads it back from
			// Values[0]; DefaultValue stays null and IsNotSupported false.
			this.values = new object[] { value };
		}
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedParameter"/> class.
        /// </summary>
        /// <param name="name"> The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception> 
        /// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception> 
        public AdvancedParameter(string name, Int32 value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

            this.name = name;
            // Same one-element shape as the bool overload; the value is boxed as Int32, so reading
            // it back with any other integer type throws an InvalidCastException.
            this.values = new object[] { value };
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameter"/> class.
		/// </summary>
		/// <param name="name">The name of the parameter.</param>
		/// <param name="values">The values of the parameter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception> 
		/// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception> 
		public AdvancedParameter(string name, object[] values) : this(name, values, null, false)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdvancedParameter"/> class.
		/// </summary>
		/// <param name="name">The name of the parameter.</param>
		/// <param name="values">The values of the parameter.</param>
		/// <param name="defaultValue">The default value of the parameter.</param>
        /// <param name="isNotSupported">Indicates whether the parameter is not supported.</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception> 
		/// <exception cref="ArgumentException"><paramref name="name"/> is empty.</exception> 
		[JsonConstructor]
		public AdvancedParameter(string name, object[] values, object defaultValue, bool isNotSupported)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");

			this.name = name;
			// The array is stored, not copied, and Values hands out the same array, so the caller
			// must not change it afterwards.
			this.values = values;
			this.defaultValue = defaultValue;
			this.isNotSupported = isNotSupported;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the name of the parameter. Never returns null or empty string.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the values of the parameter.
		/// </summary>
		public object[] Values
		{
			get { return values; }
		}

		/// <summary>
		/// Gets the default value of the parameter.
		/// </summary>
		public object DefaultValue
		{
			get { return defaultValue; }
		}

        /// <summary>
        /// Gets a value indicating whether the parameter is not supported.
        /// </summary>
        public bool IsNotSupported
        {
			get { return isNotSupported; }
        }

		#endregion
	}

	#endregion
}
