using System.Configuration;
using System.Reflection;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    /// <summary>
    ///   Provides values that specify the mode for operation of moving mail mailbox between stores.<br />
    ///   <seealso cref="ConfigurationValidatorAttribute" />
    ///   <seealso cref="PropertyInfo.GetValue(object, object[])" />
    ///   <seealso cref="PropertyInfo.SetValue(object, object, object[])" />
    /// </summary>
    /// <remarks>
    ///   This enum is shared between WebUI and web configuration.
    /// </remarks>
    public enum MoveMailboxMode
    {
        /// <summary>
        ///   Specifies that both Primary and the Archive mailboxes should be moved if the user has such. The default option.
        /// </summary>
        PrimaryAndArchive = 0,

        /// <summary>
        ///   Specifies that only Primary mailbox should be moved.
        /// </summary>
        PrimaryOnly = 1,

        /// <summary>
        ///   Specifies that only Archive mailbox should be moved.
        /// </summary>
        ArchiveOnly = 2
    }
}
