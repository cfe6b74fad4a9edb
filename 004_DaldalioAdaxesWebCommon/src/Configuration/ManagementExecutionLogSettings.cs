/*
 * Holds a pair of execution log options for the management web UI: how the log is displayed and
 * how its entries are expanded. The constructor fixes both values, and they are read back through
 * get-only properties. The class is marked Serializable like the other settings types here.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Operations;
using Daldalio.Adaxes.Web.Common.Utils;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Management execution log settings.
	/// </summary>
	[Serializable]
	public class ManagementExecutionLogSettings
	{
		/// <summary>
		/// Both fields are readonly and are assigned only in the constructor, so an instance never
		/// changes after it is built.
		/// </summary>
		private readonly ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM executionLogDisplayMode;
		private readonly ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM executionLogExpandMode;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ManagementExecutionLogSettings( ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM executionLogDisplayMode,
			ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM executionLogExpandMode )
		{
			this.executionLogDisplayMode = executionLogDisplayMode;
			this.executionLogExpandMode = executionLogExpandMode;
		}

		/// <summary>
		/// Display mode.
		/// </summary>
		public ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM ExecutionLogDisplayMode
		{
			get { return this.executionLogDisplayMode; }
		}

		/// <summary>
		/// Expand mode.
		/// </summary>
		public ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM ExecutionLogExpandMode
		{
			get { return this.executionLogExpandMode; }
		}
	}
}
