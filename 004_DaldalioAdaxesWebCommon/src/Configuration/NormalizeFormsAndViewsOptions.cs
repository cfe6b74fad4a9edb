using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Defines how WEB configuration for forms and views will be modified to comply with new schema.
	/// </summary>
	[Flags]
	public enum NormalizeFormsAndViewsOptions
	{
		/// <summary>
		/// No additional normalization necessary.
		/// </summary>
		None = 0,
		/// <summary>
		/// <para>Schema has new property <c>controlBehaviors.enableHr</c> which is only visible when <c>controlBehaviors.directoryType</c> property is set to <c>adaxesCloud</c>,
		/// while <c>adaxesCloud</c> was a value for <c>adsiType</c> property. This option defines whether configuration will be modified so that value of <c>controlBehaviors.directoryType</c>
		/// is migrated to <c>controlBehaviors.enableHr</c> property if available,
		/// otherwise removes it, skipping migration.
		/// </para>
		/// </summary>
		SplitPropertiesBasedDirectoryType = 1,
	}
}
