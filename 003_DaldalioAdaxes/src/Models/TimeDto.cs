/*
 * Hour and minute pair whose ranges are enforced by data-annotations validation, not on
 * assignment.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Models;

public class TimeDto
{
    [Range(0, 23)]
    public int Hours { get; set; }

    [Range(0, 59)]
    public int Minutes { get; set; }
}
