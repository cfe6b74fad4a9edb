using System;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration
{
	/// <summary>
	/// An exception thrown when trying to sync data for a user with Entra ID.
	/// </summary>
	internal class PssClientEntraIdSyncException : Exception
	{
		/// <summary>
		/// Only a message is stored; no inner exception is kept.
		/// </summary>
		public PssClientEntraIdSyncException(string message)
			: base(message)
		{
		}
	}
}
