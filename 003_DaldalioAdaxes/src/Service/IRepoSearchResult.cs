/*
 * Defines a sequence of directory object DTOs returned by a search that also carries a Guid
 * identifier.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Service
{
	public interface IRepoSearchResult : IEnumerable<DirectoryObjectDto>
    {
        Guid Id { get; }
    }
}
