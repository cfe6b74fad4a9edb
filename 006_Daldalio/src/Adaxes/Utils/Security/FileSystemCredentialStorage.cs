using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Serialization;
using Daldalio.Serialization.Formatters.Binary;

namespace Daldalio.Adaxes.Utils.Security
{
    /// <summary>Provides credential storage on the file system. The storage is implemented as a singleton.</summary>
    /// <remarks>
    /// Methods of this class are thread-safe.
    /// </remarks>
    public sealed class FileSystemCredentialStorage
    {
        #region Singleton

        /// <summary>An instance of the <c>FileSystemCredentialStorage</c> class.</summary>
        private static readonly FileSystemCredentialStorage instance = new FileSystemCredentialStorage();

        #endregion // Singleton

        #region Constants

        /// <summary>The suffix of a filename of a file that stores credentials of a single manager.<br/>
        /// A resulting name will be presented as <c>&lt;manager_name&gt;.CredentialStorage.SerializedObject</c></summary>
        internal const string FileNameSuffix = ".CredentialStorage.SerializedObject";

        #endregion // Constants

        #region Constructor

        /// <summary>Creates a new instance of this class</summary>
        public FileSystemCredentialStorage()
        { }

        #endregion // Constructor

        #region For export

        /// <summary>Represents a complete collection of credentials of all credential managers.
        /// Can be used for data exchange.</summary>
        [XmlRoot("credentialStorageData", Namespace = "http://daldalio.com/adaxes")]
        public class CredentialStorageData
        {
            /// <summary>
            /// A null array means the document had no managerData elements, and ImportXml skips it.
            /// </summary>
            private CredentialManagerData[] managers;

            [XmlElement("managerData", Namespace = "http://daldalio.com/adaxes")]
            public CredentialManagerData[] Managers
            {
                get { return managers; }
                set { managers = value; }
            }
        }

        /// <summary>Represents a collection of credentials of a single credential manager. Can be used for data exchange.</summary>
        public class CredentialManagerData
        {
            private string name;
            private CredentialData[] credentials;

            [XmlAttribute("name", Namespace = "http://daldalio.com/adaxes")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            [XmlElement("credential", Namespace = "http://daldalio.com/adaxes")]
            public CredentialData[] Credentials
            {
                get { return credentials; }
                set { credentials = value; }
            }
        }

        /// <summary>Represents data of a single credential. Can be used for data exchange.</summary>
        public class CredentialData
        {
            private string key;
            private string username;
            private string password;
            private string domain;

            [XmlAttribute("key", Namespace = "http://daldalio.com/adaxes")]
            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            [XmlAttribute("username", Namespace = "http://daldalio.com/adaxes")]
            public string Username
            {
                get { return username; }
                set { username = value; }
            }

            [XmlAttribute("password", Namespace = "http://daldalio.com/adaxes")]
            public string Password
            {
                get { return password; }
                set { password = value; }
            }
            
            [XmlAttribute("domain", Namespace = "http://daldalio.com/adaxes")]
            public string Domain
            {
                get { return domain; }
                set { domain = value; }
            }
        }

        #endregion

        #region File system helper methods

        /// <summary>Returns a full path of file where given credential manager stores credentials.</summary>
        /// <param name="managerName">A name of a manager to get credentials for.</param>
        /// <returns>A full path of file where given credential manager stores credentials.</returns>
        internal static string BuildManagerFilePath(string managerName)
        {
            // For example, a manager named MailSettingsCredentialManager maps to
            // MailSettingsCredentialManager.CredentialStorage.SerializedObject in the application
            // data directory.
            string fileName = managerName + FileNameSuffix;
            // GetAllManagerNames recovers the manager name by stripping FileNameSuffix from this
            // file name, so both methods must keep the same layout.
            return string.Concat(GetParentDirectoryPath(), "\\", fileName);
        }

        /// <summary>Receives a full path of a parent directory where files with credentials stored.</summary>
        /// <returns>A full path of a directory where files with credentials stored.</returns>
        private static string GetParentDirectoryPath()
        {
            return AdaxesEnvironment.GetLocalApplicationDataDirectory(true);
        }

        /// <summary>Gets the file format with all available parameters set.</summary>
        /// <returns>The file format instance to specific for this class.</returns>
        private static IFormatter GetFormatter()
        {
            // A new formatter is created on every call, and each one carries the custom binder so
            // stored arrays resolve to this class's ProtectedNetworkCredential.
            return new BinaryFormatter()
            {
                // to separate from MailProtocolSettings.ProtectedNetworkCredential
                Binder = new ProtectedNetworkCredentialBinder()
            };
        }

        #endregion // File system helper methods

        #region Types

        /// <summary>A serialized class used solely for de/serialization purposes.</summary>
        [Serializable]
        private class ProtectedNetworkCredential
        {
            private string key;

            /// <summary>
            /// These field names are part of the serialized form, so renaming them breaks reading
            /// files that already exist.
            /// </summary>
            private byte[] un; // Username
            private byte[] ud; // Domain
            private byte[] up; // Password

            // a randomization parameter used to extend protection
            private static byte[] entropy = new byte[]
                {
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                };

            /// <summary>
            /// CurrentUser scope means only the account that saved a file can decrypt it, so files
            /// cannot be read under a different service account.
            /// </summary>
            private const DataProtectionScope dataProtectionScope = DataProtectionScope.CurrentUser;

            /// <summary>
            /// Initializes a new instance of <see cref="ProtectedNetworkCredential"/> on the basis of specified
            /// arguments.
            /// </summary>
            /// <param name="key">The name of the credentials to store.</param>
            /// <param name="credentials">The credentials to store.</param>
            public ProtectedNetworkCredential(string key, NetworkCredential credentials)
            {
                this.key = key;
                SetCredentials(credentials);
            }

            /// <summary>Gets the name of the stored credentials.</summary>
            /// <value>The name of the credentials.</value>
            /// <seealso cref="ProtectedNetworkCredential.GetCredentials"/>
            public string Key
            {
                get { return key; }
            }

            /// <summary>Retrieves credentials from this instance.</summary>
            /// <returns>
            /// An object of type <see cref="NetworkCredential" /> associated with an Internet resource. If the credentials are
            /// not available, returns <lang cref="null" />.
            /// </returns>
            public NetworkCredential GetCredentials()
            {
                NetworkCredential credentials = null;
                // Only un is checked; a null un marks a credential that was saved as null, and the
                // other two fields are then null as well.
                if (un != null)
                {
                    credentials = new NetworkCredential
                                      {
                                          UserName = UnprotectData(un),
                                          Domain = UnprotectData(ud),
                                          Password = UnprotectData(up)
                                      };
                }
                return credentials;
            }

            /// <summary>Protects credentials and stores them in this instance.</summary>
            /// <param name="credentials">A credentials to store.</param>
            private void SetCredentials(NetworkCredential credentials)
            {
                // A null credential is stored with all three fields null, so GetCredentials
                // returns null for it again.
                if (credentials != null)
                {
                    un = ProtectData(credentials.UserName);
                    ud = ProtectData(credentials.Domain);
                    up = ProtectData(credentials.Password);
                }
                else
                {
                    un = null;
                    ud = null;
                    up = null;
                }
            }

            /// <summary>
            /// Protects the specified string using the <see cref="ProtectedData.Protect" /> method.
            /// </summary>
            /// <param name="s">The string to be protected.</param>
            /// <returns>
            /// A byte array that contains the protected string from the original plain text string.
            /// </returns>
            /// <exception cref="ManageCredentialException">The data could not be protected.</exception>
            /// <seealso cref="ProtectedData.Protect"/>
            private static byte[] ProtectData(string s)
            {
                try
                {
                    // Each field is encrypted separately with the same entropy and scope, and
                    // UnprotectData must use the same pair to read it back.
                    return ProtectedData.Protect(Encoding.UTF8.GetBytes(s), entropy, dataProtectionScope);
                }
                catch (CryptographicException e)
                {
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

            /// <summary>
            /// Uses the <see cref="ProtectedData.Unprotect" /> method to decrypt the specified data.
            /// </summary>
            /// <param name="b">The protected data to be decrypted.</param>
            /// <returns>The decrypted string.</returns>
            /// <exception cref="ManageCredentialException">The data could not be decrypted.</exception>
            /// <seealso cref="ProtectedData.Unprotect"/>
            private static string UnprotectData(byte[] b)
            {
                // Null is passed through, so a credential saved as null loads back without raising
                // an error.
                if (b is null)
                    return null;

                try
                {
                    return Encoding.UTF8.GetString(ProtectedData.Unprotect(b, entropy, dataProtectionScope));
                }
                catch (CryptographicException e)
                {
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
        }

        // To resolve binding problem in the BinaryFormatter, while deserializing ProtectedNetworkCredential class.
        // The problem was caused by that there are two identical classes named ProtectedNetworkCredential
        // in different classes - MailProtocolSettings and FileSystemCredentialStorage,
        // therefore the fully qualified name of both classes was identical too.
        private class ProtectedNetworkCredentialBinder : SerializationBinder
        {
            /// <summary>
            /// Any type name that contains "ProtectedNetworkCredential" binds to this nested class,
            /// whatever its declaring type or assembly. Every other type is resolved normally.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typeToDeserialize = typeof(ProtectedNetworkCredential);

                if (typeName.Contains(typeToDeserialize.Name))
                {
                    return typeToDeserialize;
                }

                return Type.GetType(
                    string.Format(CultureInfo.InvariantCulture, "{0}, {1}", typeName, assemblyName));
            }
        }

        #endregion // Types

        #region Methods

        /// <summary>Reads credentials of a single manager from the file system.</summary>
        /// <param name="managerName">A name of a manager to get credentials for.
        /// Cannot be <c>null</c> or empty string.</param>
        /// <returns>An instance of <see cref="IDictionary{String, NetworkCredential}"/> with the credentials read.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="managerName"/> is null or empty string.</exception>
        public IDictionary<string, NetworkCredential> LoadCredentials(string managerName)
        {
            // A missing file, or one that fails to load, gives an empty dictionary. Errors are
            // logged and never thrown to the caller.
            ExceptionHelper.ThrowIfNullOrEmpty(managerName, "managerName");

            Dictionary<string, NetworkCredential> result = new Dictionary<string, NetworkCredential>();
            lock (syncRoot)
            {
                string filePath = BuildManagerFilePath(managerName);

                if (File.Exists(filePath))
                {
                    try
                    {
                        using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            IFormatter formatter = GetFormatter();
                            ProtectedNetworkCredential[] credentials =
                                (ProtectedNetworkCredential[])formatter.Deserialize(fs);

                            // If a key appears more than once, the first entry in file order wins.
                            foreach (ProtectedNetworkCredential credential in credentials)
                            {
                                // ignore credentials with duplicate keys
                                if (!result.ContainsKey(credential.Key))
                                {
                                    result.Add(credential.Key, credential.GetCredentials());
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // Decryption failures also land here, so a file written under a different
                        // account reads as if it had no credentials.
                        Logger.Log(
                                LogMessagesService.ErrorLoadCredentials,
                                managerName,
                                new LogMessageOptions { Exception = error });
                    }
                }
            }

            return result;
        }

        /// <summary>Stores credentials of a single manager to the file system.</summary>
        /// <param name="managerName">A name of a manager to save credentials for. Cannot be <c>null</c> or empty string.</param>
        /// <param name="credentials">Contains an instance of <see cref="IDictionary{String, NetworkCredential}"/> with
        /// credentials to store. This parameter cannot be <c>null</c>.
        /// To delete all credentials for the given manager, pass an empty collection.</param>
        /// <exception cref="ArgumentNullException"><paramref name="managerName"/> is null or empty string or
        /// <paramref name="credentials"/> is null.</exception>
        public void SaveCredentials(
                string managerName,
                IDictionary<string, NetworkCredential> credentials)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(managerName, "managerName");

            if (credentials is null)
            {
                throw new ArgumentNullException("credentials");
            }

            lock (syncRoot)
            {
                string filePath = BuildManagerFilePath(managerName);
                try
                {
                    // FileMode.Create truncates the existing file. An empty dictionary therefore
                    // writes an empty array and clears the manager's credentials, and the file is
                    // not deleted.
                    using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        List<ProtectedNetworkCredential> credForSerialization =
                                new List<ProtectedNetworkCredential>(credentials.Count);
                        foreach (KeyValuePair<string, NetworkCredential> pair in credentials)
                        {
                            ProtectedNetworkCredential credential =
                                    new ProtectedNetworkCredential(pair.Key, pair.Value);
                            credForSerialization.Add(credential);
                        }

                        IFormatter formatter = GetFormatter();
                        formatter.Serialize(fs, credForSerialization.ToArray());
                    }
                }
                catch (Exception error)
                {
                    // Save failures are only logged, so callers cannot tell whether the write
                    // succeeded.
                    Logger.Log(
                            LogMessagesService.ErrorSaveCredentials,
                            managerName,
                            new LogMessageOptions { Exception = error });
                }
            }
        }

        /// <summary>If the given manager has created credential files, this method deletes them.</summary>
        /// <param name="managerName">A name of a manager to delete credentials for. Cannot be <c>null</c> or empty string.</param>
        /// <exception cref="ArgumentNullException"><paramref name="managerName"/> is null or empty string.</exception>
        public void DeleteCredentials(string managerName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(managerName, "managerName");

            lock (syncRoot)
            {
                string filePath = BuildManagerFilePath(managerName);

                try
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception error)
                {
                    Logger.Log(
                            LogMessagesService.ErrorDeleteCredentials,
                            managerName,
                            new LogMessageOptions { Exception = error });
                }
            }
        }

        /// <summary>Imports credentials from the given XML document into the storage.</summary>
        /// <param name="xmlReader">An instance of class for reading XML documents.
        /// This parameter cannot be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="xmlReader"/> is null.</exception>
        public void ImportXml(XmlReader xmlReader)
        {
            if (xmlReader is null)
            {
                throw new ArgumentNullException("xmlReader");
            }

            // Everything runs under the storage lock. SaveCredentials takes the same lock again,
            // which works because Monitor locks are reentrant.
            lock (syncRoot)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CredentialStorageData));
                CredentialStorageData data = (CredentialStorageData)xmlSerializer.Deserialize(xmlReader);

                if (!(data.Managers is null))
                {
                    foreach (CredentialManagerData managerData in data.Managers)
                    {
                        // Managers with no name or no credential element are skipped, and any
                        // files they already have are left untouched.
                        if (!(string.IsNullOrEmpty(managerData.Name))
                            && !(managerData.Credentials is null))
                        {
                            var credentialsToSet = new Dictionary<string, NetworkCredential>(
                                managerData.Credentials.Length);

                            foreach (CredentialData credentialData in managerData.Credentials)
                            {
                                // Entries with a null key are dropped, and for repeated keys the
                                // first one wins.
                                if (!(credentialData.Key is null)
                                    && !(credentialsToSet.ContainsKey(credentialData.Key)))
                                {
                                    // when credentialData.Username equals null,
                                    // NetworkCredential(.Username, .Password, .Domain) throws an ArgumentNullException,
                                    // even if we explicitly assigning Domain, Password to null

                                    NetworkCredential networkCredentials;
                                    // An empty or missing username imports as a null credential,
                                    // so the key is still kept with no username, password or
                                    // domain.
                                    if (String.IsNullOrEmpty(credentialData.Username))
                                    {
                                        networkCredentials = null;
                                    }
                                    else
                                    {
                                        networkCredentials = new NetworkCredential(
                                            credentialData.Username,
                                            credentialData.Password,
                                            credentialData.Domain);
                                    }

                                    credentialsToSet.Add(credentialData.Key, networkCredentials);
                                }
                            }

                            // Each listed manager's file is replaced completely, and managers that
                            // are not listed keep their files.
                            this.SaveCredentials(managerData.Name, credentialsToSet);
                        }
                    }
                }
            }
        }

        /// <summary>Exports all credentials from the storage into the given XML document writer.</summary>
        /// <param name="xmlWriter">An instance of class for writing XML documents.
        /// This parameter cannot be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException"><paramref name="xmlWriter"/> is null.</exception>
        public void ExportXml(XmlWriter xmlWriter)
        {
            if (xmlWriter is null)
            {
                throw new ArgumentNullException("xmlWriter");
            }

            lock (syncRoot)
            {
                // The lock covers the whole export, so no save or delete can change files between
                // listing them and reading them.
                IList<string> managerNames = GetAllManagerNames();

                List<CredentialManagerData> managerDataList = new List<CredentialManagerData>();
                foreach (string managerName in managerNames)
                {
                    List<CredentialData> credentialDataList = new List<CredentialData>();

                    IDictionary<string, NetworkCredential> credentials = this.LoadCredentials(managerName);
                    foreach (KeyValuePair<string, NetworkCredential> credential in credentials)
                    {
                        CredentialData credentialData = new CredentialData();
                        credentialData.Key = credential.Key;
                        // A null credential exports as a key with no username, password or domain
                        // attributes, which ImportXml reads back as null.
                        if (credential.Value is not null)
                        {
                            credentialData.Username = credential.Value.UserName;
                            credentialData.Password = credential.Value.Password;
                            credentialData.Domain = credential.Value.Domain;
                        }

                        // Passwords are written to the XML in plain text because the export holds
                        // decrypted values.
                        credentialDataList.Add(credentialData);
                    }

                    CredentialManagerData managerData = new CredentialManagerData();
                    managerData.Name = managerName;
                    managerData.Credentials = credentialDataList.ToArray();
                    managerDataList.Add(managerData);
                }

                CredentialStorageData storageData = new CredentialStorageData();
                storageData.Managers = managerDataList.ToArray();

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CredentialStorageData));
                xmlSerializer.Serialize(xmlWriter, storageData);
            }
        }

        #endregion // Methods

        #region CredentialStorage methods

        private readonly object syncRoot = new object();

        /// <summary>Gets the single instance of <see cref="FileSystemCredentialStorage"/>.</summary>
        public static FileSystemCredentialStorage Instance
        {
            get { return instance; }
        }

        /// <summary>Gets a list of names of all managers, whose credentials were saved to the file system.</summary>
        /// <returns>An array of names of all managers, whose credentials were saved to the file system.</returns>
        private static IList<string> GetAllManagerNames()
        {
			// Manager names come from file names only; any file that matches the suffix counts,
			// even if it cannot be read.
			var files = System.IO.Directory.GetFiles(GetParentDirectoryPath(), "*" + FileNameSuffix);
			List<string> managerNames = new List<string>(files.Length);

            foreach (string filePath in files)
            {
                string filename = Path.GetFileName(filePath);
                // For example, MailSettingsCredentialManager.CredentialStorage.SerializedObject
                // yields the name MailSettingsCredentialManager.
                string managerName = filename.Substring(0, filename.Length - FileNameSuffix.Length);
                managerNames.Add(managerName);
            }

            return managerNames;
        }

        /// <summary>Deletes all credentials from the file system.</summary>
        public void Cleanup()
        {
            // No lock is held here, so each file is deleted under its own lock and files saved
            // during the loop can survive.
            foreach (string managerName in GetAllManagerNames())
            {
                DeleteCredentials(managerName);
            }
        }

        #endregion // CredentialStorage methods

        #region Credentials Migration

        /// <summary>
        /// Copies credentials from the replicated storage into the local files for every known
        /// manager, replacing each file that has data.
        /// </summary>
        internal void ReplicateAllCredentialsToFileSystem()
        {
            foreach (String managerName in CredentialManagerNames.All)
            {
                IDictionary<string, NetworkCredential> allCredentials =
                    new Dictionary<string, NetworkCredential>(StringComparer.OrdinalIgnoreCase);

                IDictionary<string, ReplicableSecureStorageData> allCategoryData =
                    ReplicableSecureStorage.GetAllCategoryData(managerName);
                // Managers with no replicated data are skipped, so their existing files are
                // neither overwritten nor cleared.
                if (allCategoryData.IsNullOrEmpty())
                {
                    continue;
                }

                foreach (KeyValuePair<string, ReplicableSecureStorageData> credentialItem in allCategoryData)
                {
                    CredentialManagerItem credential = new CredentialManagerItem(credentialItem.Value);
                    // Add throws if two keys differ only by case, because the dictionary ignores
                    // case.
                    allCredentials.Add(credentialItem.Key, credential.Credential);
                }

                this.SaveCredentials(managerName, allCredentials);
            }
        }

        #endregion // Credentials Migration
    }
}
