/*
 * Describes a date-time parameter with optional time editing and date bounds, reporting Type as
 * DateTime.
 */
namespace Daldalio.Adaxes.Models.Parameters
{
	public class ParameterDateTimeInfoDto : ParameterInfoDtoBase
	{
        private readonly bool allowChangeTime;
        /// <summary>
        /// Bounds are untyped objects passed through unchanged; nothing here checks their type or
        /// that minDate precedes maxDate.
        /// </summary>
        private readonly object minDate;
        private readonly object maxDate;

		public ParameterDateTimeInfoDto(string id, string name, string displayName, object defaultValue, string hint, string helpText, bool allowChangeTime, object minDate, object maxDate)
			: base(id, name, displayName, defaultValue, hint, helpText)
		{
            this.allowChangeTime = allowChangeTime;
            this.minDate = minDate;
            this.maxDate = maxDate;
		}

		public override ParameterType Type => ParameterType.DateTime;

        public bool AllowChangeTime => allowChangeTime;

        public object MinDate => minDate;

        public object MaxDate => maxDate;

        /// <summary>
        /// Fixed to false for every instance, unlike the directory-object parameter, where the
        /// caller chooses.
        /// </summary>
        public bool AllowEmptyValue => false;
    }
}
