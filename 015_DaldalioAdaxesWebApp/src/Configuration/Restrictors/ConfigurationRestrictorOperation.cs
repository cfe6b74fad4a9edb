namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// Represents operation settings restrictor.
	/// </summary>
	public class ConfigurationRestrictorOperation : IConfigurationRestrictorOperation
	{
		/// <summary>
		/// Constructs new instance.
		/// </summary>
		public ConfigurationRestrictorOperation()
		{
		}

		/// <summary>
		/// Constructs new instance.
		/// </summary>
		/// <param name="isAllowed"><lang cref="bool"/> value indicating whether the operation is allowed without extra checks.</param>
		public ConfigurationRestrictorOperation(bool isAllowed)
		{
			// IsAllowed can only change from false to true later, through SetIsAllowed.
			this.isAllowed=isAllowed;
		}

		/// <summary>
		/// Gets a value indicating whether the configuration restrictor operation allowed without extra checks.
		/// </summary>
		/// <returns><see cref="bool"/> value indicating whether the operation is allowed without extra checks.</returns>
		public bool IsAllowed { get { return isAllowed; } }

		/// <summary>
		/// Sets <see cref="IsAllowed"/> to true;
		/// </summary>
		internal void SetIsAllowed()
		{
			// Restrictors call this once any part of the operation is granted; there is no way to
			// reset it.
			isAllowed = true;
		}

		bool isAllowed;
	}
}
