using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.PowerShell;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management
{
	/// <summary>
	/// Untyped IDispatch holder of the AdmServiceSettings class.
	/// AdmServiceSettingsPipelined represents a pipelined ADSI object.
	/// </summary>
	[ComVisible(true)]
	public class AdmServiceSettingsPipelined : AdmContainerPipelined, IAdmServiceSettings, IAdmPowerShellVersionInfo
	{
		#region Constructors

		// construction

		/// <exclude />
		public AdmServiceSettingsPipelined(AdmServiceSettings nonPipelinedObject)
			: base(nonPipelinedObject)
		{
		}

		#endregion //Constructors

		#region IAdmServiceSettings Memebrs

		/// <exclude />
		public IAdmServiceMailSettings MailSettings
		{
			get
			{
				if (mailSettings == null)
				{
					// Passing this pipelined object means Save requires a client context in
					// EnsureTrusteeIsAdmin. Edits made here are not shared with the non-pipelined
					// object's mail settings.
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

		#region Fields
		private AdmServiceMailSettings mailSettings;
		private AdmProductInfo productInfo;
		#endregion


		#region IAdmPowerShellVersionInfo members

		/// <summary>
		/// Gets the minimum required version of the Adaxes PowerShell Extensions.
		/// </summary>
		public string MinimumRequiredVersion
		{
			// Both version values come from PowerShellHelper, and nothing is stored on this
			// object.
			get { return PowerShellHelper.MinimumRequiredVersion; }
		}

		/// <summary>
		/// Whether the minimum required version is installed.
		/// </summary>
		public bool MinimumRequiredVersionInstalled
		{
			get { return PowerShellHelper.MinimumRequiredVersionInstalled; }
		}
		#endregion //IAdmPowerShellVersionInfo members

		/// <exclude />
		public void PingIAdmPowerShellVersionInfo()
		{
		}

	}
}
