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
	/// The exception that is thrown when required configuration section is not found.
	/// </summary>
	[Serializable]
	public class ConfigurationSectionMissingException : ConfigurationErrorsException, ISerializable
	{
		#region Construction
		/// <summary>
		/// Initializes a new instance of <see cref="ConfigurationSectionMissingException"/> class.
		/// </summary>
		public ConfigurationSectionMissingException() :
			base(BuildErrorMessage(Strings.ErrorMissingConfigSectionMessage)) { }

		/// <summary>
		/// Initializes a new instance of <see cref="ConfigurationSectionMissingException"/> class.
		/// </summary>
		/// <param name="sectionName">Name of the missing section.</param>
		public ConfigurationSectionMissingException(string sectionName) :
			base(BuildErrorMessage(sectionName)) { this.sectionName = sectionName; }

		/// <summary>
		/// Initializes a new instance of <see cref="ConfigurationSectionMissingException"/> class.
		/// </summary>
		/// <param name="sectionName">Name of the missing section.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.</param>
		public ConfigurationSectionMissingException(string sectionName, Exception innerException) :
			base(BuildErrorMessage(sectionName), innerException) { this.sectionName = sectionName; }

		/// <summary>
		/// Initializes a new instance of <see cref="ConfigurationSectionMissingException"/> class.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		protected ConfigurationSectionMissingException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{
			// Reads back the name written by GetObjectData; a null info leaves the name empty.
			if (info != null)
				sectionName = info.GetString(sectionSerializationName);
			else
				sectionName = string.Empty;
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
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info != null)
			{
				// SectionName is empty when the exception was built with the parameterless
				// constructor.
				info.AddValue(sectionSerializationName, this.SectionName);
			}
			base.GetObjectData(info, context);
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name of the missing configuration section.
		/// </summary>
		/// <value>The name of the missing configuration section.</value>
		public string SectionName
		{
			get { return this.sectionName; }
		}
		#endregion

		#region Private methods

		/// <summary>
		/// The parameterless constructor passes the resource message in as the section name.
		/// </summary>
		private static string BuildErrorMessage(string sectionName)
		{
			return string.Format(CultureInfo.CurrentCulture,
				Strings.ErrorMissingConfigSectionMessageTemplate, sectionName);
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// Serialization key; keep it stable so stored exceptions can still be read.
		/// </summary>
		private const string sectionSerializationName = "SectionName";
		private string sectionName = string.Empty;
		#endregion
	}
}
