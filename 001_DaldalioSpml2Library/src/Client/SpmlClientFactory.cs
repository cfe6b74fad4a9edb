/*
 * Keeps a process-wide registry mapping URI schemes to factories, and routes each string URI to
 * the factory for its scheme to create a client or check credentials. Each URI is first checked to
 * be well-formed and absolute, then its scheme is looked up. All registry access happens under a
 * lock on the dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using Daldalio.Spml2Library.Resources;
using Daldalio.Spml2Library.Utils;

namespace Daldalio.Spml2Library.Client
{
    public abstract class SpmlClientFactory
    {
        /// <summary>
        /// Keys are compared case-sensitively with Uri.Scheme, and one factory may appear under
        /// several schemes.
        /// </summary>
        private static Dictionary<string, SpmlClientFactory> clientFactories = new Dictionary<string, SpmlClientFactory>();

        protected abstract ICollection<string> SupportedUriSchemes { get; }

        protected abstract SpmlClient CreateClient(Uri uri, NetworkCredential credential);

        protected abstract void VerifyCredential(Uri uri, NetworkCredential credential, SpmlClientAdapter adapter);

        public static void RegisterFactory(SpmlClientFactory spmlClientFactory)
        {
            if (spmlClientFactory == null)
            {
                throw new ArgumentNullException("spmlClientFactory");
            }

            // Conflicting schemes are collected while free ones are still added, so a partial
            // registration stays in place. For example, a factory for "http" and "https" when
            // "http" is taken gets "https" registered, then throws an exception naming "http".
            StringBuilder errorMessageBuilder = new StringBuilder();
            bool isErrorMessageEmpty = true;

            lock (clientFactories)
            {
                foreach (string uriScheme in spmlClientFactory.SupportedUriSchemes)
                {
                    if (clientFactories.ContainsKey(uriScheme))
                    {
                        if (!isErrorMessageEmpty)
                        {
                            errorMessageBuilder.Append(", ");
                        }
                        isErrorMessageEmpty = false;
                        errorMessageBuilder.Append(uriScheme);
                    }
                    else
                    {
                        clientFactories.Add(uriScheme, spmlClientFactory);
                    }
                }
            }

            // The exception is built only after the lock is released.
            if (errorMessageBuilder.Length > 0)
            {
                throw new Spml2Exception(String.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorForSpecifiedTransportProtocolClientFactoryIsAlreadyRegisteredTemplate,
                                        errorMessageBuilder));
            }
        }

        /// <summary>
        /// Returns false when no factory was registered for the scheme.
        /// </summary>
        public static bool UnregisterFactory(string uriScheme)
        {
            if (uriScheme == null)
            {
                throw new ArgumentNullException("uriScheme");
            }

            lock (clientFactories)
            {
                return clientFactories.Remove(uriScheme);
            }
        }

        /// <summary>
        /// A null or relative URI fails the well-formed check with FormatException. Otherwise the
        /// call only confirms that some factory handles the scheme, and discards that factory.
        /// </summary>
        public static void VerifyUri(string uri)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
            {
                throw new FormatException(Strings.ErrorInvalidUriFormat);
            }

            GetFactory(new Uri(uri));
        }

        public static void VerifyCredential(string uri, NetworkCredential credential, SpmlClientAdapter adapter)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
            {
                throw new FormatException(Strings.ErrorInvalidUriFormat);
            }

            Uri uriObject = new Uri(uri);
            GetFactory(uriObject).VerifyCredential(uriObject, credential, adapter);
        }

        /// <summary>
        /// Same validation and lookup as VerifyCredential. The string is parsed once and that Uri
        /// object is passed to the chosen factory.
        /// </summary>
        public static SpmlClient CreateClient(string uri, NetworkCredential credential)
        {
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
            {
                throw new FormatException(Strings.ErrorInvalidUriFormat);
            }

            Uri uriObject = new Uri(uri);
            return GetFactory(uriObject).CreateClient(uriObject, credential);
        }


        /// <summary>
        /// Throws NotSupportedException in two ways: with an empty registry it says no protocol is
        /// supported, and otherwise it lists the registered schemes. The keys are copied under the
        /// lock so the message can be formatted outside it.
        /// </summary>
        private static SpmlClientFactory GetFactory(Uri uri)
        {
            string[] supportedSchemes = null;

            lock (clientFactories)
            {
                if (clientFactories.Count > 0)
                {
                    if (clientFactories.ContainsKey(uri.Scheme))
                    {
                        return clientFactories[uri.Scheme];
                    }
                    else
                    {
                        supportedSchemes = new string[clientFactories.Keys.Count];
                        clientFactories.Keys.CopyTo(supportedSchemes, 0);
                    }
                }
            }

            if (supportedSchemes == null)
            {
                throw new NotSupportedException(Strings.ErrorNoneOfTransportProtocolIsSupported);
            }

            StringBuilder schemesString = new StringBuilder();
            bool isSchemesStringEmpty = true;
            foreach (string uriScheme in supportedSchemes)
            {
                if (!isSchemesStringEmpty)
                {
                    schemesString.Append(", ");
                }
                isSchemesStringEmpty = false;
                schemesString.Append(uriScheme);
            }

            throw new NotSupportedException(String.Format(
                CultureInfo.CurrentCulture, Strings.ErrorProviderUriUnsupportedProtocolTemplate, uri.Scheme, schemesString));
        }
    }
}
