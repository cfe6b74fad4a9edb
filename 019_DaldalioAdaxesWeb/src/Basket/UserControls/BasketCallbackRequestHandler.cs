/*
 * Handles callback requests for the basket through one operation, SetBasketPersistState, which
 * stores in the current user's UI settings whether basket items persist.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Basket.UserControls
{
	public class BasketCallbackRequestHandler : CallbackRequestHandler
	{
		public const string Key = "BasketRequestHandler";

		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			return new CallbackRequestOperationExecutor[] 
			{
				new SetBasketPersistStateOperation()
			};
		}

		private class SetBasketPersistStateOperation : CallbackRequestOperationExecutor
		{
			private const string operationName = "SetBasketPersistState";
			private const string valueArgumentName = "Value";

			public override string OperationName
			{
				get { return operationName; }
			}

			/// <summary>
			/// Loads the user's settings, changes only PersistItems and saves the whole settings
			/// object back, so the other settings are written back as they were loaded.
			/// </summary>
			public override object Execute(IDictionary<string, object> arguments, IHttpContext context)
			{
				if (arguments == null)
				{
					throw new ArgumentNullException("arguments");
				}
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// The Value argument is required: true keeps the basket between sessions.
				bool persistState = GetArgument<bool>(arguments, valueArgumentName, true);

				var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(context);
				UserUISettings settings = userInfo.LoadUserSettings(context);
				settings.Basket.PersistItems = persistState;
				userInfo.SaveUISettings(settings, context);

				return null;
			}
		}
	}
}
