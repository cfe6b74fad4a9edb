/*
 * Holds a mailbox folder's name and folder type as two string properties using the string
 * converter. Instances are either filled by loading or built with both values, which are then
 * marked unmodified.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class MailboxFolderStatisticsPropertySet : PSPropertySet
{
    public const string CalendarFolderType = "Calendar";

    const string NameName = "Name";
    const string FolderTypeName = "FolderType";

    public MailboxFolderStatisticsPropertySet(string name, string folderType)
        : this()
    {
        Name = name;
        FolderType = folderType;

        // Marking after the assignments makes the given values the baseline, not pending changes.
        MarkAllPropertiesAsUnmodified();
    }

    public MailboxFolderStatisticsPropertySet()
    {
        Properties.Add(
            NameName,
            new PSProperty(NameName, PrimitivesPSPropertyConverter.StringConverter)
        );

        Properties.Add(
            FolderTypeName,
            new PSProperty(FolderTypeName, PrimitivesPSPropertyConverter.StringConverter)
        );
    }

    public string Name
    {
        get { return Properties[NameName].GetValueAs<string>(); }
        // The setters are private, so code outside this class cannot assign Name or FolderType
        // directly.
        private set { Properties[NameName].Value = value; }
    }

    public string FolderType
    {
        get { return Properties[FolderTypeName].GetValueAs<string>(); }
        private set { Properties[FolderTypeName].Value = value; }
    }
}
