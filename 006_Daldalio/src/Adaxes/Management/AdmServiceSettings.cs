/*
 * Represents the service settings object. Each instance lazily creates and caches its own mail
 * settings and product info objects, and the class supplies the type information and pipelined
 * wrapper for this object.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Represents Adaxes Service settings.
	/// </summary>
	public class AdmServiceSettings : Adsi.AdmContainer, IAdmServiceSettings
	{
		#region Constructors

		// construction

		/// <exclude />
		public AdmServiceSettings()
		{
		}

		/// <exclude />
		public AdmServiceSettings(Adsi.AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
		{
		}

		#endregion //Constructors

		#region IAdmServiceSettings Members

		/// <exclude>IAdmServiceSettings</exclude>
		private static readonly AdmObjectTypeInfo objectTypeInfo = new AdmObjectTypeInfo(
			typeof(AdmServiceSettingsPipelined),
			typeof(IAdmServiceSettings));


		/// <exclude />
		public IAdmServiceMailSettings MailSettings
		{
			get
			{
				if (mailSettings == null)
				{
					// Created on first access and then reused, so edits made through the returned
					// object persist across later reads of this property.
					mailSettings = new AdmServiceMailSettings(this);
				}
				return mailSettings;
			}
		}

		/// <exclude />
		public IAdmProductInfo ProductInfo
		{
			get
			{
				if (productInfo == null)
				{
					productInfo = new AdmProductInfo();
				}
				return productInfo;
			}
		}
        #endregion //IAdmServiceSettings Memebrs

		private AdmServiceMailSettings mailSettings;
		private AdmProductInfo productInfo;

        internal static Adsi.AdsPath ServiceSettingsObjectPath
        {
            get
            {
                // The path is rebuilt on each read as the CN=ServiceSettings child of the
                // backend's local partition path.
                return BackendInfo.Instance.LocalPartition.PartitionPath.CreateChildPath("CN=ServiceSettings");
            }
        }

		/// <exclude />
		public override AdmObjectTypeInfo ObjectTypeInfo
		{
			get { return objectTypeInfo; }
		}

		/// <exclude />
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			// The pipelined wrapper caches its own mail settings and product info objects,
			// separate from the ones held here.
			return new AdmServiceSettingsPipelined(this);
		}
	}
}
