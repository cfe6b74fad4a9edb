/*
 * Carries property values read from the directory together with a list of per-value failures that
 * starts empty.
 */
using Daldalio.Adaxes.Models.Directory;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class GetPropertyValuesResultDto
    {
        public DirectoryPropertyCollection Values { get; }

        public IList<GetPropertyValuesFailureDto> Failures { get; } = [];

        public GetPropertyValuesResultDto(DirectoryPropertyCollection values)
        {
            // A null collection becomes an empty one, so Values is never null.
            Values = values ?? new DirectoryPropertyCollection();
        }
    }
}
