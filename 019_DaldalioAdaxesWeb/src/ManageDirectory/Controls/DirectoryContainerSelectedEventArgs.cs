using System;

using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Provides data for the <see cref="DirectoryBrowser.ContainerSelected"/> event.
	/// </summary>
	public class DirectoryContainerSelectedEventArgs : EventArgs
	{

		#region Fields

		private readonly string containerPath;

		#endregion // Fields

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="DirectoryContainerSelectedEventArgs"/> class.
		/// </summary>
		/// <param name="containerPath">The path of the selected container.</param>
		/// 
		/// <exception cref="ArgumentNullException"><paramref name="containerPath"/> is a null reference.</exception>
		/// <exception cref="ArgumentException">The <see cref="String.Length"/> property of <paramref name="containerPath"/> is equal to 0.</exception>
		public DirectoryContainerSelectedEventArgs(string containerPath)
		{
			// An empty path is rejected as well as null, so handlers can rely on a non-empty
			// ContainerPath.
			ExceptionHelper.ThrowIfNullOrEmpty(containerPath, "containerPath");

			this.containerPath = containerPath;
		}

		#endregion // Construction

		#region Properties

		/// <summary>
		/// Gets the path of the selected container.
		/// </summary>
		/// <value>The path of the selected container.</value>
		public string ContainerPath
		{
			get { return containerPath; }
		}

		#endregion // Properties
	}
}
