/*
 * Represents one named advanced Web UI parameter: a name, an array of values, an optional default
 * value and a not-supported flag. Every constructor passes the name to
 * ExceptionHelper.ThrowIfNullOrEmpty before storing anything.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
	public class AdvancedParameter
	{
		private string name;

		private object[] values;

		private object defaultValue;

		private bool isNotSupported;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public object[] Values
		{
			get
			{
				return values;
			}
		}

		public object DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}

		public bool IsNotSupported
		{
			get
			{
				return isNotSupported;
			}
		}

		/// <summary>
		/// The bool and int forms wrap the single value in a one-element array and leave the
		/// default null and the flag false.
		/// </summary>
		public AdvancedParameter(string name, bool value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			values = new object[1] { value };
		}

		public AdvancedParameter(string name, int value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			values = new object[1] { value };
		}

		/// <summary>
		/// Chains to the full constructor with a null default and the flag false. The values array
		/// is stored without a check and may be null.
		/// </summary>
		public AdvancedParameter(string name, object[] values)
			: this(name, values, null, false)
		{
		}

		/// <summary>
		/// Json.NET calls this constructor when deserializing, matching JSON properties to these
		/// parameter names.
		/// </summary>
		[JsonConstructor]
		public AdvancedParameter(string name, object[] values, object defaultValue, bool isNotSupported)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(name, "name");
			this.name = name;
			this.values = values;
			this.defaultValue = defaultValue;
			this.isNotSupported = isNotSupported;
		}
	}
}
