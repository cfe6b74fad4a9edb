/*
 * Parses paths written in canonical-name form into ProviderPath values and builds canonical names
 * from DNs. The raw string is split at unescaped separators, and root names become root tokens.
 * Once a server is known, the longest leading run of parts that matches one of the server's naming
 * contexts is merged into a single token. ConvertToPath then asks the token collection for the
 * root, server and container parts and translates the container's canonical name to a DN through
 * the drive. Separators inside values are written with the escape character before them, and the
 * splitter keeps that pair intact inside a token.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Provider
{
    internal class CanonicalProviderPathParser : ProviderPathParser
    {
        #region Constants
        public const char EscapeChar = '\\';
        #endregion

        #region Constructors
        public CanonicalProviderPathParser(ProviderPathParserSettings settings)
            : base(settings)
        {
        }
        #endregion

        #region ProviderPathParser members
        protected override void TokenizeString(string str, PathTokenCollection tokens)
        {
            // A null or empty string adds no tokens.
            if (string.IsNullOrEmpty(str))
            {
                return;
            }

            List<string> tokenStrings = SplitBySeparators(str);
            AddTokens(tokenStrings, tokens);
        }

        /// <summary>
        /// Returns null, rather than throwing, when the tokens do not form a complete path. It also
        /// returns null when a container is named without a server, or when the canonical name
        /// cannot be translated to a DN.
        /// </summary>
        protected override ProviderPath ConvertToPath(PathTokenCollection tokens)
        {
            if (tokens == null)
            {
                throw new ArgumentNullException("tokens");
            }

            ProviderRoot providerRoot;
            string simpleContainerName;
            string serverName;
            string containerName;
            if (!tokens.DeterminePathParts(out providerRoot, out simpleContainerName, out serverName, out containerName))
            {
                return null;
            }

            string containerDN = null;
            if (!string.IsNullOrEmpty(containerName))
            {
                if (string.IsNullOrEmpty(serverName))
                {
                    return null;
                }

                containerDN = DriveInfo.TranslateCanonicalNameToDN(containerName, serverName);
                if (containerDN == null)
                {
                    return null;
                }
            }

            // Only the Lorverio root carries the simple container name. Any other root yields a
            // path of just the server and container.
            if (providerRoot == ProviderRoot.Adaxes)
            {
                return new ProviderPath(simpleContainerName, serverName, containerDN);
            }

            return new ProviderPath(serverName, containerDN);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Inverse of tokenizing: the DN's domain components form the first part, followed by the
        /// other RDN values from the root downward, each with its separators escaped.
        /// </summary>
        public static string BuildCanonicalName(DN dn)
        {
            if (dn == null)
            {
                throw new ArgumentNullException("dn");
            }

            string[] parts = SplitDNOnCanonicalNameParts(dn);
            return string.Join(Separator.ToString(), parts);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Works left to right, because each step asks the collection built so far which path parts
        /// it already holds; the order of tokens therefore decides how later strings are treated.
        /// </summary>
        private void AddTokens(List<string> tokenStrings, PathTokenCollection tokens)
        {
            for (int i = 0; i < tokenStrings.Count; i++)
            {
                string tokenString = tokenStrings[i];
                if (StringComparer.OrdinalIgnoreCase.Equals(AdaxesRoot, tokenString))
                {
                    //Lorverio: 
                    RootPathToken rootToken = new RootPathToken(ProviderRoot.Adaxes);
                    tokens.Add(rootToken);
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(ActiveDirectoryRoot, tokenString))
                {
                    //ActiveDirectory:
                    RootPathToken rootToken = new RootPathToken(ProviderRoot.ActiveDirectory);
                    tokens.Add(rootToken);
                }
                else
                {
                    ProviderRoot providerRoot;
                    string simpleContainerName;
                    string serverName;
                    string containerName;

                    // A plain token is added when the parts cannot be determined yet, when no
                    // server is known, or when a container is already set. Only the first string
                    // after the server is checked against naming contexts.
                    if (!tokens.DeterminePathParts(out providerRoot, out simpleContainerName, out serverName, out containerName))
                    {
                        tokens.Add(new PlainPathToken(tokenString));
                    }
                    else if (string.IsNullOrEmpty(serverName))
                    {
                        tokens.Add(new PlainPathToken(tokenString));
                    }
                    else if (!string.IsNullOrEmpty(containerName))
                    {
                        //Currently canonical name is specified. Do not allow split it on more parts.
                        tokens.Add(new PlainPathToken(tokenString));
                    }
                    else
                    {
                        ServerInfo serverInfo = DriveInfo.GetServerInfo(serverName);
                        if (serverInfo == null)
                        {
                            tokens.Add(new PlainPathToken(tokenString));
                        }
                        else
                        {
                            string[] maxNamingContext = null;
                            List<string[]> namingContexts = GetNamingContexts(serverInfo);
                            // The remaining strings, from the current one to the end, are compared
                            // with each naming context as a prefix.
                            List<string> objectPath = tokenStrings.GetRange(i, tokenStrings.Count - i);
                            foreach (string[] namingContext in namingContexts)
                            {
                                if (IsParentNamingContext(namingContext, objectPath))
                                {
                                    // The longest matching context wins. For example, with
                                    // remaining parts corp.example, Configuration, Sites, the
                                    // contexts [corp.example] and [corp.example, Configuration]
                                    // both match, and the second is chosen.
                                    if (maxNamingContext == null || namingContext.Length > maxNamingContext.Length)
                                    {
                                        maxNamingContext = namingContext;
                                    }
                                }
                            }

                            if (maxNamingContext != null)
                            {
                                // The matched parts are rejoined with the separator into one
                                // token, so the naming context counts as a single path element.
                                PlainPathToken plainPathToken = new PlainPathToken(string.Join(Separator.ToString(), maxNamingContext));
                                tokens.Add(plainPathToken);
                                // Skips the extra strings the merged token consumed; the loop's
                                // own increment moves past the last of them. In the example above,
                                // i grows by 1, and the next iteration handles Sites.
                                i += maxNamingContext.Length - 1;
                            }
                            else
                            {
                                tokens.Add(new PlainPathToken(tokenString));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits at unescaped separators. Two consecutive escape characters are kept as a pair,
        /// and an escape character before a separator is kept with it inside the token. An escape
        /// character before any other character is dropped, and the character starts a new token. A
        /// leading separator or two separators in a row yield empty tokens, an empty final token is
        /// not added, and a trailing lone escape character is dropped.
        /// </summary>
        private static List<string> SplitBySeparators(string str)
        {
            List<string> tokenStrings = new List<string>();
            // BeforeStart is only the starting value; every branch tests for EscapeCharProcessed
            // alone, so it behaves like NormalChar.
            ParserState state = ParserState.BeforeStart;
            StringBuilder tokenStringBuilder = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                switch (ch)
                {
                    case EscapeChar:
                        if (state == ParserState.EscapeCharProcessed)
                        {
                            tokenStringBuilder.Append(EscapeChar);
                            tokenStringBuilder.Append(EscapeChar);
                            state = ParserState.NormalChar;
                        }
                        else
                        {
                            state = ParserState.EscapeCharProcessed;
                        }
                        break;
                    case Separator:
                        if (state == ParserState.EscapeCharProcessed)
                        {
                            tokenStringBuilder.Append(EscapeChar);
                            tokenStringBuilder.Append(Separator);
                        }
                        else
                        {
                            tokenStrings.Add(tokenStringBuilder.ToString());
                            tokenStringBuilder = new StringBuilder();
                        }
                        // Resetting the state here means the next escape character starts a fresh
                        // escape sequence.
                        state = ParserState.NormalChar;
                        break;
                    default:
                        if (state == ParserState.EscapeCharProcessed)
                        {
                            //Previous char was EscapeChar.
                            //That's wrong.
                            tokenStrings.Add(tokenStringBuilder.ToString());
                            tokenStringBuilder = new StringBuilder();
                        }
                        tokenStringBuilder.Append(ch);
                        state = ParserState.NormalChar;
                        break;
                }
            }

            if (tokenStringBuilder.Length > 0)
            {
                tokenStrings.Add(tokenStringBuilder.ToString());
            }

            return tokenStrings;
        }

        /// <summary>
        /// Walks the RDNs from the last index, the root, towards the first. Consecutive dc
        /// components at the root end are merged into one dotted DNS name. For example, RDNs
        /// CN=John, OU=Sales, DC=corp, DC=example give the parts corp.example, Sales, John.
        /// </summary>
        private static string[] SplitDNOnCanonicalNameParts(DN dn)
        {
            List<string> parts = new List<string>();
            int i = dn.Rdns.Count - 1;
            //Combine domain to DNS name
            StringBuilder domainDNSNameBuilder = new StringBuilder();
            for (; i >= 0; i--)
            {
                Rdn rdn = dn.Rdns[i];
                if (!StringComparer.OrdinalIgnoreCase.Equals("dc", rdn.Type))
                {
                    break;
                }
                // The first dc visited is the root-most label. Later labels are inserted in front
                // of it with a dot, so corp is placed before example.
                if (i != dn.Rdns.Count - 1)
                {
                    //Not the first domain part. Add separator
                    domainDNSNameBuilder.Insert(0, ".");
                }
                domainDNSNameBuilder.Insert(0, rdn.Value);
            }
            // A DN with no trailing dc components produces no domain part, and all its RDN values
            // are listed from the root downward.
            if (domainDNSNameBuilder.Length > 0)
            {
                parts.Add(domainDNSNameBuilder.ToString());
            }

            for (; i >= 0; i--)
            {
                Rdn rdn = dn.Rdns[i];
                // Separators inside a value are escaped, so that SplitBySeparators keeps the value
                // as one token.
                parts.Add(rdn.Value.Replace(Separator.ToString(), EscapeChar.ToString() + Separator.ToString()));
            }

            return parts.ToArray();
        }

        /// <summary>
        /// Converts each naming context DN of the server into canonical parts, so that it can be
        /// compared element by element with path tokens.
        /// </summary>
        private static List<string[]> GetNamingContexts(ServerInfo serverInfo)
        {
            List<string[]> namingContexts = new List<string[]>(serverInfo.NamingContexts.Count);
            foreach (DN namingContext in serverInfo.NamingContexts)
            {
                string[] contextNameParts = SplitDNOnCanonicalNameParts(namingContext);
                namingContexts.Add(contextNameParts);
            }

            return namingContexts;
        }

        /// <summary>
        /// Case-insensitive prefix test: true only if every part of the naming context equals the
        /// part of the path at the same position. A context longer than the path never matches.
        /// </summary>
        private static bool IsParentNamingContext(IList<string> namingContext, IList<string> objectPath)
        {
            if (namingContext.Count > objectPath.Count)
            {
                return false;
            }

            for (int i = 0; i < namingContext.Count; i++)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals(namingContext[i], objectPath[i]))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        private enum ParserState
        {
            BeforeStart,
            NormalChar,
            EscapeCharProcessed,
        }
    }
}
