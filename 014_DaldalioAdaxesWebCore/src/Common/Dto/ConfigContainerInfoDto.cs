/*
 * Identifies a configuration container by alias, distinguished name, display name and GUID.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class ConfigContainerInfoDto
    {
        public string Alias { get; set; }

        public string DN { get; set; }

        public string DisplayName { get; set; }

        public Guid Guid { get; set; }
    }
}
