using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// This class represents any server or domain controller.
	/// </summary>
	[DirectoryObjectType("nTDSDSA")]
	public class AdmNtdsDsaObject : AdmContainer, IAdmNtdsDsaObject
	{
		#region Initialization

		/// <summary>
		/// Initializes a new instance of the <see cref="AdmNtdsDsaObject"/> class.
		/// </summary>
		public AdmNtdsDsaObject()
			: base()
		{ }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmNtdsDsaObject"/> class.
		/// </summary>
		/// <param name="objectInfo">Information about the object.</param>
		/// <param name="entry">Entry in search result.</param>
		public AdmNtdsDsaObject(AdmObjectInfo objectInfo, AdmSearchResult entry)
			: base(objectInfo, entry)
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
			// Shares the helper with the pipelined wrapper, so both return the same level.
			get { return AdmNtdsDsaObjectHelper.GetMaxSupportedFunctionalLevel(this); }
		}
		#endregion

		#region AdmObject Overrides
		/// <summary>
		/// Gets information about pipelined object type and about types of COM interfaces supported by it.
		/// </summary>
		/// <value>Information about the type of pipelined object returned from method <see cref="AdmObject.PipelineAdmObject"/>.</value>
		public override AdmObjectTypeInfo ObjectTypeInfo { get { return objectTypeInfo; } }

		/// <summary>
		/// Gets instance of pipelined object.
		/// </summary>
		/// <returns>New instance of pipelined object.</returns>
		protected override AdmObjectPipelined CreatePipelinedObject()
		{
			// Each call makes a new wrapper around this same instance.
			return new AdmNtdsDsaObjectPipelined(this);
		}
		#endregion

		#region Static fields
		/// <summary>
		/// Tells the pipeline which wrapper type to build and which COM interface it exposes.
		/// </summary>
		private static readonly AdmObjectTypeInfo objectTypeInfo =
			new AdmObjectTypeInfo(typeof(AdmNtdsDsaObjectPipelined), typeof(IAdmNtdsDsaObject));

		#endregion
	}
}
