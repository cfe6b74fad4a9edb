using System;
using System.Configuration;
using System.Globalization;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Thrown when configuration file doesn't contain at least one expected section.
	/// </summary>
	[Serializable]
	public class ConfigurationSectionMissingException : ConfigurationErrorsException, ISerializable
	{
		// Secton name in the stream context.
		private const string sectionSerializationName = "SectionName";

		/// <summary>
		/// Set by the constructors that take a section name and by deserialization;
		/// otherwise the name is empty.
		/// </summary>
		private string sectionName = String.Empty;

		#region Ctors

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSectionMissingException"/> class.
		/// </summary>
		public ConfigurationSectionMissingException()
			: base(BuildErrorMessage(Strings.ErrorMissingConfigSectionMessage))
		{ /* Pass through */ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSectionMissingException"/> class
		/// for the given configuration section.
		/// </summary>
		/// <param name="sectionName">
		/// A name of missing section.
		/// </param>
		public ConfigurationSectionMissingException(string sectionName)
			: base(BuildErrorMessage(sectionName))
		{
			this.sectionName = sectionName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSectionMissingException"/> class
		/// for the given configuration section.
		/// </summary>
		/// <param name="sectionName">
		/// A name of missing section.
		/// </param>
		/// <param name="innerException">
		/// An exception, that is cause for the exception.
		/// </param>
		public ConfigurationSectionMissingException(string sectionName, Exception innerException)
			: base(BuildErrorMessage(sectionName), innerException)
		{
			this.sectionName = sectionName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationSectionMissingException"/> class
		/// using the serialized data.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized object data.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination
		/// used for the deserialization.
		/// </param>
		protected ConfigurationSectionMissingException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{ // Additional field initialization only.
			if (info != null)
			{
				// A stream lacking this entry makes GetString throw during deserialization.
				sectionName = info.GetString(sectionSerializationName);
			}
			else
			{
				sectionName = String.Empty;
			}
		}
		#endregion Ctors

		#region Properties

		/// <summary>
		/// Gets a name of the missing section.
		/// </summary>
		/// <value>
		/// String that holds the section name.
		/// </value>
		public string SectionName
		{
			get
			{
				return sectionName;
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
				// The key written here must match the one read by the deserializing constructor.
				info.AddValue(sectionSerializationName, SectionName);
			}

			base.GetObjectData(info, context);
		}

		private static string BuildErrorMessage(string sectionName)
		{
			// The message follows the thread's current culture when the exception is created.
			string message = String.Format(
				CultureInfo.CurrentCulture,
				Strings.ErrorMissingConfigSectionMessageTemplate,
				sectionName);

			return message;
		}
		#endregion Methods
	}
}
