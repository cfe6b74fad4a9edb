/*
 * Keeps network credentials per managed domain name, loading and saving them through the
 * CredentialManager base, and keeps them in step with domain registration through the
 * ManagedDomain.Registration event. Startup subscribes and a successful Shutdown unsubscribes;
 * registration and update store the event's credential, unregistration removes it. Reads and
 * writes lock the shared Items dictionary, and each change is saved straight away.
 */
using System;
using System.Collections.Generic;

using System.Net;

using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Resources;
using System.Collections;
using System.Security;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System.Globalization;
using System.ComponentModel;

namespace Daldalio.Adaxes.Directory.Configuration
{
	internal class DomainCredentialManager : CredentialManager<string>
	{
		private const string name = "DomainCredentialManager";

		public DomainCredentialManager()
		{
		}
		private static readonly DomainCredentialManager instance = new DomainCredentialManager();

		protected override string Name
		{
			get { return name; }
		}
		protected override IEqualityComparer<string> KeyComparer
		{
			// Note: comparing names of registered managed domains.
			get { return StringComparer.OrdinalIgnoreCase; }
		}


		/// <summary>
		/// Keys are the domain names themselves, so both conversions return their input unchanged.
		/// </summary>
		protected override string ConvertStringToKey(string str)
		{
			return str;
		}

		protected override string ConvertKeyToString(string key)
		{
			return key;
		}

		#region Managing
		public override void Startup()
		{
			base.Startup();

			ManagedDomain.Registration += OnRegistration;
		}

		public override bool Shutdown()
		{
			// If the base shutdown fails, the handler stays subscribed and false is returned.
			if (!base.Shutdown())
			{
				return false;
			}

			ManagedDomain.Registration -= OnRegistration;

			return true;
		}
		#endregion

		public static DomainCredentialManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Tries the exact name first, then each domain of the managed forest containing
		/// domainName, returning the first stored credential; a domain with no entry of its own
		/// thus gets the credential of a registered domain in its forest. Lookups ignore case.
		/// </summary>
		public NetworkCredential GetCredential(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			lock (Items)
			{
				NetworkCredential credential;
				if (Items.TryGetValue(domainName, out credential))
				{
					return credential;
				}

				foreach (ManagedDomain managedDomain in ManagedDomainServices.GetManagedForest(domainName).Domains)
				{
					if (Items.TryGetValue(managedDomain.Name, out credential))
					{
						return credential;
					}
				}

				// There isn't any registered domains.
				throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAIN_NOT_FOUND);
			}
		}

		public void SetCredential(string domainName, NetworkCredential networkCredential)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			lock (Items)
			{
				// Overwrites any stored credential for the name, then saves the whole set while
				// still holding the lock.
				Items[domainName] = networkCredential;
				SaveItems();
			}
		}

		public void RemoveCredential(string domainName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			lock (Items)
			{
				// Saves only when an entry was actually removed, so removing an unknown domain
				// changes nothing.
				if (Items.Remove(domainName))
				{
					SaveItems();
				}
			}
		}

		internal void Reload()
		{
			lock (Items)
			{
				// Clearing first drops entries that are no longer in storage.
				Items.Clear();
				LoadItems();
			}
		}

		private void OnRegistration(object sender, ManagedDomainRegistrationEventArgs arguments)
		{
			ManagedDomain managedDomain = (ManagedDomain)sender;

			// Each branch reports progress through the event's callback before changing the store;
			// an unknown action throws.
			switch (arguments.RegistrationAction)
			{
			case ManagedDomainRegistrationAction.Registration:
					arguments.Callback.OnProgress(string.Format(
						CultureInfo.InvariantCulture,
						ConfigurationStrings.ProgressRegisterCredentailsTemplate,
						managedDomain.Name));

				SetCredential(managedDomain.Name, arguments.Credential);
				break;

			case ManagedDomainRegistrationAction.Update:
					arguments.Callback.OnProgress(string.Format(
						CultureInfo.InvariantCulture,
						ConfigurationStrings.ProgressUpdateCredentailsTemplate,
						managedDomain.Name));

				SetCredential(managedDomain.Name, arguments.Credential);
				break;

			case ManagedDomainRegistrationAction.Unregistration:
					arguments.Callback.OnProgress(string.Format(
						CultureInfo.InvariantCulture,
						ConfigurationStrings.ProgressRemoveCredentailsTemplate,
						managedDomain.Name));

				RemoveCredential(managedDomain.Name);
				break;

			default:
				throw new InvalidEnumArgumentException("arguments",
					(int)arguments.RegistrationAction, typeof(ManagedDomainRegistrationAction));
			}
		}
	}
}
