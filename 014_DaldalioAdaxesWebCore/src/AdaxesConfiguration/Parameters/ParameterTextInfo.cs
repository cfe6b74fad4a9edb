/*
 * Describes a text parameter. It can be numeric with an integer minimum and maximum, carries a
 * LimitText integer, and may allow an empty value; its Type is always Text.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterTextInfo : ParameterInfo
	{
		public ParameterTextInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			bool numeric,
			int minNumericValue,
			int maxNumericValue,
			bool allowEmptyValue,
			int limitText)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.numeric = numeric;
			// The range is stored even when numeric is false, and nothing checks that the minimum
			// is at most the maximum.
			this.minNumericValue = minNumericValue;
			this.maxNumericValue = maxNumericValue;

			this.allowEmptyValue = allowEmptyValue;
			// Stored as given; this class gives no meaning to zero or negative values.
			this.limitText = limitText;
		}

		#region Properties

		public override ParameterType Type => ParameterType.Text;

		public bool Numeric
		{
			get
			{
				return numeric;
			}
		}

		public int MinNumericValue
		{
			get
			{
				return minNumericValue;
			}
		}

		public int MaxNumericValue
		{
			get
			{
				return maxNumericValue;
			}
		}


		public int LimitText
		{
			get
			{
				return limitText;
			}
		}

		public bool AllowEmptyValue
		{
			get
			{
				return allowEmptyValue;
			}
		}

		#endregion

		private readonly bool numeric;

		private readonly int minNumericValue;
		private readonly int maxNumericValue;

		private readonly int limitText;

		private readonly bool allowEmptyValue;
	}
}
