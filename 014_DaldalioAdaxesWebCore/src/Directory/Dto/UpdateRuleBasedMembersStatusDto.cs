/*
 * Reports whether an update runs, its nullable last update time, and whether Entra ID sync is
 * required.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class UpdateRuleBasedMembersStatusDto
    {
        public bool Running { get; set; }

        public DateTime? LastUpdateTime { get; set; }

        public bool EntraIdSyncRequired { get; set; }
    }
}
