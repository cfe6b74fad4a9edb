/*
 * Displays a mailbox database distinguished name by looking up its Exchange configuration object
 * through the service context and showing that object's display name.
 */
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Schema.Syntaxes;

internal class MailboxDatabaseDNSyntax : DNSyntax
{
    public MailboxDatabaseDNSyntax(IAdmServiceContext serviceContext) : base(SyntaxType.MailboxDatabaseDN, serviceContext)
    {
    }

    protected override string ToDisplayStringCore(object value, LocalizationContext context)
    {
        ExceptionHelper.ThrowIfNull(context, nameof(context));

        var objectDN = ToStringCore(value, context);
        // An empty or null DN is returned unchanged, without any lookup.
        if (string.IsNullOrEmpty(objectDN))
        {
            return objectDN;
        }

        var queries = (IAdmExchangeQueries)ServiceContext.GetServiceObject(
            ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_EXCHANGEQUERIES);

        var reference = queries.GetConfigurationObject(
            objectDN, 
            ExchangeConfigurationObjectReferenceType.MailboxDatabase);
        // When no mailbox database matches the DN, the base DN display is used instead.
        if (reference == null)
        {
            return base.ToDisplayStringCore(value, context);
        }
        else
        {
            return reference.GetDisplayName(ServiceContext, false);
        }
    }
}
