using System;
using System.Configuration;
using System.Globalization;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Thrown when configuration file doesn't contain one or more expected elements.
	/// </summary>
	[Serializable]
	public class ConfigurationElementMissingException : ConfigurationErrorsException, ISerializable
	{
		// Name of element in the stream context.
		private const string ElementSerializationName = "ElementName";

		/// <summary>
		/// The field is filled by the constructors that take an element name and by
		/// deserialization; it stays empty for the parameterless constructor.
		/// </summary>
		private string elementName = String.Empty;

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class.
		/// </summary>
		public ConfigurationElementMissingException()
			: base(BuildErrorMessage(Strings.ErrorMissingConfigElementMessage))
		{ /* Pass through */ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class
		/// for the given configuration element.
		/// </summary>
		/// <param name="elementName">
		/// A name of missing element.
		/// </param>
		public ConfigurationElementMissingException(string elementName)
			: base(BuildErrorMessage(elementName))
		{
			this.elementName = elementName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class
		/// for the given configuration element.
		/// </summary>
		/// <param name="elementName">
		/// A name of missing element.
		/// </param>
		/// <param name="innerException">
		/// An exception, that is cause for the exception.
		/// </param>
		public ConfigurationElementMissingException(string elementName, Exception innerException)
			: base(BuildErrorMessage(elementName), innerException)
		{
			this.elementName = elementName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class
		/// using the serialized data.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized object data.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination
		/// used for the deserialization.
		/// </param>
		protected ConfigurationElementMissingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ // Additional field initialization only.
			// Deserialization expects the entry written by GetObjectData; a stream without it
			// makes GetString throw.
			elementName = (info != null) ? info.GetString(ElementSerializationName)
				: String.Empty;
		}
		#endregion Ctors

		#region Properties

		/// <summary>
		/// Gets a name of the missing element.
		/// </summary>
		/// <value>
		/// String that holds the section name.
		/// </value>
		public string ElementName
		{
			get
			{
				return elementName;
			}
		}
		#endregion Properties

		#region Methods

		/// <summary>
		/// Sets the <see cref="SerializationInfo"/> with
		/// information about the exception.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized object data.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination
		/// used for the deserialization. 
		/// </param>
		public override void GetObjectData(
			SerializationInfo info,
			StreamingContext context)
		{
			if (info != null)
			{
				// The name is stored before the base data so the deserializing constructor can
				// read it back under the same key.
				info.AddValue(ElementSerializationName, ElementName);
			}

			base.GetObjectData(info, context);
		}

		private static string BuildErrorMessage(string ElementName)
		{
			// The message is formatted with the current culture, so its wording follows the thread
			// culture at throw time.
			string message = String.Format(
				CultureInfo.CurrentCulture,
				Strings.ErrorMissingConfigElementMessageTemplate,
				ElementName);

			return message;
		}
		#endregion Methods
	}
}
