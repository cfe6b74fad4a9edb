/*
 * Supplies a CommandSender value: Client, Service or InternalTrustee.
 */
#nullable enable
namespace Daldalio.Adaxes.CommandPipeline;

internal interface ICommandSenderProvider
{
    CommandSender GetCommandSender();
}
