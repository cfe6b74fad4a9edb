/*
 * Page contract exposing postback and async postback state, the async source element ID, validity,
 * title and URL. It displays single and batch operation results, loads controls by path and
 * registers query-string state clients.
 */
using Daldalio.Adaxes.Web.Common.Controls;
using System.Security.Principal;

namespace Daldalio.Adaxes.Web.Common.Pages
{
	public interface IPage : IView
	{
		bool IsPostBack { get; }
        bool IsInAsyncPostBack { get; }
        string AsyncPostBackSourceElementID { get; }

		bool IsValid { get; }
		string Title { get; set; }
		string Url { get; }

		void DisplayResult(OperationResult operationResult);
		void DisplayResult(BatchOperationResult batchOperationResult);
		IControl LoadControl(string controlPath);

        void RegisterRequiresQueryStringState(IQueryStringStateClient client);
	}
}
