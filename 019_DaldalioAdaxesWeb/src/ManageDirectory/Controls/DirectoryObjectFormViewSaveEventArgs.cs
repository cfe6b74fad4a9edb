using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	#region Class DirectoryObjectFormViewSaveEventArgs

	/// <summary>
	/// Provides data for the save event of a Directory Object Form View.
	/// </summary>
	public class DirectoryObjectFormViewSaveEventArgs : EventArgs
	{
		#region Data

		/// <summary>
		/// Never null; the constructor rejects null.
		/// </summary>
		IDictionary<string, PropertyModification> modifications;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the <see cref="DirectoryObjectFormViewSaveEventArgs"/> class instance.
		/// </summary>
		/// <param name="modifications">
		/// Modification information, that was contained in a Directory Object Form View.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <para><paramref name="modifications"/> is <see langword="null"/>.</para>
		/// </exception>
		public DirectoryObjectFormViewSaveEventArgs(IDictionary<string, PropertyModification> modifications)
		{
			if(modifications == null)
				throw new ArgumentNullException("modifications");

			this.modifications = modifications;
		}

		#endregion

		#region Properties

		#region Property Modifications

		/// <summary>
		/// Gets the modification information, that was contained in a Directory Object Form View.
		/// </summary>
		/// <value>
		/// <para>
		/// Dictionary, that is mapped to collections, that contain modifications to different properties.
		/// </para>
		/// <para>
		/// Never <see langword="null"/>.
		/// </para>
		/// </value>
		public IDictionary<string, PropertyModification> Modifications
		{
			get{ return modifications; }
		}

		#endregion

		#endregion
	}

	#endregion
}
