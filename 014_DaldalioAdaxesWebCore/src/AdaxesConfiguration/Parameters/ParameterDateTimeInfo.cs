/*
 * Describes a date-time parameter with a flag for whether the time part may be changed, plus lower
 * and upper date bounds; its Type is always DateTime.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters
{
	public class ParameterDateTimeInfo : ParameterInfo
	{
		public ParameterDateTimeInfo(
			string id,
			string name,
			string displayName,
			object defaultValue,
			string hint,
			string helpText,
			bool allowChangeTime,
			object minDate,
			object maxDate)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
			this.allowChangeTime = allowChangeTime;
			// The bounds are untyped objects stored as given. Either may be null, and nothing
			// checks that minDate comes before maxDate.
			this.minDate = minDate;
			this.maxDate = maxDate;
		}

		#region Properties

		public override ParameterType Type => ParameterType.DateTime;

		public bool AllowChangeTime
		{
			get
			{
				return allowChangeTime;
			}
		}

		public object MinDate
		{
			get
			{
				return minDate;
			}
		}

		public object MaxDate
		{
			get
			{
				return maxDate;
			}
		}

		#endregion

		private readonly bool allowChangeTime;
		private readonly object minDate;
		private readonly object maxDate;
	}
}
