/*
 * Extends a binary blob DTO with a data URL for previewing it.
 */
using System;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class BinaryBlobPreviewDto : BinaryBlobDto
    {
        public string DataUrl { get; set; }


        /// <summary>
        /// Copies the id, type, size and data from the given blob; a null blob, or a null or empty
        /// URL, throws.
        /// </summary>
        public static BinaryBlobPreviewDto Create(BinaryBlobDto value, string dataUrl)
        {
            ExceptionHelper.ThrowIfNull(value, nameof(value));
            ExceptionHelper.ThrowIfNullOrEmpty(dataUrl, nameof(dataUrl));

            return new BinaryBlobPreviewDto
            {
                Id = value.Id,
                Type = value.Type,
                Size = value.Size,
                Data = value.Data,

                DataUrl = dataUrl
            };
        }
    }
}
