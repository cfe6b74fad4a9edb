/*
 * Abstract base that holds a user path, an operation context and a credential provider, set once
 * at construction. Subclasses read them through protected getters and do the work in Execute,
 * which returns an object result.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	/// <summary>
	/// Base class for extra user operations supported by <see cref="OnPremiseDirectoryConnector"/>.
	/// </summary>
	abstract class UserExtraOperation
	{
		private readonly AdsPath userPath;
		private readonly DirectoryConnectorOperationContext context;
		private readonly IOnPremiseObjectOperationCredentialProvider credentialProvider;

		/// <summary>
		/// The arguments are stored as given, with no null checks.
		/// </summary>
		protected UserExtraOperation(AdsPath userPath, DirectoryConnectorOperationContext context, IOnPremiseObjectOperationCredentialProvider credentialProvider)
		{
			this.userPath = userPath;
			this.context = context;
			this.credentialProvider = credentialProvider;
		}

		public abstract object Execute();

		protected AdsPath UserPath
		{
			get { return userPath; }
		}

		protected DirectoryConnectorOperationContext Context
		{
			get { return context; }
		}

		protected IOnPremiseObjectOperationCredentialProvider CredentialProvider
		{
			get { return credentialProvider; }
		}
	}
}
