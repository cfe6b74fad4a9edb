using System;
using System.Linq;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a several objects selection web-control, which is a listbox and two select buttons.
	/// When you click one of the select buttons, you open a page, where you can accomplish
	/// one of the following actions: select object from the Directory; specify DN.
	/// </summary>
	public interface ISelectDirectoryObjectListBox : IWebControl
	{
		/// <summary>
		/// Loads stored items into the control.
		/// </summary>
		/// <param name="directoryObjectReferences">Object references array of the objects that are to be
		/// loaded into the control.</param>
		void LoadItems(DirectoryObjectReference[] directoryObjectReferences);

		/// <summary>
		/// Saves all the items from the control to the object reference modification collection passed
		/// as a parameter.
		/// </summary>
		/// <param name="objectReferenceCollection">An object collection interface.</param>
		void SaveItems(IAdmObjectReferenceModificationCollection objectReferenceCollection);

		/// <summary>
		/// Gets the stored items as an array.
		/// </summary>
		/// <returns>Returns an array of object references.</returns>
		IAdmObjectReference[] GetItems();
	}
}
