/*
 * Immutable pair of a callback caller string and an optional callback option, stored as given with
 * no validation; a null option stays null.
 */
using Daldalio.Adaxes.Directory.ServerInfo;

namespace Daldalio.Adaxes.Web.Common.Directory.UserAdvancedParameters
{
	public class CallbackOptions
	{
		private string callbackCaller;
		private CallbackOption? callbackOption;

		public CallbackOptions( string callbackCaller, CallbackOption? callbackOption )
		{
			this.callbackCaller = callbackCaller;
			this.callbackOption = callbackOption;
		}

		public string CallbackCaller
		{
			get
			{
				return this.callbackCaller;
			}
		}

		public CallbackOption? CallbackOption
		{
			get
			{
				return this.callbackOption;
			}
		}
	}
}
