/*
 * Stores named sets of NetworkCredential objects, one file per manager name in a local application
 * data directory, and converts them to and from an XML form. Saving wraps each key and credential
 * pair in a ProtectedNetworkCredential, whose user name, domain and password are encrypted with
 * Windows DPAPI for the current user, and writes the array with a BinaryFormatter. Loading
 * reverses this, and the binder accepts only that type and its array. LoadCredentials,
 * SaveCredentials, ImportXml and ExportXml all lock the same syncRoot, and C# locks are reentrant,
 * so the import and export methods can call save and load while holding it. File and protection
 * failures during load and save are logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>Provides a mechanism for saving and loading saved credentials.</summary>
	public sealed class CredentialStorage
	{
		#region Constants and Fields

		/// <summary>Specifies the suffix of the serialized <see cref="CredentialStorage"/> object file.</summary>
		internal const string FileNameSuffix = ".CredentialStorage.SerializedObject";

		// A syncronization object.
		private object syncRoot = new object();

		/// <summary>
		/// Created by the static initializer when the type is first used, so the Instance getter
		/// needs no locking of its own.
		/// </summary>
		private static readonly CredentialStorage instance = new CredentialStorage();

		#endregion


		#region Constructors and Destructor

		#endregion


		#region Properties

		/// <summary>
		/// Gets the singleton instance of the <see cref="CredentialStorage"/> class.
		/// </summary>
		public static CredentialStorage Instance
		{
			get
			{
				return instance;
			}
		}

		#endregion


		#region Methods

		#region Public Methods

		/// <summary>Loads the credentials for the specified manager.</summary>
		/// <param name="managerName">Specifies the manager name to load the credentials for.</param>
		/// <returns>A <see cref="IDictionary{TKey, TValue}"/> object containing the stored credentials for the specified manager.</returns>
		public IDictionary<string, NetworkCredential> LoadCredentials(string managerName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(managerName, "managerName");

			// Stays empty when the file is missing or cannot be read, so a manager with no stored
			// credentials gives an empty dictionary, not an exception.
			Dictionary<string, NetworkCredential> result = new Dictionary<string, NetworkCredential>();

			// Lock the syncronization object to avoid access problems.
			lock (syncRoot)
			{
				string managerFilePath = BuildManagerFilePath(managerName);

				if (File.Exists(managerFilePath))
				{
					try
					{
						// Read the saved credentials

						using (FileStream fileStream =
							new FileStream(managerFilePath, FileMode.Open, FileAccess.Read))
						{
							// The binder from GetFormatter lets only ProtectedNetworkCredential
							// and its array through; any other type name in the file throws
							// SerializationException, which the catch below logs.
							var restoredCredentials =
								(ProtectedNetworkCredential[]) GetFormatter().Deserialize(fileStream);

							foreach (ProtectedNetworkCredential protectedCredential in restoredCredentials)
							{
								// When the file holds the same key twice, the first entry wins and
								// later ones are skipped, so Add cannot throw on duplicates.
								if (!result.ContainsKey(protectedCredential.Key))
								{
									result.Add(protectedCredential.Key, protectedCredential.GetCredentials());
								}
							}
						}
					}
					catch (Exception e)
					{
                        // Errors from opening, deserializing or unprotecting are wrapped with the
                        // manager name and logged, not rethrown; entries added before the failure
                        // stay in the returned dictionary.
                        ManageCredentialException mcEx = new ManageCredentialException(
                            string.Format(CultureInfo.CurrentCulture, Strings.ErrorLoadCredentialsTemplate, managerName),
							e);

                        Logger.Log(MessageType.Error, mcEx.ToString());
					}
				}
			}

			return result;
		}

		/// <summary>Saves the credentials for the specified manager.</summary>
		/// <param name="managerName">Specifies the manager name to save the credentials for.</param>
		/// <param name="credentials">Specifies the set of credentials to save.</param>
		public void SaveCredentials(string managerName, IDictionary<string, NetworkCredential> credentials)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(managerName, "managerName");
			// Argument errors are thrown to the caller; only the I/O, serialization and protection
			// errors raised inside the lock are logged.
			if (credentials == null)
			{
				throw new ArgumentNullException("credentials");
			}

			// Lock the syncronization object to avoid access problems.
			lock (syncRoot)
			{
				string managerFilePath = BuildManagerFilePath(managerName);

				try
				{
					using (FileStream fileStream =
						new FileStream(managerFilePath, FileMode.OpenOrCreate, FileAccess.Write))
					{
						// A null credential value is allowed: it is stored with no protected
						// fields, and LoadCredentials gives it back as null.
						var protectedCredentials = new List<ProtectedNetworkCredential>(credentials.Count);
						foreach (KeyValuePair<string, NetworkCredential> kvp in credentials)
						{
							// Every pair is protected before anything is serialized; a
							// ManageCredentialException from ProtectData here reaches the catch
							// below and is logged.
							ProtectedNetworkCredential protectedCredential =
								new ProtectedNetworkCredential(kvp.Key, kvp.Value);

							protectedCredentials.Add(protectedCredential);
						}

						GetFormatter().Serialize(fileStream, protectedCredentials.ToArray());
					}
				}
				catch (Exception e)
				{
                    // A failed save is only logged, so the caller cannot tell whether the
                    // credentials reached disk.
                    ManageCredentialException mcEx = new ManageCredentialException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorSaveCredentialsTemplate, managerName),
                        e);

                    Logger.Log(MessageType.Error, mcEx.ToString());
				}
			}
		}

		/// <summary>
		/// Imports the credential storage from the specified 
		/// XML reader.
		/// </summary>
		/// <param name="xmlReader">An XML reader to import from.</param>
		public void ImportXml(XmlReader xmlReader)
		{
			if (xmlReader == null)
			{
				throw new ArgumentNullException("xmlReader");
			}

			// The lock is held for the whole import; SaveCredentials takes the same lock again on
			// this thread, which Monitor-based C# locks allow.
			lock (syncRoot)
			{
				var serializer = new XmlSerializer(typeof(CredentialStorageData));

				// Errors from malformed XML are not caught here and reach the caller, unlike save
				// errors.
				var storageData = (CredentialStorageData)serializer.Deserialize(xmlReader);
				if (storageData.Managers != null)
				{
					// Note that the file wil be owerwritten.
					foreach (CredentialManagerData managerData in storageData.Managers)
					{
						// Managers with no name or no credential array are skipped, because no
						// file path or content could be built for them.
						if ((!string.IsNullOrEmpty(managerData.Name)) && (managerData.Credentials != null))
						{
							var credentialsDic = new Dictionary<string, NetworkCredential>(
								managerData.Credentials.Length);

							// Convert to the dictionary.
							foreach (CredentialData credentialData in managerData.Credentials)
							{
								// Entries with no key are dropped, and a repeated key keeps its
								// first value, matching how LoadCredentials treats duplicates.
								if ((credentialData.Key != null) &&
									(!credentialsDic.ContainsKey(credentialData.Key)))
								{
									NetworkCredential nc;
									// An empty or missing username turns the entry into a null
									// credential; ExportXml writes a null credential as a key with
									// no other attributes, so a null survives the round trip.
									if (string.IsNullOrEmpty(credentialData.Username))
									{
										nc = null;
									}
									else
									{
										nc = new NetworkCredential(
											credentialData.Username, credentialData.Password,
											credentialData.Domain);
									}

									credentialsDic.Add(credentialData.Key, nc);
								}
							}

							// Each imported manager replaces that manager's whole stored set;
							// managers absent from the XML keep their existing files.
							this.SaveCredentials(managerData.Name, credentialsDic);
						}
					}
				}
			}
		}

		/// <summary>
		/// Exports the credential storage to the specified
		/// XML writer.
		/// </summary>
		/// <param name="xmlWriter">An XML writer to export to.</param>
		public void ExportXml(XmlWriter xmlWriter)
		{
			if (xmlWriter == null)
			{
				throw new ArgumentNullException("xmlWriter");
			}

			// Holding the lock across the listing and every LoadCredentials call keeps other
			// threads from saving or importing partway through the export.
			lock (syncRoot)
			{
				var storageData = new CredentialStorageData();
			
				// Names are taken from the files on disk, so a manager appears in the export only
				// if its file exists.
				IList<string> managerNames = GetAllManagerNames();

				var managersData = new List<CredentialManagerData>();
				foreach (string managerName in managerNames)
				{
					var credentialData = new List<CredentialData>();
					// LoadCredentials does not throw for an unreadable file, so such a manager is
					// exported with an empty credential array.
					var credentials = LoadCredentials(managerName);
					
					foreach (KeyValuePair<string, NetworkCredential> pair in credentials)
					{
						var data = new CredentialData();
						data.Key = pair.Key;
						// A null credential leaves Username, Password and Domain unset, so only
						// the key attribute is written.
						if (pair.Value != null)
						{
							data.Username = pair.Value.UserName;
							data.Password = pair.Value.Password;
							data.Domain = pair.Value.Domain;
						}
						
						credentialData.Add(data);
					}

					var managerData = new CredentialManagerData();
					managerData.Name = managerName;
					managerData.Credentials = credentialData.ToArray();
					
					managersData.Add(managerData);
				}
				
				storageData.Managers = managersData.ToArray();

				var serializer = new XmlSerializer(typeof(CredentialStorageData));
				serializer.Serialize(xmlWriter, storageData);

			}
		}
		#endregion


		#region Internal

		/// <summary>
		/// Example: manager name Mgr gives the directory path followed by
		/// \Mgr.CredentialStorage.SerializedObject; GetAllManagerNames reverses this by stripping
		/// FileNameSuffix.
		/// </summary>
		internal static string BuildManagerFilePath(string managerName)
		{
			// The infix is to prevent the file name collisions.
			string fileName = managerName + FileNameSuffix;
            return GetParentDirectoryPath() + "\\" + fileName;
		}

		#endregion


		#region Private Methods

		private static IList<string> GetAllManagerNames()
		{
			// Only files ending in FileNameSuffix match, so other files in the same directory are
			// ignored.
			string[] files = System.IO.Directory.GetFiles(GetParentDirectoryPath(), "*" + FileNameSuffix);
			var managerNames = new List<string>(files.Length);
			foreach (string file in files)
			{
				string fileName = Path.GetFileName(file);
				// Example: Mgr.CredentialStorage.SerializedObject is 38 characters; removing the
				// 35-character suffix leaves Mgr.
				string managerName = fileName.Substring(0, fileName.Length - FileNameSuffix.Length);
				managerNames.Add(managerName);
			}

			return managerNames;
		}

		#endregion


		#endregion


        #region Nested Types

        /// <summary>
        /// The path builder and the manager listing both take the directory from this one method,
        /// so they always agree on it.
        /// </summary>
        private static string GetParentDirectoryPath()
        {
            return AdaxesEnvironment.GetLocalApplicationDataDirectory(true);
        }

		/// <summary>
		/// A new formatter with the restricting binder is built on every call, so no formatter
		/// instance is shared between calls.
		/// </summary>
		private static IFormatter GetFormatter()
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = new ProtectedCredentialBinder();
			return formatter;
		}

		#region ProtectedCredentialBinder

		private sealed class ProtectedCredentialBinder : SerializationBinder
		{
			/// <summary>
			/// Matches on the full type name only; the assembly name is not checked.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(ProtectedNetworkCredential).FullName)
				{
					return typeof(ProtectedNetworkCredential);
				}

				if (typeName == typeof(ProtectedNetworkCredential[]).FullName)
				{
					return typeof(ProtectedNetworkCredential[]);
				}

				// Any other type name stops deserialization; LoadCredentials catches this and logs
				// it.
				throw new SerializationException("Unexpected type in the credential storage file.");
			}
		}

		#endregion

		#region ProtectedNetworkCredential

		[Serializable]
		private class ProtectedNetworkCredential
		{
			#region Constants and Fields

			/// <summary>
			/// key is kept in clear text, so LoadCredentials can index by it without unprotecting;
			/// un, ud and up hold the DPAPI output for UserName, Domain and Password, or are all
			/// null for a null credential.
			/// </summary>
			private string key;
			private byte[] un;
			private byte[] ud;
			private byte[] up;

			private static byte[] Entropy = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
			/// <summary>
			/// CurrentUser scope ties the protected bytes to the Windows account that saved them,
			/// so a file written under one account cannot be unprotected under another, and
			/// LoadCredentials then logs the failure.
			/// </summary>
			private const DataProtectionScope DataProtectionScope = System.Security.Cryptography.DataProtectionScope.CurrentUser;

			#endregion


			#region Constructors and Destructor

		
			public ProtectedNetworkCredential(string key, NetworkCredential credentials)
			{
				this.key = key;
				this.SetCredentials(credentials);
			}

			#endregion


			#region Properties

			public string Key
			{
				get
				{
					return this.key;
				}
			}

			#endregion


			#region Methods

		
			public NetworkCredential GetCredentials()
			{
				NetworkCredential result = null;
				// Only un is tested, because SetCredentials always sets all three fields together,
				// either all protected or all null.
				if (this.un != null)
				{
					result = new NetworkCredential();
					result.UserName = UnprotectData(this.un);
					result.Domain = UnprotectData(this.ud);
					result.Password = UnprotectData(this.up);
				}

				return result;
			}

			private void SetCredentials(NetworkCredential credentials)
			{
				if (credentials != null)
				{
					this.un = ProtectData(credentials.UserName);
					this.ud = ProtectData(credentials.Domain);
					this.up = ProtectData(credentials.Password);
				}
				else
				{
					this.un = null;
					this.ud = null;
					this.up = null;
				}
			}


			private static byte[] ProtectData(string s)
			{
				try
				{
					// Text is UTF-8 encoded before protection, and UnprotectData decodes it the
					// same way, so the string comes back unchanged.
					return ProtectedData.Protect(Encoding.UTF8.GetBytes(s), Entropy, DataProtectionScope);
				}
				catch (CryptographicException e)
				{
					// Each of the four caught exception types, including ArgumentNullException as
					// a kind of ArgumentException, is wrapped in ManageCredentialException;
					// SaveCredentials catches it and logs it.
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantProtectData, e);
				}
				catch (OutOfMemoryException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantProtectData, e);
				}
				catch (ArgumentException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantProtectData, e);
				}
				catch (PlatformNotSupportedException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantProtectData, e);
				}
			}

			private static string UnprotectData(byte[] b)
			{
				// A null array comes from a null credential field and maps back to null without
				// calling DPAPI.
				if (b == null)
				{
					return null;
				}

				try
				{
					return Encoding.UTF8.GetString(ProtectedData.Unprotect(b, Entropy, DataProtectionScope));
				}
				catch (CryptographicException e)
				{
					// Unprotect failures surface as ManageCredentialException, which
					// LoadCredentials catches and logs.
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantUnprotectData, e);
				}
				catch (OutOfMemoryException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantUnprotectData, e);
				}
				catch (ArgumentException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantUnprotectData, e);
				}
				catch (PlatformNotSupportedException e)
				{
					throw new ManageCredentialException(ConfigurationStrings.ErrorCantUnprotectData, e);
				}
			}

			#endregion
		}

		#endregion


		#region XmlSerializable types

		/// <summary>
		/// An XML-serializable class specifying a credential storage.
		/// </summary>
		[XmlRoot("credentialStorageData", Namespace = WebConstants.AdaxesNamespace)]
		public class CredentialStorageData
		{
			#region Constants and Fields

			/// <summary>
			/// XmlElement with no wrapper makes each manager a repeated managerData element
			/// directly under credentialStorageData; a document with none leaves this null, which
			/// ImportXml checks.
			/// </summary>
			private CredentialManagerData[] managers;
			#endregion


			#region Properties

			/// <summary>
			/// Gets or sets stored credential managers.
			/// </summary>
			[XmlElement("managerData", Namespace = WebConstants.AdaxesNamespace)]
			public CredentialManagerData[] Managers
			{
				get
				{
					return this.managers;
				}
				set
				{
					this.managers = value;
				}
			}

			#endregion
		}

		/// <summary>
		/// An XML-serializable class specifying a credential manager.
		/// </summary>
		public class CredentialManagerData
		{
			#region Constants and Fields

			/// <summary>
			/// Written as the name attribute; ImportXml skips managers whose name is null or empty,
			/// because the name becomes part of the file name.
			/// </summary>
			private string name;

			/// <summary>
			/// Each credential is a repeated credential element under its managerData element;
			/// ImportXml skips a manager whose array is null.
			/// </summary>
			private CredentialData[] credentials;
			#endregion


			#region Properties

			/// <summary>
			/// Gets or sets the name of a manager.
			/// </summary>
			[XmlAttribute("name", Namespace = WebConstants.AdaxesNamespace)]
			public string Name
			{
				get
				{
					return this.name;
				}
				set
				{
					this.name = value;
				}
			}

			/// <summary>
			/// Gets or sets stored and encoded credentials.
			/// </summary>
			[XmlElement("credential", Namespace = WebConstants.AdaxesNamespace)]
			public CredentialData[] Credentials
			{
				get
				{
					return this.credentials;
				}
				set
				{
					this.credentials = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// An XML-serializable class specifying
		/// a manager's credentials.
		/// </summary>
		public class CredentialData
		{
			#region Constants and Fields

			/// <summary>
			/// All four values are XML attributes; username, password and domain are absent for a
			/// null credential, and ImportXml treats an empty username as a null credential.
			/// </summary>
			private string key;
			private string username;
			private string password;
			private string domain;
			#endregion


			#region Properties

			/// <summary>
			/// Gets or sets the credential key.
			/// </summary>
			[XmlAttribute("key", Namespace = WebConstants.AdaxesNamespace)]
			public string Key
			{
				get
				{
					return this.key;
				}
				set
				{
					this.key = value;
				}
			}

			/// <summary>
			/// Gets or sets the username.
			/// </summary>
			[XmlAttribute("username", Namespace = WebConstants.AdaxesNamespace)]
			public string Username
			{
				get
				{
					return this.username;
				}
				set
				{
					this.username = value;
				}
			}

			/// <summary>
			/// Gets or sets the password.
			/// </summary>
			[XmlAttribute("password", Namespace = WebConstants.AdaxesNamespace)]
			public string Password
			{
				get
				{
					return this.password;
				}
				set
				{
					this.password = value;
				}
			}

			/// <summary>
			/// Gets or sets the domain.
			/// </summary>
			[XmlAttribute("domain", Namespace = WebConstants.AdaxesNamespace)]
			public string Domain
			{
				get
				{
					return this.domain;
				}
				set
				{
					this.domain = value;
				}
			}
			#endregion
		}
		#endregion

		#endregion
	}
}
