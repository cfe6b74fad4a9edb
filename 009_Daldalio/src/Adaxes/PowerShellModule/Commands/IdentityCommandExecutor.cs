/*
 * Base for executors whose commands carry Identity and Partition. It resolves the identity through
 * IdentityResolver and, when -Partition is given, warns if the object lies in another naming
 * context. The first overload builds the resolving context from the command, and the second
 * overload resolves it and runs the check. The object's partition is the deepest RootDSE naming
 * context that contains its DN.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    internal abstract class IdentityCommandExecutor<T> : BaseCommandExecutor<T>
        where T : class, IIdentityCommand
    {
        internal IdentityCommandExecutor(T command)
            : base(command)
        {
        }

        protected ADEntity FetchADEntityByIdentity(ICollection<string> properties, ADEntityTypeDescriptor typeDescriptor)
        {
            // With null properties nothing is added, so only the descriptor's default properties
            // are requested.
            var context = new IdentityResolvingContext(Connection, Command.Identity, typeDescriptor);
            if (properties != null)
            {
                context.Properties.AddRange(properties);
            }
            context.Partition = Command.Partition;
            return FetchADEntityByIdentity(context);
        }

        protected ADEntity FetchADEntityByIdentity(IdentityResolvingContext context)
        {
            ADEntity res = IdentityResolver.ResolveIdentity(context);
            // The check runs only when -Partition is set, and only for results that are ADObjects.
            if(context.Partition != null)
            {
                var adObject = res as ADObject;
                if(adObject != null)
                {
                    WriteWarningIfObjectFromDifferentPartition(adObject, context.Identity, context.Partition);
                }
            }
            return res;
        }

        private void WriteWarningIfObjectFromDifferentPartition(ADObject adObject, object identity, string partition)
        {
            // Only DN-based paths can be compared with naming contexts; other path types produce
            // no warning.
            if(adObject.AdsPath.PathType == AdsPathType.DN)
            {
                // If either DN fails to parse, the warning is dropped but the resolved object is
                // still returned.
                try
                {
                    var objectPartition = GetParentPartition(new DN(adObject.AdsPath.DN));
                    var providedPartition = new DN(partition);
                    // A null objectPartition means no naming context contains the DN, and then no
                    // warning is written.
                    if(objectPartition != null && !objectPartition.Equals(providedPartition))
                    {
                        var warning = string.Format(CultureInfo.CurrentCulture, Strings.WarningObjectFromAnotherPartitionTemplate,
                            identity, objectPartition, partition);
                        Command.WriteWarning(warning);
                    }
                }
                catch (InvalidDNException)
                {
                    // do nothing, no -Partition warning will be displayed
                }
            }
        }

        private DN GetParentPartition(DN objectDN)
        {
            DN parentPartition = null;
            // The deepest match wins. For CN=X,CN=Configuration,DC=a,DC=b, both DC=a,DC=b (2 RDNs)
            // and CN=Configuration,DC=a,DC=b (3 RDNs) contain it, so the latter is kept. A DN
            // equal to a naming context counts as inside it.
            foreach(string partitionName in Connection.RootDse.NamingContexts)
            {
                var nc = new DN(partitionName);
                if(objectDN.IsDescendantOf(nc) || nc.Equals(objectDN))
                {
                    if(parentPartition == null || parentPartition.Rdns.Count < nc.Rdns.Count)
                    {
                        parentPartition = nc;
                    }
                }
            }

            return parentPartition;
        }
    }
}
