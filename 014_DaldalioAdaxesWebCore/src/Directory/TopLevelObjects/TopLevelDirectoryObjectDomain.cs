/*
 * Wraps a managed domain's info together with a lazily loaded directory object, so a domain can be
 * listed without loading its object. ToDto builds the DTO from the domain info alone and never
 * reads the lazy object. The display name is replaced only when CustomDisplayName is non-null.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using System;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

/// <summary>
/// Top-level directory object for domains
/// </summary>
public class TopLevelDirectoryObjectDomain : TopLevelDirectoryObject
{
    private readonly ManagedDomainInfo domainInfo;
    private readonly Lazy<IDirectoryObject> @object;

    public TopLevelDirectoryObjectDomain(ManagedDomainInfo domainInfo, Lazy<IDirectoryObject> @object)
    {
        ExceptionHelper.ThrowIfNull(domainInfo, nameof(domainInfo));
        ExceptionHelper.ThrowIfNull(@object, nameof(@object));

        this.domainInfo = domainInfo;
        this.@object = @object;
    }

    /// <summary>
    /// Value runs the factory on first access. With the default Lazy mode the factory runs once,
    /// and any exception it throws is cached and rethrown on later reads.
    /// </summary>
    public override IDirectoryObject Object => this.@object.Value;

    /// <summary>
    /// Converts this instance to a directory object DTO.
    /// </summary>
    public override DirectoryObjectDto ToDto(CreateDirectoryObjectDtoParameters createObjParams)
    {
        var dto = this.domainInfo.ToDto();

        if (this.CustomDisplayName != null)
        {
            dto.DisplayName = this.CustomDisplayName;
        }

        return dto;
    }
}
