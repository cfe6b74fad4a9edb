using System;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents Web Service settings in replicated configuration of an Adaxes installation.
	/// </summary>
	public class AdmWebUIService : AdmObject, IAdmWebUIService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIService" /> class.
		/// </summary>
		public AdmWebUIService()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIService" /> class.
		/// </summary>
		/// <param name="objectInfo">The <see cref="AdmObjectInfo" /> of the object.</param>
		/// <param name="entry">The <see cref="AdmSearchResult" /> of the object.</param>
		/// <remarks>The object is not bound.</remarks>
		public AdmWebUIService(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		/// <summary>
		/// Gets the Application Base Uri.
		/// </summary>
		public string ApplicationBaseUri
		{
			get
			{
				// The value is read and written through AdmWebUIServiceHelper, so this class and
				// the pipelined class expose the same stored value.
				return AdmWebUIServiceHelper.GetApplicationBaseUri(this);
			}

			set
			{
				AdmWebUIServiceHelper.SetApplicationBaseUri(this, value);
			}
		}

		/// <summary>
		/// Gets or sets the Show Object Path URL Template.
		/// </summary>
		public string ShowObjectPathTemplate
		{
			get
			{
				return AdmWebUIServiceHelper.GetShowObjectPathTemplate(this);
			}

			set
			{
				AdmWebUIServiceHelper.SetShowObjectPathTemplate(this, value);
			}
		}

		/// <summary>
		/// Gets the meta-information about this object.
		/// </summary>
		/// <value>The <see cref="AdmObjectTypeInfo"/> instance that describes this object.</value>
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get
			{
				return objectTypeInfo;
			}
		}

		/// <summary>
		/// Creates the object.
		/// </summary>
		/// <param name="writePropertiesContext">The <see cref="WritePropertiesContext"/> that is used to
		/// configure writing of the properties.</param>
		protected override void CreateObject(WritePropertiesContext writePropertiesContext)
		{
			// The change is announced only after the base class has written the object. If the
			// write throws, no event is raised.
			base.CreateObject(writePropertiesContext);

			OnInformationChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Creates the pipelined object. Override in derived classes
		/// to create object of your extended type.
		/// </summary>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			// Pipelined calls for this type go through AdmWebUIServicePipelined, which matches the
			// type registered in objectTypeInfo.
			return new AdmWebUIServicePipelined(this);
		}

		/// <summary>
		/// Deletes the entry.
		/// </summary>
		/// <param name="deleteSubtree">if set to <c>true</c> all object's children are also deleted.</param>
		protected override void DeleteEntry(bool deleteSubtree)
		{
			// Listeners are notified only after the delete succeeds.
			base.DeleteEntry(deleteSubtree);

			OnInformationChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Actually modifies the attributes of the object on the server.
		/// </summary>
		/// <param name="writePropertiesContext">The context that contains the properties
		/// to set in directory.</param>
		protected override void ModifyObject(WritePropertiesContext writePropertiesContext)
		{
			// Listeners are notified only after the modification succeeds.
			base.ModifyObject(writePropertiesContext);

			OnInformationChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when this object's information is changed.
		/// </summary>
		public static event EventHandler InformationChanged;

		/// <summary>
		/// Raises the InformationChanged event.
		/// </summary>
		/// <param name="args">An EventArgs instance that contains event data.</param>
		protected static void OnInformationChanged(EventArgs args)
		{
			// With no subscribers, the event is not raised.
			if (InformationChanged != null)
			{
				InformationChanged(typeof(AdmWebUIService), args);
			}
		}

		private static readonly AdmObjectTypeInfo objectTypeInfo
			= new AdmObjectTypeInfo(typeof(AdmWebUIServicePipelined), typeof(IAdmWebUIService));
	}

	/// <summary>
	/// Represents a pipelined service object with settings used as the default ones
	/// by all WEB UI instances.
	/// </summary>
	[ComVisible(true)]
	public class AdmWebUIServicePipelined : AdmObjectPipelined, IAdmWebUIService
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmWebUIServicePipelined"/> class.
		/// </summary>
		/// <param name="nonPipelinedObject">The object to extend.</param>
		public AdmWebUIServicePipelined(AdmWebUIService nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		/// <summary>
		/// Gets the Application Base Uri.
		/// </summary>
		public string ApplicationBaseUri
		{
			get
			{
				return AdmWebUIServiceHelper.GetApplicationBaseUri(this);
			}

			set
			{
				AdmWebUIServiceHelper.SetApplicationBaseUri(this, value);
			}
		}

		/// <summary>
		/// Gets or sets the Show Object Path URL Template.
		/// </summary>
		public string ShowObjectPathTemplate
		{
			get
			{
				return AdmWebUIServiceHelper.GetShowObjectPathTemplate(this);
			}

			set
			{
				AdmWebUIServiceHelper.SetShowObjectPathTemplate(this, value);
			}
		}
	}
}
