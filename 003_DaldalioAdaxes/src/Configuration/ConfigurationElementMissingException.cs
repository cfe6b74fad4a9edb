using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Configuration
{
	/// <summary>
	/// The exception that is thrown when required configuration element is not found.
	/// </summary>
	[Serializable]
	public class ConfigurationElementMissingException : ConfigurationErrorsException, ISerializable
	{
		#region Construction
		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class.
		/// </summary>
		public ConfigurationElementMissingException() :
			base(BuildErrorMessage(Strings.ErrorMissingConfigElementMessage)) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class.
		/// </summary>
		/// <param name="elementName">Name of configuration element.</param>
		public ConfigurationElementMissingException(string elementName) :
			base(BuildErrorMessage(elementName)) { this.elementName = elementName; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class.
		/// </summary>
		/// <param name="elementName">Name of configuration element.</param>
		/// <param name="innerException">An <see cref="System.Exception"/> that represents the exception that is the
		/// cause of the current <see cref="ConfigurationElementMissingException"/>, or a null reference (<b>Nothing</b>
		/// in Visual Basic) if no inner exception is specified.</param>
		public ConfigurationElementMissingException(string elementName, Exception innerException) :
			base(BuildErrorMessage(elementName), innerException) { this.elementName = elementName; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationElementMissingException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected ConfigurationElementMissingException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			
			// The name is read back under the same key GetObjectData writes; the key must not
			// change, or stored exceptions will fail to load.
			this.elementName =
				info != null ? info.GetString(ElementSerializationName) : string.Empty;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// When overridden in a derived class, sets the <see cref="T:System.Runtime.Serialization.SerializationInfo"/>
		/// with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the
		/// serialized object data about the <see cref="T:System.Runtime.Serialization.SerializationInfo"/>.</param>
		/// <param name="context">The
		/// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information
		/// about the source or destination.</param>
		/// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission.</exception>
		[SecurityPermission(SecurityAction.Demand,
			SerializationFormatter = true)]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
                // ElementName is empty when the exception was built with the parameterless
                // constructor.
                info.AddValue(ElementSerializationName, this.ElementName);
			}
			base.GetObjectData(info, context);
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the missing configuration element.
		/// </summary>
		/// <value>The name of the missing configuration element.</value>
		public string ElementName
		{
			get { return this.elementName; }
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Formats the element name into the resource template; the parameterless constructor
		/// passes the resource message in as the name.
		/// </summary>
		private static string BuildErrorMessage(string ElementName)
		{
			return string.Format(CultureInfo.CurrentCulture,
				Strings.ErrorMissingConfigElementMessageTemplate, ElementName);
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// Serialization key; changing it breaks reading exceptions stored under the old key.
		/// </summary>
		private const string ElementSerializationName = "ElementName";
		
		private string elementName = string.Empty;

		#endregion
	}
}
