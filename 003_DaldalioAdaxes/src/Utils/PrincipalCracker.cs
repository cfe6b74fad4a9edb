using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Represents the account's name.
	/// </summary>
	/// <remarks>
	/// <para>Following example translates the account name from NetBios style to UPN:
	/// <code>
	/// PrincipalCracker resolver = new PrincipalCracker("domain\\admin");
	/// Console.WriteLine(resolver.ToString());	// outputs "admin@domain.example"
	/// </code>
	/// </para>
	/// </remarks>
	public class PrincipalCracker
	{
		internal const char NtlmNameSeparator = '\\';
		internal const char KerberosNameSeparator = '@';

		readonly string name;
		readonly string domain;
		readonly PrincipalStyle style;

		/// <summary>
		/// Initializes a new instance of the <see cref="Daldalio.Adaxes.Utils.PrincipalCracker"/> class.
		/// </summary>
		/// <param name="principal">The principal to crack.</param>
		public PrincipalCracker(string principal)
		{
			if (principal == null)
			{
				throw new ArgumentNullException("principal");
			}

			// The NTLM form is tried first; a string with exactly one backslash is always parsed
			// as NTLM, even if it also contains '@'.
			string[] parts = principal.Split(new[] { NtlmNameSeparator });

			// Exactly two parts are required; zero or several separators fall through to the
			// Kerberos check and then to FormatException.
			if (parts.Length == 2)
			{
				// Parts may be empty, e.g. "\admin" gives an empty domain; TryParse rejects that
				// but this constructor does not.
				name = parts[1];
				domain = parts[0];
				style = PrincipalStyle.Ntlm;
				return;
			}

			parts = principal.Split(new[] { KerberosNameSeparator });

			if (parts.Length == 2)
			{
				name = parts[0];
				domain = parts[1];
				style = PrincipalStyle.Kerberos;
				return;
			}

			throw new FormatException(Strings.ErrorWrongPrincipalFormat);
		}

		/// <summary>
		/// Account name. 
		/// </summary>
		public string Username
		{
			get { return name; }
		}

		/// <summary>
		/// Account domain name.
		/// </summary>
		public string Domain
		{
			get { return domain; }
		}

		/// <summary>
		/// Normalized domain name. In case of the NTLM style will lookup the FQDN from NetBios.
		/// </summary>
		public string NormalizedDomainName
		{
			get
			{
				// Only NTLM domains are NetBIOS names needing lookup; Kerberos domains are
				// returned as given.
				if (Style == PrincipalStyle.Ntlm)
				{
					try
					{
						string result = SafeNativeMethods.NormalizeDomainName(Domain);
						// If the lookup fails or returns null, the raw NetBIOS domain is used, so
						// the result may not be a FQDN.
						return result ?? Domain;
					}
					catch (COMException)
					{
						return Domain;
					}
				}

				return Domain;
			}
		}

		/// <summary>
		/// Account format.
		/// </summary>
		public PrincipalStyle Style
		{
			get { return style; }
		}

		/// <summary>
		/// Converts this <see cref="Daldalio.Adaxes.Utils.PrincipalCracker"/> to a Kerberos style <see cref="string"/>.
		/// </summary>
		/// <returns>A Kerberos style <see cref="string"/> instance.</returns>
		public override string ToString()
		{
			return ToKerberosStyleName(name, NormalizedDomainName);
		}

		/// <summary>
		/// Converts this <see cref="Daldalio.Adaxes.Utils.PrincipalCracker"/> to a <see cref="NetworkCredential"/> instance.
		/// </summary>
		/// <param name="password">Password.</param>
		/// <returns>A network credential instance.</returns>
		public NetworkCredential ToNetworkCredential(string password)
		{
			return new NetworkCredential
			{
				UserName = Username,
				Domain = NormalizedDomainName,
				Password = password
			};
		}

		/// <summary>
		/// Converts NTLM or Kerberos-formatted account name and password to a<see cref="NetworkCredential"/> instance.
		/// </summary>
		/// <param name="principal">
		/// The account name in NTLM or Kerberos format.
		/// </param>
		/// <param name="password">
		/// Account password.
		/// </param>
		/// <returns>
		/// A user credentials instance.
		/// </returns>
		public static NetworkCredential ToNetworkCredential(string principal, string password)
		{
			PrincipalCracker cracker = new PrincipalCracker(principal);
			return cracker.ToNetworkCredential(password);
		}

		/// <summary>
		/// Converts NTLM or Kerberos-formatted account name and password to a<see cref="NetworkCredential"/> instance.
		/// </summary>
		/// <param name="principal">
		/// The account name in NTLM or Kerberos format.
		/// </param>
		/// <param name="password">
		/// Account password.
		/// </param>
		/// <returns>
		/// A user credentials instance.
		/// </returns>
		public static NetworkCredential ToNetworkCredential2(string principal, string password)
		{
			PrincipalCracker cracker = new PrincipalCracker(principal);
			// Kerberos input is kept whole as the user name with no separate domain; NTLM input is
			// split into user and domain.
			return (cracker.Style == PrincipalStyle.Ntlm) ?
				new NetworkCredential(cracker.Username, password, cracker.Domain) :
					new NetworkCredential(principal, password);
		}

		/// <summary>
		/// Converts Kerberos style name to NetBios one.
		/// </summary>
		/// <param name="username">Kerberos(UPN)-formatted account name.</param>
		/// <returns>NetBios-formatted account name.</returns>
		/// <remarks>
		/// <para>Method is not robust! Requires successful conversion of UPN to NetBios
		/// suffix, not contained in FQDN, though result will be correct (in that case).</para>
		/// </remarks>		
		public static string ToNetbiosName(string username)
		{
			PrincipalCracker parser;
			try
			{
				parser = new PrincipalCracker(username);
			}
			catch (FormatException)
			{
				// Assume user name is for local machine
				return username;
			}

			if (parser.Style == PrincipalStyle.Ntlm)
			{
				return username;
			}

			string netbiosDomain = NetbiosNameResolver.LookupNetbiosName(parser.Domain);

			if (netbiosDomain == null)
			{
				string[] domainNameParts = parser.Domain.Split(new[] { '.' });
				netbiosDomain = domainNameParts[0].ToUpperInvariant();
			}

			return netbiosDomain + NtlmNameSeparator + parser.Username;
		}

		public static string ToNetbiosName(string username, string domainName)
		{
			return domainName + NtlmNameSeparator + username;
		}

		public static string ToKerberosStyleName(string name, string domain)
		{
			return name + KerberosNameSeparator + domain;
		}

		public static bool TryParse(string str, out PrincipalCracker result)
		{
			if (str != null)
			{
				foreach (char ch in str)
				{
					// Only strings with a separator are tried, so the FormatException cost is
					// skipped for plain names; the first separator found decides the whole result.
					if (ch == KerberosNameSeparator || ch == NtlmNameSeparator)
					{
						try
						{
							result = new PrincipalCracker(str);
							// Empty user or domain parts are rejected here even though the
							// constructor accepts them.
							if (string.IsNullOrEmpty(result.Username) || string.IsNullOrEmpty(result.Domain))
							{
								break;
							}
						}
						catch (FormatException)
						{
							break;
						}

						return true;
					}
				}
			}
			result = null;
			return false;
		}
	}
}
