using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.Base;


///<summary>
///New configuration dialog
///</summary>
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig
{
    internal class NewConfigDialogDesigner : GenericExecutorForm<DialogData>
    {
    }
}
