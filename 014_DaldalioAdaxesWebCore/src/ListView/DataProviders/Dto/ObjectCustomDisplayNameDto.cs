/*
 * Pairs a directory object GUID with a display name to show for it.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

public class ObjectCustomDisplayNameDto
{
    public Guid ObjectGuid { get; set; }

    public string DisplayName { get; set; } = null!;
}
