using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.UI.Common
{
	/// <summary>
	/// Passes each callback request that GatewayService receives to the handler named by its
	/// HandlerKey. The handlers are the <see cref="ICallbackRequestHandler"/> classes of the web
	/// interface that declare their key as a public constant named Key (the keys the controls send);
	/// each is created and initialized once, on the first request.
	/// </summary>
	public sealed class CallbackRequestProcessor
	{
		private const string keyFieldName = "Key";

		private static readonly CallbackRequestProcessor instance = new CallbackRequestProcessor();

		private readonly object syncRoot = new object();
		private Dictionary<string, ICallbackRequestHandler> handlers;

		private CallbackRequestProcessor()
		{
		}

		public static CallbackRequestProcessor Instance
		{
			get { return instance; }
		}

		public object ProcessRequest(CallbackRequest request, IHttpContext context)
		{
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			ICallbackRequestHandler handler;
			if (!Handlers.TryGetValue(request.HandlerKey, out handler))
			{
				throw new CallbackProcessingException(string.Format(CultureInfo.InvariantCulture,
					"No callback request handler is registered under the key '{0}'.", request.HandlerKey));
			}
			return handler.ProcessRequest(request, context);
		}

		private Dictionary<string, ICallbackRequestHandler> Handlers
		{
			get
			{
				lock (syncRoot)
				{
					if (handlers == null)
					{
						handlers = CreateHandlers();
					}
					return handlers;
				}
			}
		}

		private static Dictionary<string, ICallbackRequestHandler> CreateHandlers()
		{
			var result = new Dictionary<string, ICallbackRequestHandler>(StringComparer.Ordinal);
			Assembly[] assemblies = { typeof(ICallbackRequestHandler).Assembly, typeof(CallbackRequestProcessor).Assembly };
			foreach (Assembly assembly in assemblies)
			{
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsAbstract || !typeof(ICallbackRequestHandler).IsAssignableFrom(type)
						|| type.GetConstructor(Type.EmptyTypes) == null)
					{
						continue;
					}
					FieldInfo keyField = type.GetField(keyFieldName, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
					string key = keyField != null && keyField.IsLiteral ? keyField.GetRawConstantValue() as string : null;
					if (string.IsNullOrEmpty(key) || result.ContainsKey(key))
					{
						continue;
					}
					var handler = (ICallbackRequestHandler)Activator.CreateInstance(type);
					handler.Init();
					result.Add(key, handler);
				}
			}
			return result;
		}
	}
}
