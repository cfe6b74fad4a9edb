/*
 * Abstract base for a named, typed parameter value. Subclasses supply the value through GetValue,
 * and ValidationError is the only member that can change after construction.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public abstract class ParameterBaseValue
	{
		protected ParameterBaseValue(ParameterType type, string name)
		{
			this.type = type;
			this.name = name;
		}

		public abstract object GetValue();

		#region Properties

		public ParameterType Type
		{
			get
			{
				return type;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Null until a caller assigns an error; the class never sets it itself.
		/// </summary>
		public string ValidationError
		{
			get
			{
				return validationError;
			}
			set
			{
				validationError = value;
			}
		}

		#endregion

		private readonly ParameterType type;
		private readonly string name;
		private string validationError;
	}
}
