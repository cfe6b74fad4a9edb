/*
 * Supplies false for four listed boolean properties whenever they were requested but the next
 * handler in the chain returned nothing for them; every value the chain does return is kept.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues
{
    [ServiceRegistration]
    public class ForceDefaultValuePropertiesValueHandler : DirectoryPropertyValueHandler
    {
		/// <summary>
		/// Keys compare case-insensitively; the result key uses this table's spelling, not the
		/// caller's.
		/// </summary>
		private static readonly Dictionary<string, object> defaultValues = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "allowExternalSenders", false },
            { "autoSubscribeNewMembers", false },
            { "hideFromOutlookClients", false },
            { "isAssignableToRole", false }
        };

        public ForceDefaultValuePropertiesValueHandler(IDirectoryPropertyValueHandler next) : base(next)
        {
        }

        public async override System.Threading.Tasks.Task<GetPropertyValuesResultDto> GetValuesAsync(IDirectoryObject obj, System.Collections.Generic.ISet<string> properties)
        {
            // The requested names are recorded before calling the next handler because handlers
            // can remove names from the shared set, as GetPropertiesToFetch does; the names stay
            // in the set so the chain may still return real values.
            List<string>? requestedProps = null;
            foreach (var prop in defaultValues)
            {
                if (properties.Contains(prop.Key))
                {
                    requestedProps ??= new List<string>();
                    requestedProps.Add(prop.Key);
                }
            }

            var result = await Next.GetValuesAsync(obj, properties);
            if (requestedProps != null)
            {
                foreach (var propName in requestedProps)
                {
                    // TryAdd keeps any value already returned; e.g. a missing
                    // hideFromOutlookClients becomes [false].
                    result.Values.TryAdd(propName, [defaultValues[propName]]);
                }
            }

            return result;
        }

        public override void SetModifications(IDictionary<string, Models.Directory.DirectoryPropertyModificationDto> modifications, IDirectoryObject obj)
        {
            Next.SetModifications(modifications, obj);
        }
    }
}
