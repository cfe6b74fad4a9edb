/*
 * Link operation for selected grid rows, titled SendMail, that builds a SendMailOperationExecutor
 * and is also hidden when the web configuration disables the send mail component.
 */
using Daldalio.Adaxes.Web.Common.Controls;
using ClientScript = Daldalio.Adaxes.Web.UI.ClientSide.ClientStrings;
using WebConfiguration = Daldalio.Adaxes.Web.Configuration.WebInterfaceSection;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class SendMailGridViewOperation : LinkGridViewOperation
	{
		public SendMailGridViewOperation()
		{
			this.Title = Resources.Strings.SendMail;
		}

		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{ return new SendMailOperationExecutor(); }

		public override void UpdateVisibility()
		{
			// The base rules run first; this check can only turn visibility off, never back on.
			base.UpdateVisibility();
			if( !WebConfiguration.ReadOnlyInstance.SendMailComponent.Enabled )
			{
				this.Visible = false;
			}
		}
	}
}
