/*
 * Turns one Exchange server object into a list of mailbox database models for display.
 * GetMailboxStorageDatabases computes the server's display name once, then collects databases
 * either directly from the server or storage group by storage group. AddMailboxStorages builds one
 * MailboxDatabase per database, holding the shared server name, a DN, a display name, the mailbox
 * count and the object GUID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Utils.Localization;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class AdmExchangeServerWrapper : IAdmExchangeServerWrapper
	{
		private IAdmExchangeServer server;
		private IResourceProvider resourceProvider;
		private IAdsiConvert adsiConvert;

		#region Constructors

		public AdmExchangeServerWrapper(IAdmExchangeServer server, IResourceProvider resourceProvider, IAdsiConvert adsiConvert)
		{
			if (server == null)
			{
				throw new ArgumentNullException("server");
			}
			if (resourceProvider == null)
			{
				throw new ArgumentNullException("resourceProvider");
			}
			if (adsiConvert == null)
			{
				throw new ArgumentNullException("adsiConvert");
			}
			
			this.server = server;
			this.resourceProvider = resourceProvider;
			this.adsiConvert = adsiConvert;
		}

		#endregion
		
		#region IAdmExchangeServerWrapper members
		
		public string AdsPath
		{
			get
			{
				return server.ADsPath;
			}
		}
		
		/// <summary>
		/// A server with no storage groups is read directly with a null group, so its database
		/// names get no group suffix; otherwise databases are gathered group by group, in group
		/// order.
		/// </summary>
		public ReadOnlyCollection<MailboxDatabase> GetMailboxStorageDatabases()
		{
			IAdmObjects storageGroups = server.GetStorageGroups();
			int count = storageGroups.Count;
			var exchangeStorageDatabases = new List<MailboxDatabase>();
			string serverDisplayName = BuildServerFullDisplayName();
			if (count == 0)
			{
				IAdmObjects allMailboxStorages = server.GetMailboxStorageDatabases();
				AddMailboxStorages(allMailboxStorages, serverDisplayName, null, exchangeStorageDatabases);
			}
			else
			{
				for (int i = 0; i < count; i++)
				{
					var group = (IAdmExchangeStorageGroup)storageGroups.GetObject(i);
					IAdmObjects mailboxStorages = group.GetMailboxStorageDatabases();
					AddMailboxStorages(mailboxStorages, serverDisplayName, group, exchangeStorageDatabases);
				}
			}

			return exchangeStorageDatabases.AsReadOnly();
		}

		/// <summary>
		/// Falls back in steps: first the server's full display name, then a display name derived
		/// from its ADS path, then the localized Common.NA string, so a failed lookup never
		/// escapes.
		/// </summary>
		private string BuildServerFullDisplayName()
		{
			try
			{
				return server.BuildFullDisplayName();
			}
			catch (Exception)
			{
				try
				{
					return adsiConvert.ToDisplayName(new AdsPath(server.ADsPath));
				}
				catch (Exception)
				{
					return resourceProvider.GetString("Common.NA");
				}	
			}
		}


		private void AddMailboxStorages(IAdmObjects mailboxStorages, string serverDisplayName, IAdmExchangeStorageGroup group, List<MailboxDatabase> exchangeStorageDatabases)
		{
			int mailboxStoragesCount = mailboxStorages.Count;
			for (int j = 0; j < mailboxStoragesCount; j++)
			{
				var mailboxStorage = (IAdmExchangeStorageDatabase)mailboxStorages.GetObject(j);

				var exchangeStorageDatabase = new MailboxDatabase();
				exchangeStorageDatabase.ServerDisplayName = serverDisplayName;
				var adsPath = new AdsPath(mailboxStorage.ADsPath);

				// DN is set only for DN-form paths and stays null otherwise.
				if (adsPath.PathType == AdsPathType.DN)
				{
					exchangeStorageDatabase.DN = adsPath.DN;
				}

				exchangeStorageDatabase.DisplayName = GetDatabaseDisplayName(mailboxStorage, group);
				exchangeStorageDatabase.MailboxCount = mailboxStorage.CalcNumberOfMailboxes();

				// The GUID attribute is read as raw bytes; the Guid constructor throws
				// ArgumentException unless exactly 16 bytes come back.
				var databaseGuid = adsiConvert.GetSinglePropertyValue<byte[]>(mailboxStorage, "objectGuid");
				exchangeStorageDatabase.ObjectGuid = new Guid(databaseGuid);

				exchangeStorageDatabases.Add(exchangeStorageDatabase);
			}

		}

		/// <summary>
		/// Returns the database name alone, or followed by the group name in parentheses; DB1 in
		/// group SG1 gives "DB1 (SG1)". A null database name, or a COM failure while reading the
		/// group name, becomes the Common.NA string.
		/// </summary>
		private string GetDatabaseDisplayName(IAdmExchangeStorageDatabase mailboxStorage, IAdmExchangeStorageGroup group)
		{
			string nameOfMailboxStorage = mailboxStorage.DatabaseName ?? resourceProvider.GetString("Common.NA");
			if (group != null)
			{
				string nameOfGroup;
				try
				{
					nameOfGroup = group.GroupName;
				}
				catch (System.Runtime.InteropServices.COMException)
				{
					nameOfGroup = resourceProvider.GetString("Common.NA");
				}
				
				return string.Format("{0} ({1})", nameOfMailboxStorage, nameOfGroup);
			}
			return nameOfMailboxStorage;
		}
		#endregion
	}
}
