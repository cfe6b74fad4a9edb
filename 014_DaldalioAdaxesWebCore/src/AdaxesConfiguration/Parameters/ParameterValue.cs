/*
 * Generic holder of a typed parameter value, returned typed through Value and boxed as object
 * through GetValue.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterValue<T> : ParameterBaseValue
	{
		public ParameterValue(ParameterType type, string name, T value)
			: base(type, name)
		{
			this.value = value;
		}

		public override object GetValue()
		{
			return value;
		}

		#region Properties

		public T Value { get => value; }

		#endregion

		private readonly T value;
	}
}
