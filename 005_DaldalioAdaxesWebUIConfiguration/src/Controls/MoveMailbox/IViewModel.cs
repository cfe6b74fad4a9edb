using System.ComponentModel;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.WinForms.Common.MVP;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
    /// <summary>
    /// The mailbox move parameters the view binds to: the move mode, the target and archive
    /// databases (how each is selected, which one, its display name, whether its panel and its clear
    /// button are enabled) and the bad and large item limits as typed, each with whether it is
    /// hidden from the web interface's users.
    /// </summary>
    internal interface IViewModel : IWinModel
    {
        MoveMailboxMode Mode { get; set; }

        bool ModeHideFromUI { get; set; }

        string TargetDbId { get; set; }

        string TargetDbDisplay { get; set; }

        bool TargetDbHideFromUI { get; set; }

        StorageSelectOption TargetDbSelectOption { get; set; }

        bool TargetDbEnabled { get; set; }

        bool TargetDbClearEnabled { get; set; }

        string ArchiveDbId { get; set; }

        string ArchiveDbDisplay { get; set; }

        bool ArchiveDbHideFromUI { get; set; }

        StorageSelectOption ArchiveDbSelectOption { get; set; }

        bool ArchiveDbEnabled { get; set; }

        bool ArchiveDbClearEnabled { get; set; }

        string BadItemLimit { get; set; }

        bool BadItemLimitHideFromUI { get; set; }

        string LargeItemLimit { get; set; }

        bool LargeItemLimitHideFromUI { get; set; }
    }
}
