/*
 * Base for operations guarded by the brute force executor. It holds the authentication input, the
 * client's brute-force parameters, the execution context and a resource provider, and requires all
 * four to be non-null. Derived classes supply the protection keys, the security question
 * parameters and the Execute step. The executor reads BruteForceProtectionParameters and
 * HostAddress, and writes TemporaryTicket after a success.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
	public abstract class ProtectableOperation : IProtectableOperation
	{
		private AuthenticationParameters authenticationParameters;
		private BruteForceProtectionParameters bruteForceProtectionParameters;
		private ExecutionContext executionContext;
		private IResourceProvider resourceProvider;
		private string temporaryTicket;

		protected ProtectableOperation(
			AuthenticationParameters authenticationParameters,
			BruteForceProtectionParameters bruteForceProtectionParameters,
			ExecutionContext executionContext,
			IResourceProvider resourceProvider)
		{
			if (authenticationParameters == null)
			{
				throw new ArgumentNullException("authenticationParameters");
			}

			// Must not be null, because the executor reads
			// BruteForceProtectionParameters.MustGenerateTemporaryTicket after a successful run
			// without checking it.
			if (bruteForceProtectionParameters == null)
			{
				throw new ArgumentNullException("bruteForceProtectionParameters");
			}

			if (executionContext == null)
			{
				throw new ArgumentNullException("executionContext");
			}

			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}

			this.authenticationParameters = authenticationParameters;
			this.bruteForceProtectionParameters = bruteForceProtectionParameters;
			this.executionContext = executionContext;
			this.resourceProvider = resourceProvider;
		}

		#region IProtectableOperation

		public abstract IList<string> ProtectionKeys { get; }

		public BruteForceProtectionParameters BruteForceProtectionParameters
		{
			get { return bruteForceProtectionParameters; }
		}

		public abstract SecurityQuestionParameters SecurityQuestionParameters { get; set; }

		public string HostAddress
		{
			// Read from the execution context on each access rather than captured at construction.
			get { return executionContext.UserHostAddress; }
		}

		public abstract Task Execute();

		#endregion //IProtectableOperation

		protected AuthenticationParameters AuthenticationParameters
		{
			get { return authenticationParameters; }
		}
		
		protected IResourceProvider ResourceProvider
		{
			get { return resourceProvider; }
		}

		protected ExecutionContext ExecutionContext
		{
			get { return executionContext; }
		}

		/// <summary>
		/// Set by the executor after a successful run when a ticket is requested, and null
		/// otherwise; controllers pass it on to the response.
		/// </summary>
		public string TemporaryTicket
		{
			get { return temporaryTicket; }
			set { temporaryTicket = value; }
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of the input with SHA-256 and writes each of the 32 bytes as two
		/// uppercase hex digits, giving a 64-character string; for example, byte 0x0A becomes "0A".
		/// </summary>
		protected string CalculateHash(string input)
		{
			StringBuilder hashBuilder = new StringBuilder();
			using (var hasher = new SHA256Cng())
			{
				byte[] bytes = Encoding.UTF8.GetBytes(input);
				foreach (byte b in hasher.ComputeHash(bytes))
				{
					hashBuilder.Append(b.ToString("X2"));
				}
			}

			return hashBuilder.ToString();
		}
	}
}
