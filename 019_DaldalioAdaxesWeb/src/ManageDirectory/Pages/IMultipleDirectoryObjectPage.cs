using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory.UserControls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Pages
{
	/// <summary>
	/// Provide mean to set up target objects list to process.
	/// </summary>
	public interface IMultipleDirectoryObjectPage : IDirectoryObjectPage
	{
		/// <summary>
		/// Gets the control on the page, which edits the bulk Recipient settings.
		/// </summary>
		IMultipleDirectoryObjectControl MainControl { get; }

		/// <summary>
		/// Gets list of directory objects to process.
		/// </summary>
		ReadOnlyCollection<DirectoryObjectInfo> DirectoryObjects { get; }

		/// <summary>
		/// Creates <see cref="CrossPageDataPinger"/> for asynchronous bind operation
		/// </summary>
		void InitCrossPageDataPinger(Guid[] crossPageDataIds, int pingPeriodMilliseconds);

		/// <summary>
		/// Sets directory objects to be displayed on the page.
		/// </summary>
		void SetDirectoryObjects(IList<DirectoryObjectInfo> directoryObjectsArg);

		/// <summary>
		/// Sets the operation results information.
		/// </summary>
		/// <param name="operations">
		/// The operations which results should be displayed.
		/// </param>
		void SetOperationResults(IList<OperationInfo> operations);
	}
}
