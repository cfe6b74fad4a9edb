/*
 * A date range whose From and To are both marked required for model validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class DateRangeDto
    {
        [Required]
        public DateTime From { get; set; }

        [Required]
        public DateTime To { get; set; }
    }
}
