/*
 * Holds the web interface settings for the copy operation: the base enabled flag, visibility
 * customizations, group index and order priority, plus one copy-object settings value.
 * ReplaceCustomizations produces a new instance that keeps this one's grouping, ordering and copy
 * settings.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
	public class CopyOperationConfiguration : OperationConfiguration
	{
		/// <summary>
		/// Assigned only in the constructor, although it is not marked readonly.
		/// </summary>
		private CopyObjectSettings copyObjectSettings;

		public CopyOperationConfiguration(
			bool enabled,
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			int? groupIndex,
			int? orderPriority,
			CopyObjectSettings copyObjectSettings)
			: base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
		{
			this.copyObjectSettings = copyObjectSettings;
		}

		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY; }
		}

		/// <summary>
		/// Builds a new copy configuration from the supplied customizations and enabled flag,
		/// reusing GroupIndex, OrderPriority and CopyObjectSettings from this instance.
		/// </summary>
		public override OperationConfiguration ReplaceCustomizations(
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			bool enabled)
		{
			return new CopyOperationConfiguration(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, GroupIndex, OrderPriority, CopyObjectSettings);
		}

		public CopyObjectSettings CopyObjectSettings { get { return this.copyObjectSettings; } }
	}
}
