/*
 * Extension that filters directory object DTOs down to those whose object type the host
 * application restrictions mark as readable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Common;

public static class HostApplicationRestrictionsExtensions
{
    public static DirectoryObjectDto[] ReadableOnly(this IHostApplicationRestrictions instance, DirectoryObjectDto[] objects)
    {
        ExceptionHelper.ThrowIfNull(instance, nameof(instance));
        ExceptionHelper.ThrowIfNull(objects, nameof(objects));

        // The list is created lazily: while every object seen so far is readable, result stays
        // null and the input array itself is returned.
        List<DirectoryObjectDto> result = null;

        for (int i = 0; i < objects.Length; i++)
        {
            if (instance.IsObjectTypeReadable(objects[i].ObjectType))
            {
                result?.Add(objects[i]);
            }
            else if (result == null)
            {
                if (objects.Length == 1)
                {
                    // A single unreadable object gives an empty array without allocating a list.
                    return Array.Empty<DirectoryObjectDto>();
                }

                // The first unreadable object, at index i, triggers copying of the readable prefix
                // 0..i-1. For example, with [a, b, c] and b unreadable, a is copied here and c is
                // added later, giving [a, c].
                result = new List<DirectoryObjectDto>(objects.Length - 1);

                if (i > 0)
                {
                    result.AddRange(new ReadOnlySpan<DirectoryObjectDto>(objects, 0, i));
                }
            }
        }

        return result == null ? objects : result.ToArray();
    }
}
