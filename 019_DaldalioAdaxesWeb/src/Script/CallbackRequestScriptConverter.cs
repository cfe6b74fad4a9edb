namespace Daldalio.Adaxes.Web.Script
{
	using System;
	using System.Collections.Generic;
	using System.Web.Script.Serialization;

	using Daldalio.Adaxes.Web.Common;

	/// <summary>
	/// The <see cref="JavaScriptConverter"/> for <see cref="CallbackRequest"/> type.
	/// </summary>
	public class CallbackRequestScriptConverter : BaseScriptConverter
	{
		/// <summary>
		/// The field name of the <see cref="CallbackRequest.OperationName"/> property.
		/// </summary>
		private const string fieldOperationName = "OperationName";

		/// <summary>
		/// The field name of the <see cref="CallbackRequest.HandlerKey"/> property.
		/// </summary>
		private const string fieldHandlerKey = "HandlerKey";

		/// <summary>
		/// The field name of the <see cref="CallbackRequest.Arguments"/> property.
		/// </summary>
		private const string fieldArguments = "Arguments";


		/// <summary>
		/// The types supported by the converter
		/// </summary>
		private static readonly Type[] supportedTypes = new Type[] { typeof(CallbackRequest) };

		/// <summary>
		/// When overridden in a derived class, gets a collection of supported types of objects 
		/// that can be serialzed.
		/// </summary>
		/// <value></value>
		/// <returns>An enumerable interface that represents the supported types of objects.</returns>
		public override IEnumerable<Type> SupportedTypes
		{
			// The same static array is returned on every call, so callers must not change its
			// contents.
			get { return supportedTypes; }
		}


		/// <summary>
		/// When overridden in a derived class, converts an object that has been deserialized by the <see cref="T:System.Web.Script.Serialization.JavaScriptSerializer"/> instance to an actual object graph.
		/// </summary>
		/// <param name="dictionary"></param>
		/// <param name="type">The object type that is required for deserialization.</param>
		/// <param name="serializer">An object that can be used to deserialize the object.</param>
		/// <returns>
		/// An object graph that is constructed based on the dictionary parameter.
		/// </returns>
		public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
		{
			if (dictionary == null)
			{
				throw new ArgumentNullException("dictionary");
			}

			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}

			// OperationName and HandlerKey must both be present or deserialization throws;
			// Arguments may be absent.
			var operationName = DeserializeItem<string>(dictionary, fieldOperationName, true, serializer);
			var handlerKey = DeserializeItem<string>(dictionary, fieldHandlerKey, true, serializer);
			// When Arguments is absent the request is built with null arguments and not with an
			// empty dictionary.
			var arguments = DeserializeItem<Dictionary<string, object>>(dictionary, fieldArguments, false, serializer);

			// The field names here must match those written by Serialize so a request survives a
			// round trip.
			return new CallbackRequest(operationName, handlerKey, arguments);
		}

		/// <summary>
		/// When overridden in a derived class, builds a dictionary of name/value pairs.
		/// </summary>
		/// <param name="obj">The object to serialize.</param>
		/// <param name="serializer">The object that is responsible for the serialization.</param>
		/// <returns>
		/// An object that contains key/value pairs that represent the object’s data.
		/// </returns>
		public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}

			var request = ConvertObjectToSerialize<CallbackRequest>(obj);

			// All three fields are always written, including a null Arguments, so the output shape
			// does not change with the request.
			var dictionary = new Dictionary<string, object>()
			{
				{fieldOperationName, request.OperationName},
				{fieldHandlerKey, request.HandlerKey},
				{fieldArguments, request.Arguments}
			};

			return dictionary;
		}
	}
}
