using Daldalio.Adaxes.Web.Configuration.Home.Base;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
    /// <summary>
    /// The mailbox creation parameters the view binds to: the alias and the target database, each
    /// with whether it is hidden from the web interface's users and whether its value is used.
    /// </summary>
    internal interface IViewModel
    {
        string Alias { get; set; }

        bool AliasHideFromUI { get; set; }

        bool AliasUseValue { get; set; }

        string TargetDbDisplay { get; set; }

        string TargetDbId { get; set; }

        StorageSelectOption TargetDbSelectOption { get; set; }

        bool TargetDbHideFromUI { get; set; }

        bool TargetDbUseValue { get; set; }

        bool TargetDbClearEnabled { get; set; }
    }
}
