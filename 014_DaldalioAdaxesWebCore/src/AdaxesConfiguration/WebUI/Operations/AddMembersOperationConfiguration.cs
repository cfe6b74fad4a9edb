/*
 * Holds the web interface settings for the add-members operation. It keeps the base values
 * (enabled flag, visibility customizations, group index and order priority) plus an optional
 * filter switch, member filter settings and an optional auto-start-search switch. All fields are
 * readonly, so ReplaceCustomizations hands back a new instance instead of changing this one.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
	public class AddMembersOperationConfiguration : OperationConfiguration
	{
		/// <summary>
		/// Nullable, so a caller can pass no value at all; the class stores and returns it exactly
		/// as given.
		/// </summary>
		private readonly bool? filterEnabled;
		private readonly MembersFilterSettings filterSettings;
		private readonly bool? autoStartSearchEnabled;

		public AddMembersOperationConfiguration(
			bool enabled,
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			int? groupIndex,
			int? orderPriority,
			bool? filterEnabled,
			MembersFilterSettings filterSettings,
			bool? autoStartSearchEnabled)
			: base(enabled, objectTypeVisibilityCustomizations, gridViewVisibilityCustomizations, groupIndex, orderPriority)
		{
			this.filterEnabled = filterEnabled;
			this.filterSettings = filterSettings;
			this.autoStartSearchEnabled = autoStartSearchEnabled;
		}

		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ADD_MEMBERS; }
		}

		/// <summary>
		/// Builds a new add-members configuration that takes the given visibility customizations
		/// and enabled flag. It carries over the group index, order priority, filter switch, filter
		/// settings and auto-start switch from this instance unchanged.
		/// </summary>
		public override OperationConfiguration ReplaceCustomizations(
			OperationObjectTypeCustomization[] objectTypeVisibilityCustomizations,
			OperationGridViewCustomization[] gridViewVisibilityCustomizations,
			bool enabled)
		{
			return new AddMembersOperationConfiguration(
				enabled,
				objectTypeVisibilityCustomizations,
				gridViewVisibilityCustomizations,
				this.GroupIndex,
				this.OrderPriority,
				this.FilterEnabled,
				this.FilterSettings,
				this.AutoStartSearchEnabled);
		}

		public bool? FilterEnabled { get { return this.filterEnabled; } }

		public MembersFilterSettings FilterSettings { get { return this.filterSettings; } }

		public bool? AutoStartSearchEnabled { get { return this.autoStartSearchEnabled; } }
	}
}
