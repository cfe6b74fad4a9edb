using System;
using System.Globalization;
using Propsettings = Daldalio.Adaxes.PowerShellModule.Resources;

namespace Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers
{
	/// <summary>
	/// Exception used for problems while resolving directory object by identity.
	/// </summary>
	public class IdentityResolvingException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityResolvingException"/> class.
		/// </summary>
		public IdentityResolvingException()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityResolvingException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public IdentityResolvingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityResolvingException"/> class.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">The exception that is the cause of
		/// the current exception, or a null reference if no inner exception is specified.</param>
		public IdentityResolvingException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdentityResolvingException"/> class.
		/// </summary>
		/// <param name="context">Identity resolving context.</param>
		internal IdentityResolvingException(IdentityResolvingContext context)
			: this(CreateMessage(context))
		{
		}

		/// <summary>
		/// The message reports the identity as it was given, after any PSObject unwrapping. The
		/// partition is added only when one was set.
		/// </summary>
		private static string CreateMessage(IdentityResolvingContext context)
		{
			// Without a partition, the template that omits the "under" part is used, so no empty
			// placeholder appears.
			if (context.Partition == null)
			{
				return String.Format(
					CultureInfo.CurrentCulture,
					Propsettings.Strings.ErrorCanNotFindObjectIdentityTemplate,
					context.Identity);
			}

			// The identity fills the first placeholder and the partition the second, so the
			// template must keep that order.
			return String.Format(
				CultureInfo.CurrentCulture,
				Propsettings.Strings.ErrorCanNotFindObjectIdentityUnderTemplate,
				context.Identity,
				context.Partition);
		}
	}
}
