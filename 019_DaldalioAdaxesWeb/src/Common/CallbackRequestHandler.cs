using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Common
{
	/// <summary>
	/// Basic implementation of <see cref="ICallbackRequestHandler"/>.
	/// </summary>
	public abstract class CallbackRequestHandler : ICallbackRequestHandler
	{
		#region Constants

		/// <summary>
		/// The key of error property in the result dictionary.
		/// </summary>
		public const string ErrorPropertyName = "Error";
		/// <summary>
		/// The key of error description property in the result dictionary.
		/// </summary>
		public const string ErrorDescriptionPropertyName = "ErrorDescription";

		#endregion Constants

		#region ICallbackRequestHandler Members

		/// <summary>
		/// Initializes the current instance and creates executors for specific operations.
		/// </summary>
		/// <remarks>
		/// This implementation initializes local members.
		/// If overridden, should also call the parent method.
		/// </remarks>
		void ICallbackRequestHandler.Init()
		{
			Init();
		}

		/// <summary>
		/// Performs the actions associated with the specified request.
		/// </summary>
		/// <param name="request">The request for callback to be processed.</param>
		/// <param name="context">The context of the request.</param>
		/// <returns>The data received from the request processing.</returns>
		object ICallbackRequestHandler.ProcessRequest(CallbackRequest request, IHttpContext context)
		{
			return ProcessRequest(request, context);
		}

		#endregion ICallbackRequestHandler Members

		#region Properties

		/// <summary>
		/// Determines whether anonymous access is allowed.
		/// </summary>
		/// <remarks>
		/// If this property returns <b>false</b> and the current user is anonymous, a security error will be produced.
		/// </remarks>
		protected virtual bool AllowAnonymousAccess { get { return false; } }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Initializes the current instance and creates executors for specific operations.
		/// </summary>
		/// <remarks>
		/// If overridden, should also call the parent method.
		/// </remarks>
		protected virtual void Init()
		{
			// Operation names are matched case-sensitively.
			executors = new Dictionary<string, CallbackRequestOperationExecutor>(StringComparer.Ordinal);
			foreach (CallbackRequestOperationExecutor executor in CreateExecutors())
			{
				// When two executors share a name, the first one returned by CreateExecutors wins
				// and later ones are ignored without error.
				if (!executors.ContainsKey(executor.OperationName))
				{
					executors.Add(executor.OperationName, executor);
				}
			}
		}

		/// <summary>
		/// Performs the actions associated with the specified request.
		/// </summary>
		/// <param name="request">The request for callback to be processed.</param>
		/// <param name="context">The context of the request.</param>
		/// <returns>The data received from the request processing.</returns>
		protected object ProcessRequest(CallbackRequest request, IHttpContext context)
		{
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			// Authentication is checked before the operation lookup, so an anonymous caller gets
			// 401 even for an unknown operation.
			if (!AllowAnonymousAccess && !context.CurrentUser.IsAuthenticated)
			{
				throw new HttpException((int)System.Net.HttpStatusCode.Unauthorized, Strings.AccessDenied);
			}

			CallbackRequestOperationExecutor executor;
			// executors is null until Init has run, so Init must be called before any request is
			// processed.
			if (!executors.TryGetValue(request.OperationName, out executor))
			{
				string msg = ExceptionHelper.FormatMessage(Strings.ErrorCallbackOperationNotSupportedTemplate, request.OperationName);
				throw new CallbackProcessingException(msg);
			}

			return executor.Execute(request.Arguments, context);
		}

		/// <summary>
		/// Gets the specified argument from the collection of arguments.
		/// </summary>
		/// <typeparam name="T">The type of argument.</typeparam>
		/// <param name="arguments">The collection of arguments.</param>
		/// <param name="name">The name of the argument to be found in the collection.</param>
		/// <param name="required">If <b>true</b> argument must present in the collection, else can be skipped.</param>
		/// <returns>The value of argument of specified type.</returns>
		internal static T GetArgument<T>(IDictionary<string, object> arguments, string name, bool required)
		{
			object val;
			// A missing optional argument yields default(T): null for reference types, zero for
			// value types.
			if (!arguments.TryGetValue(name, out val))
			{
				if (required)
				{
					string msg = ExceptionHelper.FormatMessage(Strings.ErrorCallbackArgumentNotSpecifiedTemplate, name);
					throw new CallbackProcessingException(msg);
				}
				return default(T);
			}

			// Workaround array-to-ArrayList conversion performed in .NET 2.0.
			Type type = typeof(T);
			if (type.IsArray)
			{
				// Array arguments are expected to arrive as an ArrayList and are copied element by
				// element. An element of the wrong type makes SetValue throw.
				ArrayList al = (ArrayList)val;
				Array array = Array.CreateInstance(type.GetElementType(), al.Count);
				for (int i = 0; i < al.Count; i++)
				{
					array.SetValue(al[i], i);
				}
				return (T)(object)array;
			}

			// This is a plain cast with no conversion. A boxed int requested as long, for example,
			// throws InvalidCastException.
			return (T)val;
		}

		/// <summary>
		/// Creates dictionary which holds information about the error occurred on the server.
		/// </summary>
		/// <param name="error">The short description of the error.</param>
		/// <param name="errorDescription">The detailed description of the error.</param>
		/// <returns>The dictionary holding error information.</returns>
		internal static IDictionary<string, string> CreateErrorResult(string error, string errorDescription)
		{
			// The keys are the public constants above, so callers can look up both entries by
			// name.
			return new Dictionary<string, string>(2)
				{
					{ ErrorPropertyName, error },
					{ ErrorDescriptionPropertyName, errorDescription }
				};
		}

		#endregion Methods

		#region Fields

		private Dictionary<string, CallbackRequestOperationExecutor> executors;

		#endregion Fields

		#region Abstract Members

		/// <summary>
		/// Creates collection of executors for specific operations.
		/// </summary>
		protected abstract ICollection<CallbackRequestOperationExecutor> CreateExecutors();

		#endregion Abstract Members
	}
}
