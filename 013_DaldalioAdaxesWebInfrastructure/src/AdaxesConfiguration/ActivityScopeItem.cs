using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration
{
	/// <summary>
	/// Represents an Administrative Role Activity Scope Item.
	/// </summary>
	[ServiceRegistration(typeof(IActivityScopeItem))]
	public class ActivityScopeItem : AdaxesConfigurationObject<IAdmActivityScopeItem>, IActivityScopeItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ActivityScopeItem" /> class.
		/// </summary>
		/// <param name="adaptee">An <see cref="IAdmTop"/> object to adapt.</param>
		/// <param name="context">
		/// An <see cref="AdmTopAdapterContext"/> object that represents providing services
		/// from the object provider and object creator.
		/// </param>
		public ActivityScopeItem(IAdmTop adaptee, AdmTopAdapterContext context)
			: base(adaptee, context)
		{
		}

		/// <summary>
		/// Gets the activity scope base object.
		/// </summary>
		public IDirectoryObject BaseObject
		{
			get
			{
				try
				{
					// A COM failure while wrapping the base object is treated as the base object
					// not existing, so callers get null instead of an exception.
					return Context.ObjectCreator.Create<IDirectoryObject>(Adaptee.BaseObject, Context);
				}
				catch (COMException)
				{
					// base object doesn't exist
					return null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the GUID of the scope root.
		/// </summary>
		public Guid BaseObjectId
		{
			get
			{
				try
				{
					// The GUID is stored as raw bytes; a missing value yields Guid.Empty rather
					// than an error.
					var guidBytes = GetPropertyValueCore<byte[]>("adm-ScopeBaseObjectGuid", false);
					if (guidBytes == null) return Guid.Empty;

					return new Guid(guidBytes);
				}
				catch (COMException)
				{
					// base object doesn't exist
					return Guid.Empty;
				}
			}
			set
			{
				// The setter queues a modification instead of writing immediately; it takes effect
				// on commit.
				PutModification(new DirectoryPropertyModificationDto("adm-ScopeBaseObjectGuid", value.ToByteArray()));
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the activity scope item defines inclusion or exclusion.
		/// </summary>
		public bool Exclude
		{
			get
			{
				try
				{
					// A missing Exclude value reads as false, meaning inclusion.
					return Adaptee.Exclude;
				}
				catch (COMException)
				{
					// Exclude doesn't exist
					return false;
				}
			}
			set
			{
				Adaptee.Exclude = value;
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="ActivityScopeInheritance"/> value.
		/// </summary>
        public ActivityScopeInheritance Inheritance
        {
            get { return (ActivityScopeInheritance)Adaptee.Inheritance; }
            set { Adaptee.Inheritance = (ADS_SCOPEENUM)value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="ActivityScopeType" /> value.
		/// </summary>
        public ActivityScopeType Type
        {
			get { return (ActivityScopeType)Adaptee.Type; }
			set { Adaptee.Type = (ADM_SCOPEBASEOBJECTTYPE_ENUM)value; }
		}
	}
}
