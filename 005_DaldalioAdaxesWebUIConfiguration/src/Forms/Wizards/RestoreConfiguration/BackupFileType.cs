/*
 * Kinds of file the restore wizard reads; ZipBackupFile is 0, the default.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    enum BackupFileType
    {
        ZipBackupFile,
        ConfigurationFile
    }
}
