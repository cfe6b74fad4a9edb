/*
 * Resolves the effective property pattern items for directory objects and turns each merged item
 * into a DTO holding its property name, default value, info mode and help text. Handle chooses
 * between two paths. A single unbound child key is turned into an object by GetUnboundChildAsync,
 * and its patterns are read in create mode. Any other set of keys goes straight to the pattern
 * provider, and its patterns are read in edit mode. ConvertToEffectiveItems then calls
 * GetDefaultValue once per item, which drops defaults not meant for the current mode and, for one
 * property, swaps a SID default for a distinguished name.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using MediatR;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Dto = Daldalio.Adaxes.Web.App.Directory.Dto;
using PatternDto = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.PropertyPatterns;

[ServiceRegistration(typeof(IRequestHandler<GetEffectivePropertyPatternsRequest, IList<Dto.EffectivePropertyPatternItemDto>>))]
public class PropertyPatternsRequestHandler
    : DirectoryObjectRequestHandlerBase
    , IRequestHandler<GetEffectivePropertyPatternsRequest, IList<Dto.EffectivePropertyPatternItemDto>>
{
    private readonly IEffectivePropertyPatternProvider propertyPatternProvider;
    private readonly IDirectoryObjectProvider objectProvider;

    public PropertyPatternsRequestHandler(
        IDirectoryObjectRequestHandlerContext context,
        IEffectivePropertyPatternProvider propertyPatternProvider,
        IDirectoryObjectProvider objectProvider
    ) : base(context)
    {
        this.propertyPatternProvider = propertyPatternProvider;
        this.objectProvider = objectProvider;
    }


    public async Task<IList<Dto.EffectivePropertyPatternItemDto>> Handle(
        GetEffectivePropertyPatternsRequest request,
        CancellationToken cancellationToken
    )
    {
        if (request == null) {
            throw new ArgumentNullException(nameof(request));
        }

        // An empty key array returns an empty result at once, and the pattern provider is not
        // called.
        if (request.DirectoryObjects.Length == 0) {
            return Array.Empty<Dto.EffectivePropertyPatternItemDto>();
        }

        // Only a request with exactly one key is checked for an unbound child. With two or more
        // keys, the keys go to the provider unchanged and defaults are judged in edit mode.
        if (request.DirectoryObjects.Length == 1 && IsUnboundChild(request.DirectoryObjects[0], out ChildDirectoryObjectInfo info)) {
            IDirectoryObject @object = await GetUnboundChildAsync(info);
            PropertyPatternItemMergeResult[] mergeResults = await propertyPatternProvider.GetEffectivePropertyPatternItemsAsync(@object);
            return ConvertToEffectiveItems(mergeResults, true);
        } else {
            PropertyPatternItemMergeResult[] mergeResults = await propertyPatternProvider.GetEffectivePropertyPatternItemsAsync(request.DirectoryObjects);
            return ConvertToEffectiveItems(mergeResults, false);
        }
    }

    /// <summary>
    /// The output keeps the provider's order and count. isCreateObjectMode picks which generation
    /// flag GetDefaultValue tests.
    /// </summary>
    private IList<Dto.EffectivePropertyPatternItemDto> ConvertToEffectiveItems(PropertyPatternItemMergeResult[] mergeResults, bool isCreateObjectMode)
    {
        List<Dto.EffectivePropertyPatternItemDto> effectiveItems = new List<Dto.EffectivePropertyPatternItemDto>(mergeResults.Length);
        foreach (PropertyPatternItemMergeResult mergeResult in mergeResults) {
            // The cast requires every merged item to be a DefaultPropertyPatternItemDto. Any other
            // type throws InvalidCastException here.
            PatternDto.DefaultPropertyPatternItemDto mergedItem = (PatternDto.DefaultPropertyPatternItemDto)mergeResult.MergedItem;
            DirectoryValueDto defaultValue = GetDefaultValue(mergedItem, isCreateObjectMode);
            var effectiveItem = new Dto.EffectivePropertyPatternItemDto(mergedItem.PropertyName) {
                DefaultValue = defaultValue,
                PropertyInfoMode = mergedItem.PropertyInfoMode,
                CustomHelpText = mergedItem.CustomHelpText,
            };

            effectiveItems.Add(effectiveItem);
        }

        return effectiveItems;
    }

    private DirectoryValueDto GetDefaultValue(PatternDto.DefaultPropertyPatternItemDto item, bool isCreateObjectMode)
    {
        object defaultValue = item.DefaultValue;
        if (defaultValue == null) {
            return null;
        }
        PropertyPatternDefaultValueGenerationOptions currentMode = isCreateObjectMode
            ? PropertyPatternDefaultValueGenerationOptions.GenerateOnCreate
            : PropertyPatternDefaultValueGenerationOptions.GenerateOnEdit;
        // The options are flags, so a default survives only if the item's options include the
        // current mode. For example, options holding only GenerateOnCreate yield null when
        // editing.
        if ((item.DefaultValueGenerationOptions & currentMode) == 0) {
            return null;
        }

        // For this property, a string default that parses as a SID is replaced by the
        // distinguished name of the matching object. If parsing fails, or the lookup throws (the
        // exception is swallowed), the original string is returned unchanged.
        if (string.Compare(item.PropertyName, "adm-UserOrGroupThatCanJoinComputerToDomain", StringComparison.OrdinalIgnoreCase) == 0) {
            if (defaultValue is string sidValue && Sid.TryParse(sidValue, out Sid sid)) {
                DirectoryObjectKey objKey = new SidDirectoryObjectKey(sid);
                try {
                    IDirectoryObject obj = objectProvider.GetObject(objKey);
                    defaultValue = obj.GetObjectDN();
                } catch {
                }
            }
        }

        return DirectoryValueDto.Create(defaultValue);
    }
}
