/*
 * Holds the options for the username field on sign-in. These are an optional default domain, a
 * list of username properties, optional example text, and whether to remember the username. Each
 * optional text comes with its own enable flag. The constructor fixes every value, and get-only
 * properties expose them.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// Sign in username settings.
	/// </summary>
	[Serializable]
	public class SignInUsernameSettings
	{
		private readonly bool defaultDomainEnabled;
		private readonly string defaultDomain;
		/// <summary>
		/// Not declared readonly, though only the constructor assigns it.
		/// </summary>
		private ReadOnlyCollection<string> usernameProperties;
		private readonly bool exampleTextEnabled;
		private readonly string exampleText;
		private readonly bool rememberUsernameEnabled;

		public SignInUsernameSettings( bool defaultDomainEnabled, string defaultDomain, string[] usernameProperties,
			bool exampleTextEnabled, string exampleText, bool rememberUsernameEnabled )
		{
			this.defaultDomainEnabled = defaultDomainEnabled;
			this.defaultDomain = defaultDomain;
			this.exampleTextEnabled = exampleTextEnabled;
			this.exampleText = exampleText;
			this.rememberUsernameEnabled = rememberUsernameEnabled;
			// A null array becomes an empty collection, so UsernameProperties never returns null;
			// WebUIConfiguration's fallback passes null here and gets that empty list.
			this.usernameProperties = new ReadOnlyCollection<string>( usernameProperties ?? new string[0] );
		}

		public bool DefaultDomainEnabled
		{
			get { return this.defaultDomainEnabled; }
		}

		public string DefaultDomain
		{
			get { return this.defaultDomain; }
		}

		public ReadOnlyCollection<string> UsernameProperties
		{
			get { return this.usernameProperties; }
		}

		public bool ExampleTextEnabled
		{
			get { return this.exampleTextEnabled; }
		}

		public string ExampleText
		{
			get { return this.exampleText; }
		}

		public bool RememberUsernameEnabled
		{
			get { return this.rememberUsernameEnabled; }
		}
	}
}
