using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.PropertyHandlers;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService
{
	/// <summary>
	/// Represents the container of Adaxes password reset policies configuration object.
	/// </summary>
	[DirectoryObjectType("adm-PasswordSelfServicePolicyContainer")]
	public class AdmPasswordSelfServicePolicyContainer : AdmContainer, IAdmPasswordSelfServicePolicyContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmPasswordSelfServicePolicyContainer"/> class.
		/// </summary>
		public AdmPasswordSelfServicePolicyContainer()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmPasswordSelfServicePolicyContainer"/> class.
		/// </summary>
		/// <param name="objectInfo">The object info.</param>
		/// <param name="entry">The entry.</param>
		public AdmPasswordSelfServicePolicyContainer(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#region IAdmPasswordSelfServicePolicyContainer

		/// <summary>
		/// Contains a list of predefined question sets.
		/// </summary>
		public IAdmPasswordSelfServicePredefinedQuestionSet[] PredefinedQuestions
		{
			get
			{
				return AdmPasswordSelfServicePolicyContainerHelper.GetPredefinedQuestions(this);
			}
		}

		#endregion

		#region AdmObject Members

		/// <summary>
		/// Gets the object type info.
		/// </summary>
		/// <value>The object type info.</value>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return AdmPasswordSelfServicePolicyContainer.objectTypeInfo; }
		}


		/// <summary>
		/// Saves the object to the Active Directory.
		/// </summary>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			base.CreateObject(writePropertiesContext);

			// As with policies, the object ID is ensured only after the base create has saved the
			// container.
			ConfigurationObjectIdHelper.EnsureConfigObjectHasObjectId(this);
		}

		#endregion

		#region IAdmObject2 Members

		/// <summary>
		/// Creates the pipelined object based on this object.
		/// </summary>
		/// <returns>Pipelined object.</returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			return new AdmPasswordSelfServicePolicyContainerPipelined(this);
		}

		/// <summary>
		/// Adds non-standard handlers for the properties not saved directly
		/// in the <b>adm-xType</b> object.
		/// </summary>
		/// <param name="handlers">Property handlers to add to.</param>
		protected override void AddCustomPropertyHandlers(List<CustomPropertyHandlerCollection> handlers)
		{
			base.AddCustomPropertyHandlers(handlers);
			handlers.Add(AdmPasswordSelfServicePolicyContainer.customPropertyHandlers);
		}

		#endregion

		#region Fields and Properties

		private static readonly AdmObjectTypeInfo objectTypeInfo =
			new AdmObjectTypeInfo(
				typeof(AdmPasswordSelfServicePolicyContainerPipelined),
				typeof(IAdmPasswordSelfServicePolicyContainer)
				);

		// Handles adm-AutoReenrollmentTaskRunNow property
		private class RunAutoReenrollmentTaskPropertyHandler : SingleCustomPropertyHandler
		{
			public RunAutoReenrollmentTaskPropertyHandler()
				: base(
				"adm-AutoReenrollmentTaskRunNow",
				false,
				ADSTYPEENUM.ADSTYPE_BOOLEAN
				)
			{
			}
			protected override object[] FetchPropertyValues(ReadPropertiesContext context)
			{
				// Trigger-only property: it is never read back.
				return null;
			}

			protected override void WriteProperty(PropertyModification propertyModification, WritePropertiesContext context)
			{
				if (propertyModification == null)
				{
					throw new ArgumentNullException("propertyModification");
				}
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}

				// The base write happens first, so an exception there prevents the poll.
				base.WriteProperty(propertyModification, context);

				try
				{
					// Only true triggers a poll. A zero delay asks the re-enrollment task manager
					// to poll right away, and this write does not wait for the poll to finish.
					if (propertyModification.GetValue<bool>())
					{
						AutoEnrollmentTaskManagerClient.Instance.InitiateUnexpectedPoll(new TimeSpan(0));
					}
				}
				catch (InvalidCastException e)
				{
					throw
						new ComExceptionBuilder(ComHresult.FromWin32(8245), e)
						.CreateException();
				}
			}
		}

		private static readonly CustomPropertyHandlerCollection customPropertyHandlers =
			new CustomPropertyHandlerCollection(
				new CustomPropertyHandler[]
				{
					new RunAutoReenrollmentTaskPropertyHandler()
				});

		#endregion
	}

	internal static class AdmPasswordSelfServicePolicyContainerHelper
	{
		public static IAdmPasswordSelfServicePredefinedQuestionSet[] GetPredefinedQuestions(IAdmObject admObject)
		{
			// The file is resolved against the application's base directory, not the current
			// working directory. If it is missing or malformed, the exception reaches the caller
			// of PredefinedQuestions.
			string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, predefinedQuestionsFileName);

			XmlReaderSettings settings = new XmlReaderSettings();
			// CloseInput makes disposing the reader also close the file stream that
			// XmlReader.Create opened from the path.
			settings.CloseInput = true;

			XmlReader reader = XmlReader.Create(filePath, settings);
			PredefinedQuestionSetDocument document;
			using (reader)
			{
				XmlSerializer serializer = new
					XmlSerializer(typeof(PredefinedQuestionSetDocument));
				document =
					(PredefinedQuestionSetDocument)serializer.Deserialize(reader);
			}
			// The file is read and deserialized again on every call; the result is not cached.
			return document.ToAdmPredefinedQuestionSets();
		}

		private const string predefinedQuestionsFileName = "PasswordSelfServiceQuestions.xml";
	}

	/// <summary>
	/// Provides a pipelined version of an Adaxes password reset policy
	/// configuration object.
	/// </summary>
	[ComVisible(true)]
	public class AdmPasswordSelfServicePolicyContainerPipelined : AdmContainerPipelined, IAdmPasswordSelfServicePolicyContainer
	{
		/// <summary>
		/// Creates a pipelined password reset policy configuration object.
		/// </summary>
		/// <param name="nonPipelinedObject">The password reset policy configuration object to pipe.</param>
		public AdmPasswordSelfServicePolicyContainerPipelined(AdmPasswordSelfServicePolicyContainer nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}
		#region IAdmPasswordSelfServicePolicyContainer

		/// <summary>
		/// See <see cref="IAdmPasswordSelfServicePolicyContainer.PredefinedQuestions"/>.
		/// </summary>
		public IAdmPasswordSelfServicePredefinedQuestionSet[] PredefinedQuestions
		{
			get
			{
				// The pipelined object reads the same file directly and does not delegate to the
				// wrapped container.
				return AdmPasswordSelfServicePolicyContainerHelper.GetPredefinedQuestions(this);
			}
		}

		#endregion
	}
}
