/*
 * Holds the web interface settings for the add-to-group operation. It keeps the base enabled flag,
 * visibility customizations, group index and order priority, plus an optional filter switch, group
 * filter settings and an optional auto-start-search switch. Fields are readonly, so
 * ReplaceCustomizations returns a new instance rather than mutating this one.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
	public class AddToGroupOperationConfiguration : OperationConfiguration
	{
		private readonly bool? filterEnabled;
		private readonly GroupFilterSettings filterSettings;
		private readonly bool? autoStartSearchEnabled;

		public AddToGroupOperationConfiguration(
			bool enabled,
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			int? groupIndex,
			int? orderPriority,
			bool? filterEnabled,
			GroupFilterSettings filterSettings,
			bool? autoStartSearchEnabled)
			: base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
		{
			this.filterEnabled = filterEnabled;
			this.filterSettings = filterSettings;
			this.autoStartSearchEnabled = autoStartSearchEnabled;
		}

		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_TO_GROUP; }
		}

		/// <summary>
		/// Returns a new add-to-group configuration with the given customizations and enabled flag.
		/// The grouping, ordering and all three filter-related values are copied over from this
		/// instance.
		/// </summary>
		public override OperationConfiguration ReplaceCustomizations(
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			bool enabled)
		{
			return new AddToGroupOperationConfiguration(
				enabled,
				objectTypeVisibilityCustomizations,
				gridViewVisibilityCustomizations,
				this.GroupIndex,
				this.OrderPriority,
				this.FilterEnabled,
				this.FilterSettings,
				this.autoStartSearchEnabled);
		}

		public bool? FilterEnabled { get { return this.filterEnabled; } }

		public GroupFilterSettings FilterSettings { get { return this.filterSettings; } }

		public bool? AutoStartSearchEnabled { get { return this.autoStartSearchEnabled; } }
	}
}
