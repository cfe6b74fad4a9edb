using System;
using System.Web.UI;
using System.Runtime.InteropServices;

using GridViewAdaxesReport = Daldalio.Adaxes.Web.Common.Controls.GridView.IDirectoryGridView;

namespace Daldalio.Adaxes.Web.UI.Reports
{
	/// <summary>
	/// An abstract class representing a report.
	/// </summary>
	public abstract class Report : IReport, IDisposable
	{
		#region IReport members

		/// <summary>
		/// The IReport members are implemented explicitly and forward to protected members, so
		/// subclasses override those members and callers use the interface.
		/// </summary>
		string IReport.Description
		{
			get
			{
				return this.Description;
			}
		}

		string IReport.Name
		{
			get
			{
				return this.Name;
			}
		}

		System.Web.UI.Control IReport.OptionsControl
		{
			get
			{
				return this.OptionsControl;
			}
		}

		string IReport.OptionsSpecificDescription
		{
			get
			{
				return this.OptionsSpecificDescription;
			}
		}

		bool IReport.RequireSearchInParameter
		{
			get
			{
				return this.RequireSearchInParameter;
			}
		}


		void IReport.InitDirectoryGridView(GridViewAdaxesReport gridView)
		{
			this.InitDirectoryGridView(gridView);
		}

		void IReport.LoadState(string state)
		{
			this.LoadState(state);
		}

		string IReport.SaveState()
		{
			return this.SaveState();
		}

		#endregion

		#region IDisposable members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Finalization is suppressed even though Report declares no finalizer, which keeps the
			// standard dispose pattern for subclasses that add one.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Gets a flag indicating if this report has been disposed.
		/// </summary>
		public bool Disposed
		{
			get
			{
				return this.disposed;
			}
		}
		#endregion


		#region Fields, protected members

		private bool optionsControlCreated = false;

		private Control optionsControl = null;

		private bool disposed = false;

		/// <summary>
		/// Gets an informative description of the report.
		/// </summary>
		protected abstract string Description
		{
			get;
		}

		/// <summary>
		/// Gets the name of the report.
		/// </summary>
		protected abstract string Name
		{
			get;
		}
		
		/// <summary>
		/// Gets an information about options of this report.
		/// </summary>
		protected abstract string OptionsSpecificDescription
		{
			get;
		}


		/// <summary>
		/// Gets a user control displaying report specific parameters.
		/// </summary>
		protected virtual Control OptionsControl
		{
			get
			{
				this.EnsureOptionsControlCreated();
				return this.optionsControl;
			}
		}

		/// <summary>
		/// Gets a flag indicating whether the <b>In</b> parameter is required.
		/// </summary>
		protected virtual bool RequireSearchInParameter
		{
			get
			{
				return true;
			}
		}


		///	<summary>
		/// Gets a flag indicating whether AsyncFilterBuilding is supported by this report.
		///	</summary>
		public virtual bool SupportAsyncFilterBuilding
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Initializes a specific directory grid view.
		/// </summary>
		/// <param name="gridView">The directory grid view.</param>
		protected virtual void InitDirectoryGridView(GridViewAdaxesReport gridView)
		{
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// This only marks the report as disposed. Subclasses that hold resources release them
			// in an override.
			this.disposed = true;
		}


		/// <summary>
		/// Ensures that the options user control is created.
		/// </summary>
		protected void EnsureOptionsControlCreated()
		{
			// The flag, not a null check, guards creation, so a CreateOptionsControl that returns
			// null runs only once.
			if (!this.optionsControlCreated)
			{
				this.optionsControlCreated = true;
				this.optionsControl = this.CreateOptionsControl();
			}
		}

		/// <summary>
		/// Creates a user control displaying specific parameters.
		/// </summary>
		/// <returns>
		/// The created control.
		/// </returns>
		protected abstract Control CreateOptionsControl();


		/// <summary>
		/// Restores view state from its serialized string representation.
		/// </summary>
		/// <param name="state">The string containing the serialized view state.</param>
		protected virtual void LoadState(string state)
		{
		}

		/// <summary>
		/// Returns a serialized string representation of the current view state.
		/// </summary>
		/// <returns>The serialized state as a string.</returns>
		protected virtual string SaveState()
		{
			// Null means the report has no state to save.
			return null;
		}
		
		#endregion
	}
}
