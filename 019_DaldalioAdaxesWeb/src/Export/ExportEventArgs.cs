namespace Daldalio.Adaxes.Web.Export
{
	using System;

	/// <summary>
	/// The arguments for Export event.
	/// </summary>
	public class ExportEventArgs : EventArgs
	{
		private IExportProvider provider;

		/// <summary>
		/// Initializes a new instance of the ExportEventArgs class.
		/// </summary>
		/// <param name="provider">The export provider the event occured in.</param>
		public ExportEventArgs(IExportProvider provider)
		{
			// The provider is required so that handlers can always read Provider without a null
			// check.
			if (provider == null)
			{
				throw new ArgumentNullException("provider");
			}

			this.provider = provider;
		}

		/// <summary>
		/// Gets the export provider the event has been raised in.
		/// </summary>
		public IExportProvider Provider
		{
			get
			{
				return this.provider;
			}
		}
	}
}
