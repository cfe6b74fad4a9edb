/*
 * Carries one password synchronization's target object, options and the warnings collected along
 * the way.
 */
using System.Collections.Generic;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class SynchronizePasswordContext
{
    public List<string> Warnings { get; } = [];


    public required IAdmObject Object { get; init; }

    public SynchronizePasswordOptions Options { get; set; }
}
