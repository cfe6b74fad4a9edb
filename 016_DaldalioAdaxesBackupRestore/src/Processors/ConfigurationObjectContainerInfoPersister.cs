/*
 * Saves and restores one binary property of the configuration objects root container, stored as a
 * Base64 attribute on a single XML element. Backup reads the property through an LDAP
 * DirectoryEntry and writes the element to the given writer. Restore reads the attribute back and
 * writes the bytes to the same container. Both open the entry through one helper, which binds with
 * the service administrator credential when one is set. Directory errors raised as COMException
 * are swallowed, so a missing or unreadable property leaves the element without the attribute, and
 * Restore then skips the write.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;

using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BackupRestore.Processors
{
    /// <summary>
    /// Backups and restores information related to configuration objects container.
    /// </summary>
    internal static class ConfigurationObjectContainerInfoPersister
    {
        private const string configurationObjectContainerInfoElementName = "configurationObjectContainerInfo";
        private const string configurationObjectsContextDataAttributeName = "configurationObjectsContextData";

        public static void Backup(BackupRestoreContext context, TextWriter writer)
        {
            byte[] contextData = null;

            using (DirectoryEntry containerEntry = OpenConfigurationObjectsContainerEntry(context))
            {
                try
                {

                    // Both checks are needed because the property may be absent or present with no
                    // values; in either case contextData stays null.
                    if (containerEntry.Properties.Contains("adm-ConfigurationObjectsContextData") &&
                        containerEntry.Properties["adm-ConfigurationObjectsContextData"].Count > 0)
                    {
                        contextData = (byte[])containerEntry.Properties["adm-ConfigurationObjectsContextData"][0];
                    }
                }
                catch (COMException)
                {
                    // nop
                }
            }

            XmlWriterSettings settings = new XmlWriterSettings();

            using (XmlWriter x = XmlWriter.Create(writer, settings))
            {
                x.WriteStartElement(
                    configurationObjectContainerInfoElementName,
                    "http://daldalio.com/adaxes/backuprestore"
                );

                // When nothing was read, the element is written empty, and Restore reads that as
                // no data.
                if (contextData != null)
                {
                    x.WriteAttributeString(configurationObjectsContextDataAttributeName, Convert.ToBase64String(contextData));
                }

                x.WriteEndElement();
            }
        }

        public static void Restore(BackupRestoreContext context, TextReader reader)
        {
            byte[] contextData = null;

            XmlReaderSettings settings = new XmlReaderSettings();

            using (XmlReader r = XmlReader.Create(reader, settings))
            {
                // MoveToContent skips the XML declaration and whitespace so that GetAttribute
                // reads from the root element; the element's name and namespace are not checked.
                r.MoveToContent();

                string contextDataString = r.GetAttribute(configurationObjectsContextDataAttributeName);
                if (contextDataString != null)
                {
                    // Text that is not valid Base64 throws FormatException here, and this method
                    // does not catch it.
                    contextData = Convert.FromBase64String(contextDataString);
                }
            }

            if (contextData != null)
            {
                using (DirectoryEntry containerEntry = OpenConfigurationObjectsContainerEntry(context))
                {
                    try
                    {
                        // InvokeSet replaces every value of the property with this one byte array;
                        // nothing reaches the directory until CommitChanges.
                        containerEntry.InvokeSet("adm-ConfigurationObjectsContextData", contextData);
                        containerEntry.CommitChanges();
                    }
                    catch (COMException)
                    {
                        // nop
                    }
                }
            }
        }

        private static DirectoryEntry OpenConfigurationObjectsContainerEntry(BackupRestoreContext context)
        {
            string bindPath = new AdsPath(
                "LDAP",
                context.ServiceInfo.BackendInfo.InstanceInfo.Server,
                context.ServiceInfo.BackendInfo.ConfigurationObjectsRootContainerDn
            ).ToString();

            string userName = null;
            string userPassword = null;

            // Without a credential, user name and password stay null and the entry binds with the
            // current security context.
            if (context.ServiceAdministratorCredential != null)
            {
                userName = NetworkCredentialHelper.ExtractUserName(context.ServiceAdministratorCredential);
                userPassword = context.ServiceAdministratorCredential.Password;
            }

            return new DirectoryEntry(bindPath, userName, userPassword);
        }
    }
}
