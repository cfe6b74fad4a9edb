namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Contains options specifying how an object is restored from Recycle Bin.
	/// </summary>
	internal class RestoreObjectArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RestoreObjectArgs"/> class.
		/// </summary>
		/// <param name="restoreChildObjects">if set to <c>true</c> child objects are also restored.</param>
		public RestoreObjectArgs(bool restoreChildObjects)
		{
			// Only sets the flag; restoring child objects happens in the code that reads it.
			this.restoreChildObjects = restoreChildObjects;
		}

		#endregion

		#region Public properties

		private readonly bool restoreChildObjects;
		/// <summary>
		/// Gets a value indicating whether child objects are also restored.
		/// </summary>
		/// <value><c>true</c> if child objects are also restored; otherwise, <c>false</c>.</value>
		public bool RestoreChildObjects
		{
			get
			{
				return restoreChildObjects;
			}
		}

		#endregion
	}
}
