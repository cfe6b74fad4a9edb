/*
 * Revokes a user's Microsoft 365 sign-in sessions through Microsoft Graph and copies the new
 * sign-in validity timestamp to the backend store. A property awaiter is created before the revoke
 * call; its predicate accepts only a non-null value that differs from the previous one. After the
 * blocking call it waits for that change, and only if one arrives is a user object carrying just
 * that property synced.
 */
using System;
using System.Linq.Expressions;

using Microsoft.Graph.Beta.Users.Item.RevokeSignInSessions;
using Microsoft.Kiota.Abstractions;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
	internal static class RevokeM365SignInSessionsAzureADExecutor
	{
		public static void Execute(
			AdsPath objectPath,
			AzureADDirectoryConnector connector,
			DirectoryConnectorOperationContext context)
		{
			ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
			// The first overload checks the path for null and bundles it with the connector and
			// context; the second does the work.
			Execute(new AzureADOperationData(objectPath, connector, context));
		}

		public static void Execute(AzureADOperationData data)
		{
			Expression<Func<Microsoft.Graph.Beta.Models.User, object>> expressionInfo = u => u.SignInSessionsValidFromDateTime;
			var dateTimeOffsetOperation = new AzureADUserChangePropertyAwaiter<DateTimeOffset?>(
				data,
				expressionInfo,
				(prevValue, newValue) => newValue.HasValue && prevValue != newValue);

			// Runs the Graph request synchronously through ExecuteSync.
			data.Client.Users[data.ObjectId]
				.RevokeSignInSessions.PostAsRevokeSignInSessionsPostResponseAsync()
				.ToComException()
				.ExecuteSync();

			DateTimeOffset? signInSessionsValidFromDateTime;
			// If no change is seen, nothing is synced and the method returns normally.
			if (dateTimeOffsetOperation.WaitForValueChange(out signInSessionsValidFromDateTime))
			{
				var user = new Microsoft.Graph.Beta.Models.User()
				{
					Id = data.ObjectId,
					SignInSessionsValidFromDateTime = signInSessionsValidFromDateTime,
				};

				AzureADPropertySyncer.SyncUserToBackendStore(
					data,
					user,
					expressionInfo,
					true);
			}
		}
	}
}
