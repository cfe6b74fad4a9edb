using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a configuration object that represents MobileMailboxPolicy class.
	/// </summary>
	internal class MobileDevicesMailboxPolicy : MailboxPolicy
	{
		/// <summary>
		/// These names follow the base class's "adm-CustomAttributeBoolean1", so the three numbers
		/// must stay distinct.
		/// </summary>
		public const string DevicePasswordEnabledPropertyName = "adm-CustomAttributeBoolean2";
		public const string AllowNonProvisionableDevicesPropertyName = "adm-CustomAttributeBoolean3";
		private readonly bool allowNonProvisionableDevices;
		private readonly bool devicePasswordEnabled;

		/// <summary>
		/// Initializes a new instance of the <see cref="MobileDevicesMailboxPolicy"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder that
		/// implements object initialization process logic.</param>
		/// <param name="exchangeOrganization">The Exchange organization.</param>
		public MobileDevicesMailboxPolicy(MobileDevicesMailboxPolicyBuilder objectBuilder, ExchangeOrganization exchangeOrganization)
			: base(objectBuilder, exchangeOrganization)
		{
			allowNonProvisionableDevices = objectBuilder.AllowNonProvisionableDevices;
			devicePasswordEnabled = objectBuilder.DevicePasswordEnabled;
		}

		/// <summary>
		/// Constructs object reference that corresponds to the
		/// configuration object.
		/// </summary>
		/// <returns></returns>
		public override AdmObjectReference BuildObjectReference()
		{
			AdmObjectReference reference = base.BuildObjectReference();

			// Both flags are always added, including false values, after the base class adds the
			// default flag.
			reference.SearchResult.Properties.Add(new AdmSearchResultProperty(
				AllowNonProvisionableDevicesPropertyName, ADSTYPEENUM.ADSTYPE_BOOLEAN, new object[] { allowNonProvisionableDevices }));

			reference.SearchResult.Properties.Add(new AdmSearchResultProperty(
				DevicePasswordEnabledPropertyName, ADSTYPEENUM.ADSTYPE_BOOLEAN, new object[] { devicePasswordEnabled }));

			return reference;
		}

		/// <summary>
		/// If <c>true</c>, allow non provisionable EX ActiveSync devices.
		/// </summary>
		/// <value>A boolean value indicating whether non-provisionable devices are allowed.</value>
		public bool AllowNonProvisionableDevices
		{
			get { return allowNonProvisionableDevices; }
		}

		/// <summary>
		/// If <c>true</c>, password is required for EX ActiveSync devices.
		/// </summary>
		/// <value>A boolean value indicating whether password is required.</value>
		public bool DevicePasswordEnabled
		{
			get { return devicePasswordEnabled; }
		}
	}
}
