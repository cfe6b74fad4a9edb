/*
 * Request payload for one column filter: a required column name and the text to match.
 */
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ListView.Dto;

public class ListViewColumnFilterDto
{
    [Required]
    public string Column { get; set; }

    [Required]
    public string Value { get; set; }
}
