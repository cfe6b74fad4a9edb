using Daldalio.Adaxes.Management.WebInterface;
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// <para>
	/// Represents an individual active directory item on the home page.
	/// </para>
	/// <para>
	/// This class supplies the properties for controlling the behavior of
	/// active directory items on the home page.
	/// </para>
	/// </summary>
	/// <seealso cref="IAdmWebUIConfigurationSettings.ContentItems"/>
	/// <seealso cref="IAdmWebUIActiveDirectoryObjectItemsCollection"/>
	public class AdmWebUIActiveDirectoryObjectItem : AdmWebUIConfigurationSettingsContainer, IAdmWebUIActiveDirectoryObjectItem
	{
		private AdmObjectReference objectReference;
		private ADM_WEBUI_ADOBJECTSCOPE_ENUM scope;
		private int pageSize;

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIActiveDirectoryObjectItem" /> class.
		/// </summary>
		public AdmWebUIActiveDirectoryObjectItem()
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AdmWebUIActiveDirectoryObjectItem"/> class using the
		/// specified parameters.
		/// </summary>
		/// <param name="objectReference">
		/// Initial value for the <see cref="ObjectReference"/> property.
		/// </param>
		/// <param name="scope">
		/// Initial value for the <see cref="Scope"/> property.
		/// </param>
		/// <param name="pageSize">
		/// Initial value for the <see cref="PageSize"/> property.
		/// </param>
		public AdmWebUIActiveDirectoryObjectItem(AdmObjectReference objectReference,
			ADM_WEBUI_ADOBJECTSCOPE_ENUM scope, int pageSize)
		{
			this.objectReference = objectReference;
			this.scope = scope;
			this.pageSize = pageSize;
		}

		/// <summary>
		/// Gets or sets the object for whose children items the link should be displayed.
		/// </summary>
		/// <value>
		/// A pointer to the Active Directory object.
		/// </value>
		[XmlIgnore]/* use ObjectReferenceSerialized for serializtion (DSC-SF-429) */
		public IAdmObjectReference ObjectReference
		{
			get
			{
				return objectReference;
			}
			set
			{
				if (value == null)
				{
					objectReference = null;
				}
				else
				{
					objectReference = AdmObjectReference.ToAdmObjectReference(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the scope of items that should be displayed in the component.
		/// </summary>
		/// <value>
		/// The item scope.
		/// </value>
		[XmlIgnore]/* use ScopeInternal for serializtion (DSC-SF-429) */
		public ADM_WEBUI_ADOBJECTSCOPE_ENUM Scope
		{
			get
			{
				return scope;
			}
			set
			{
				scope = value;
			}
		}

		/// <summary>
		/// <para>
		/// Gets or sets the number of items of the
		/// <see cref="ObjectReference"/> object
		/// that should be displayed at the same time.
		/// </para>
		/// <para>
		/// If the number of rows is greater than the number specified,
		/// the UI component will display the navigation system
		/// to view the items.
		/// </para>
		/// </summary>
		/// <value>
		/// The maximum number of output line elements per page.
		/// </value>
		[XmlAttribute("pageSize")]
		public int PageSize
		{
			get { return pageSize; }
			set { pageSize = value; }
		}

		/// <summary>
		/// Only business-unit scopes get their reference prepared; every other scope writes the
		/// reference as it is.
		/// </summary>
		internal override void BeforeSerialization(IBeforeSerializationContext context)
		{
			base.BeforeSerialization(context);

			// An item with no object reference needs no preparation.
			if (objectReference != null)
			{
				if (Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNIT
					|| Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITRECURSIVE
					|| Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSONLY
					|| Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSRECURSIVE)
				{
					objectReference = PrepareConfigObjectReferenceToSerialization(objectReference);
				}
			}
		}

		/// <summary>
		/// Handles the four business-unit scopes in two groups: single units and units with
		/// recursion use "adm-BusinessUnit", the units-only scopes use "container". Both use
		/// "BusinessUnits".
		/// </summary>
		internal override void AfterDeserialization(IAfterDeserializationContext context)
		{
			// Checked before the base call because context is used later on.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			base.AfterDeserialization(context);

			if (objectReference != null)
			{
				if (Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNIT
					|| Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITRECURSIVE)
				{
					objectReference = ConvertConfigObjectReferenceAfterSerialization(objectReference, "adm-BusinessUnit", "BusinessUnits");
				}
				else if (Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSONLY
					|| Scope == ADM_WEBUI_ADOBJECTSCOPE_ENUM.ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSRECURSIVE)
				{
					objectReference = ConvertConfigObjectReferenceAfterSerialization(objectReference, "container", "BusinessUnits");
				}

				// Every non-null reference is queued for resolving, whatever its scope, and this
				// happens after any conversion so the converted reference is the one queued.
				context.AddAdmObjectReferencesToResolve(objectReference);
			}
		}

		/// <summary>
		/// A null reference leaves the attribute out of the XML, and a missing attribute reads back
		/// as null.
		/// </summary>
		[XmlAttribute("objectReference")]
		public string ObjectReferenceSerialized
		{
			get
			{
				if (objectReference != null)
				{
					return objectReference.Serialize();
				}

				return null;
			}
			set
			{
				objectReference = (value == null) ? null : new AdmObjectReference(value);
			}
		}

		/// <summary>
		/// Stored as a plain integer. Any int is cast to the enum on read without a range check.
		/// </summary>
		[XmlAttribute("scope")]
		public int ScopeInternal
		{
			get
			{
				return (int)scope;
			}
			set
			{
				scope = (ADM_WEBUI_ADOBJECTSCOPE_ENUM)value;
			}
		}
	}
}
