using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Represents any server or domain controller.
	/// </summary>
	[ComVisible(true)]
	public class AdmNtdsDsaObjectPipelined : AdmContainerPipelined, IAdmNtdsDsaObject
	{
		#region Initialization
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmNtdsDsaObjectPipelined"/> class.
		/// </summary>
		/// <param name="nonPipelinedObject">Basic <see cref="AdmNtdsDsaObject"/> instance.</param>
		public AdmNtdsDsaObjectPipelined(AdmNtdsDsaObject nonPipelinedObject)
			: base(nonPipelinedObject)
		{ }
		#endregion

		#region IAdmNtdsDsaObject Members
		/// <summary>
		/// Gets the maximum functional level supported by domain controller.
		/// </summary>
		/// <value>
		/// A value of <see cref="ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM"/> type that represents
		/// the maximum functional level.
		/// </value>
		public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM MaxSupportedFunctionalLevel
		{
			// Reads through this wrapper, so the Get call in the helper goes through the pipelined
			// object.
			get { return AdmNtdsDsaObjectHelper.GetMaxSupportedFunctionalLevel(this); }
		}
		#endregion
	}
}
