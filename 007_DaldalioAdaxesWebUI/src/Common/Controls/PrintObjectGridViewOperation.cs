/*
 * Link operation for selected grid rows, titled with the Print resource string, whose
 * CreateExecutor returns a new PrintObjectOperationExecutor on every call.
 */
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class PrintObjectGridViewOperation : LinkGridViewOperation
	{
		public PrintObjectGridViewOperation()
		{
			this.Title = Resources.Strings.Print;
		}

		protected override IGridViewSelectedRowOperationExecutor CreateExecutor()
		{ return new PrintObjectOperationExecutor(); }
	}
}
