using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.Favorites.Controls
{
	/// <summary>
	/// Provides operations for a FavoriteTrigger control.
	/// </summary>
	public class FavoriteTriggerCallbackRequestHandler : CallbackRequestHandler
	{
		/// <summary>
		/// The unique key of this handler.
		/// </summary>
		public const string Key = "FavoriteTriggerHandler";

		/// <summary>
		/// Name of the argument that contains object identifier.
		/// </summary>
		private const string objectIdArgumentName = "ObjectId";

		/// <summary>
		/// Name of the argument that contains object name.
		/// </summary>
		private const string objectNameArgumentName = "ObjectName";

		/// <summary>
		/// Creates operation executors available for this handler.
		/// </summary>
		protected override ICollection<CallbackRequestOperationExecutor> CreateExecutors()
		{
			// Operation names Add and Remove are what the client callback script uses to pick an
			// executor.
			return new CallbackRequestOperationExecutor[]
				{
					new AddFavoriteExecutor(),
					new RemoveFavoriteExecutor()
				};
		}

		/// <summary>
		/// The object ID arrives Base64 encoded; malformed text makes Convert.FromBase64String
		/// throw FormatException.
		/// </summary>
		private static byte[] GetObjectId(IDictionary<string, object> arguments)
		{
			string objectId = GetArgument<string>(arguments, objectIdArgumentName, true);
			return Convert.FromBase64String(objectId);
		}

		/// <summary>
		/// Adds an object to favorites.
		/// </summary>
		private sealed class AddFavoriteExecutor : CallbackRequestOperationExecutor
		{
			private const string operationName = "Add";

			/// <summary>
			/// Gets a unique operation name which is used in a client callback script.
			/// </summary>
			public override string OperationName
			{
				get { return operationName; }
			}

			/// <summary>
			/// Executes the operation.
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

				byte[] objectId = GetObjectId(arguments);
				string objectName = GetArgument<string>(arguments, objectNameArgumentName, true);

				AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(context);
				// The name is passed along with the ID so the favourite can still be listed by
				// name when the object cannot be resolved later.
				user.FavoritesAccessor.AddObject(objectId, objectName);

				return null;
			}
		}

		/// <summary>
		/// Removes an object from favorites.
		/// </summary>
		private sealed class RemoveFavoriteExecutor : CallbackRequestOperationExecutor
		{
			private const string operationName = "Remove";

			/// <summary>
			/// Gets a unique operation name which is used in a client callback script.
			/// </summary>
			public override string OperationName
			{
				get { return operationName; }
			}

			/// <summary>
			/// Executes the operation.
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

				byte[] objectId = GetObjectId(arguments);

				AuthenticatedUserInfo user = AuthenticatedUserInfo.GetCurrentUserInfo(context);
				// Removal needs only the ID; no name argument is read.
				user.FavoritesAccessor.RemoveObject(objectId);

				return null;
			}
		}
	}
}
