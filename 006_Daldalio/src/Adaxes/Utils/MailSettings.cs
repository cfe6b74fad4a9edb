/*
 * Holds the service's SMTP settings and persists them on a configuration directory object.
 * Non-secret fields are stored as XML in one attribute, while credentials are kept separately
 * through MailSettingsCredentialManager. Load reads the XML, or falls back to defaults, and then
 * attaches any stored credentials to SmtpAuth. Save writes the XML, stores or removes the
 * credentials, and then raises the static Change event. InitFromConfigSection copies values from a
 * MailSettingsSection, and IsEmpty tells whether any settings XML has been saved.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Service mail settings.
    /// </summary>
    [XmlRootAttribute("mailSettings", Namespace = "http://daldalio.com/adaxes")]
    public class MailSettings
    {
        public const int DefaultPort = 25;

        /// <summary>
        /// Same default sender the config section declares, so settings built in code and settings
        /// copied from a section without a from attribute agree.
        /// </summary>
        private const string defaultFrom = "noreply@localhost";

        /// <summary>
        /// Directory attribute that holds the serialized XML; Load, Save and IsEmpty all read or
        /// write only this attribute.
        /// </summary>
        private const string mailSettingsAttribute = "adm-SerializedXmlData";

        string host;

        int port = DefaultPort;

        bool enableSsl = false;

        string from = defaultFrom;

        AdmSmtpAuth smtpAuth = null;

        [XmlAttributeAttribute("host")]
        public string Host
        {
            get
            {
                return host;
            }
            set
            {
                host = value;
            }
        }

        [XmlAttributeAttribute("port")]
        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        [XmlAttributeAttribute("enableSsl")]
        public bool EnableSsl
        {
            get { return enableSsl; }
            set { enableSsl = value; }
        }

        [XmlAttributeAttribute("from")]
        public string From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// The element name selects the concrete type during XML (de)serialization: basicAuth maps
        /// to AdmSmtpBasicAuth and entraIdAuth to AdmSmtpEntraIdAuth. When the value is null, no
        /// element is written.
        /// </summary>
        [XmlElement("basicAuth", typeof(AdmSmtpBasicAuth))]
        [XmlElement("entraIdAuth", typeof(AdmSmtpEntraIdAuth))]
        public AdmSmtpAuth SmtpAuth
        {
            get { return smtpAuth; }
            set { smtpAuth = value; }
        }

        public static MailSettings Load()
        {
            IAdmObject setObj = AdmObjectBinder.BindToObject(
                AdmConfigurationSetSettings.MailSettingsObjectPath,
                null,
                false,
                new[] { mailSettingsAttribute });

            string data = AdsiHelper.GetAttributeValue<string>(setObj, mailSettingsAttribute, null, false);
            // A missing or empty attribute yields default settings: no host, port 25, no SSL, the
            // default sender and no authentication.
            var result = string.IsNullOrEmpty(data) ?
                new MailSettings() :
                XmlSerializationHelper.DeserializeObjectByXmlSerializer<MailSettings>(data);

            NetworkCredential credentials = MailSettingsCredentialManager.Instance.GetCredential(setObj);
            // Stored credentials are pushed into whatever auth object the XML produced. If the XML
            // had no auth element, they are wrapped in a new basic auth, so credentials saved
            // without an auth type still load as basic auth.
            if (credentials != null)
            {
                if (result.SmtpAuth != null)
                {
                    result.SmtpAuth.SetSecuritySensitiveData(credentials);
                }
                else
                {
                    var basicSmtpAuth = new AdmSmtpBasicAuth();
                    basicSmtpAuth.SetSecuritySensitiveData(credentials);
                    result.SmtpAuth = basicSmtpAuth;
                }
            }
            return result;
        }

        public void Save()
        {
            var setObj = AdmObjectBinder.BindToObject(
                AdmConfigurationSetSettings.MailSettingsObjectPath,
                null,
                false,
                null);
            
            string data = XmlSerializationHelper.SerializeObjectByXmlSerializer(this, false, false);
            setObj.Put(mailSettingsAttribute, data);
            // SetInfoEx commits only the listed attribute to the directory.
            setObj.SetInfoEx(new[] { mailSettingsAttribute });

            NetworkCredential credentials = null;
            if (SmtpAuth != null)
            {
                credentials = SmtpAuth.GetSecuritySensitiveData();
            }

            // Credentials are handled after the XML is written. A null SmtpAuth, or one that
            // returns no credentials, deletes any credentials that were stored before.
            if (credentials != null)
            {
                // set credentials
                MailSettingsCredentialManager.Instance.SetCredential(setObj, credentials);
            }
            else
            {
                // remove credentials
                MailSettingsCredentialManager.Instance.RemoveCredential(setObj, true);
            }
            // Raised only after both the XML and the credentials were written. Because the event
            // is static, subscribers hear every save from any instance.
            Change?.Invoke(this, EventArgs.Empty);
        }

        public static event EventHandler Change;

        public void InitFromConfigSection(MailSettingsSection section)
        {
            if (section == null)
            {
                throw new ArgumentNullException("section");
            }
            this.host = section.Network.Host;
            this.port = section.Network.Port;
            this.EnableSsl = section.EnableSsl;
            this.From = section.From;

            // Only a non-empty user name creates basic auth. Otherwise SmtpAuth is cleared, which
            // a later Save turns into removal of the stored credentials.
            if (!string.IsNullOrEmpty(section.Network.UserName))
            {
                this.SmtpAuth = new AdmSmtpBasicAuth
                {
                    UserName = section.Network.UserName,
                    Password = section.Network.Password,
                };
            }
            else
            {
                this.SmtpAuth = null;
            }
        }

        public static bool IsEmpty()
        {
            IAdmObject setObj;
            try
            {
                setObj = AdmObjectBinder.BindToObject(
                    AdmConfigurationSetSettings.MailSettingsObjectPath,
                    null,
                    false,
                    null);
            }
            catch (COMException ex)
            {
                // A COMException carrying this specific Win32 code (8240), converted to an
                // HRESULT, is treated as having no settings and returns true. Any other COM error
                // propagates.
                if (ex.ErrorCode == ComHresult.FromWin32(8240))
                {
                    return true;
                }
                throw;
            }

            // The object was bound, so settings count as empty only when the XML attribute is
            // missing or empty. This is the same test Load uses to fall back to defaults.
            return string.IsNullOrEmpty(AdsiHelper.GetAttributeValue<string>(setObj, mailSettingsAttribute, null, false));
        }
    }
}
