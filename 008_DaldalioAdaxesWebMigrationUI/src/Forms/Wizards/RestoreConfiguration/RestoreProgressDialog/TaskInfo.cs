using System;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration.RestoreProgressDialog
{
	/// <summary>
	/// Holds information about actual task. Action with this object raises event to inform UI about changes.
	/// Every <see cref="TaskInfoPane"/> has parent <see cref="TaskInfo"/> object.
	/// </summary>
	internal class TaskInfo
	{
		#region Constructors

		#endregion

		#region Properties

		public int Id { get; set; }

		public TaskStates State { get; set; }

		public DateTime WhenStarted { get; set; }

		public string Error1Text
		{
			// Empty when there is no error, otherwise the exception message, as in the pane.
			get { return Error == null ? string.Empty : Error.Message; }
		}

		public Exception Error { get; set; }

		public ConfigurationMapItem PayloadData { get; set; }

		/// <summary>
		/// The pane that shows this task's state.
		/// </summary>
		public ITaskInfoPane Pane { get; set; }

		#endregion Properties
	}
}
