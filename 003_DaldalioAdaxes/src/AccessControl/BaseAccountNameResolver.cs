using System;
using System.Security.Authentication;
using System.Security.Principal;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Provide functionality for account name resoulution.
    /// </summary>
    public class BaseAccountNameResolver
    {
        /// <summary>
        /// Holds the shared resolver. It is created lazily, and the setter can replace it with a
        /// subclass.
        /// </summary>
        private static BaseAccountNameResolver instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseAccountNameResolver"/> class.
        /// </summary>
        protected BaseAccountNameResolver()
        {
        }

        /// <summary>
        /// Gets instance of the <see cref="BaseAccountNameResolver"/> class.
        /// </summary>
        public static BaseAccountNameResolver Instance
        {
            get
            {
                if (instance == null)
                {
                    BaseAccountNameResolver newInstance = new BaseAccountNameResolver();
                    // If several threads race to create the resolver, only the first one is stored
                    // and every caller gets that same instance.
                    Interlocked.CompareExchange(ref instance, newInstance, null);
                }

                return instance;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                instance = value;
            }
        }

        /// <summary>
        /// Resolves given <paramref name="accountName"/> to SID.
        /// </summary>
        public virtual Sid LookupAccountSid(string accountName)
        {
            // An empty name throws before any translation is attempted.
            ExceptionHelper.ThrowIfNullOrEmpty(accountName, "accountName");

            try
            {
                NTAccount account = new NTAccount(accountName);
                return new Sid((SecurityIdentifier)account.Translate(typeof(SecurityIdentifier)));
            }
            catch (Exception ex)
            {
                // Any failure from translation, not only an unmapped name, is turned into
                // IdentityNotMappedException, and only the message is kept.
                throw new IdentityNotMappedException(ex.Message);
            }
        }
    }
}
