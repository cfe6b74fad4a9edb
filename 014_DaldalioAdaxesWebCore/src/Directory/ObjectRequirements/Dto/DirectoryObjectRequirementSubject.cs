/*
 * Kinds of subject a requirement targets, from any object or location to specific object kinds,
 * mailbox kinds and reports.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto
{
    public enum DirectoryObjectRequirementSubject
    {
        Object,
        Location,
        User,
        Group,
        Computer,
        GroupMember,
        MailboxLinked,
        MailboxRoom,
        MailboxEquipment,
        Report,
    }
}
