/*
 * Sends mail, and checks SMTP reachability and credentials, for one MailSettings instance,
 * borrowing SmtpClient objects from a shared SmtpClientsPool. Send turns a MailMessage into a
 * MimeKit message, sends it on a rented client and gives that client back to the pool. TryConnect
 * and TryAuth only probe the server. Each operation writes one SmtpTraceRecord through the tracer
 * in its finally block. Failures are rethrown as DirectoryComException, with messages chosen by
 * exception type, SMTP error code and authentication type.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Text;

using MailKit;
using MailKit.Security;
using MailKit.Net.Smtp;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;
using Daldalio.Adaxes.Utils.SystemLog;
using MimeKit;

namespace Daldalio.Adaxes.Utils
{
    internal class Mailer : IMailer
    {
        private readonly SmtpClientsPool smptClientsPool;
        private readonly MailSettings mailSettings;
        private readonly ITracer tracer;

        /// <summary>
        /// Stored settings are loaded once here, so later changes to the stored settings are not
        /// seen by this instance.
        /// </summary>
        public Mailer(ITracer tracer, SmtpClientsPool smptClientsPool)
            : this(MailSettings.Load(), tracer, smptClientsPool)
        {
        }

        public Mailer(MailSettings mailSettings, ITracer tracer, SmtpClientsPool smptClientsPool)
        {
            this.mailSettings = mailSettings;
            this.tracer = tracer;
            this.smptClientsPool = smptClientsPool;
        }

        /// <summary>
        /// A null fromAddress leaves From empty, so BuildMimeMessage falls back to the configured
        /// sender.
        /// </summary>
        public void Send(string toAddress, string subject, string textBody, string htmlBody, string fromAddress = null)
        {
            var mailMessage = new MailMessage
            {
                To = toAddress,
                Subject = subject,
                TextBody = textBody,
                HtmlBody = htmlBody,
                From = fromAddress
            };
            Send(mailMessage);
        }

        public void Send(MailMessage mailMessage)
        {
            // Runs before the try block, so a missing host throws InvalidMailSettingsException
            // without writing a trace record or renting a client.
            ThrowIfSmtpServerNotSpecified();
            SmtpTraceRecord traceRecord = new SmtpTraceRecord("send", mailSettings, mailMessage);
            SmtpClient client = null;
            try
            {
                client = smptClientsPool.Rent(mailSettings);
                // The message is built after renting, so address parse errors land in the general
                // catch below and are reported after the settings are validated.
                MimeMessage message = BuildMimeMessage(mailMessage);
                client.Send(message);
                traceRecord.SetSuccessResult();
            }
            catch (SmtpCommandException ex)
            {
                traceRecord.SetResult(ex, false);
                // A rejected message with authentication configured is explained as a missing
                // send-as right. For Entra ID the message names the app; for basic auth it names
                // the user and the configured sender. Basic auth without a user name falls through
                // to validation.
                if (ex.ErrorCode == SmtpErrorCode.MessageNotAccepted && mailSettings.SmtpAuth != null)
                {
                    if (mailSettings.SmtpAuth.AuthType == SmtpAuthType.EntraId)
                    {
                        throw new DirectoryComException(string.Format(
                            CultureInfo.CurrentCulture,
                            Microsoft365Strings.ErrorApplicationDoesNotHaveSendAsPermissions,
                            GraphApiMailHelper.GetAppDisplayName((IAdmSmtpEntraIdAuth)mailSettings.SmtpAuth)));
                    }
                    if (mailSettings.SmtpAuth.AuthType == SmtpAuthType.Basic)
                    {
                        var smtpBasicAuth = (IAdmSmtpBasicAuth)mailSettings.SmtpAuth;
                        if (!string.IsNullOrEmpty(smtpBasicAuth.UserName))
                        {
                            throw new DirectoryComException(string.Format(
                                CultureInfo.CurrentCulture,
                                Microsoft365Strings.ErrorUserDoesNotHaveSendAsPermission,
                                smtpBasicAuth.UserName,
                                mailSettings.From));
                        }
                    }
                }
                // If one of these validators throws, its exception propagates instead of the
                // generic fallback below.
                AdmServiceMailSettingsValidator.ValidateSmtpServer(mailSettings);
                AdmServiceMailSettingsValidator.ValidateAuthentication(mailSettings);
                AdmServiceMailSettingsValidator.ValidateFromMail(mailSettings);
                // fallback
                throw new DirectoryComException(ex.Message);
            }
            catch (ServiceNotAuthenticatedException ex)
            {
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(Microsoft365Strings.UsernameOrPasswordIsIncorrectError);
            }
            catch (SslHandshakeException ex)
            {
                traceRecord.SetResult(ex, false);

                var sb = new StringBuilder();
                sb.Append(ManagementStrings.SmtpServerErrorSslConnection);
                // On port 25 an extra hint is appended after a blank line; AppendLine of
                // Environment.NewLine produces two line breaks.
                if (mailSettings.Port == 25)
                {
                    sb.AppendLine(Environment.NewLine);
                    sb.Append(ManagementStrings.SmtpServerErrorSslConnectionDetails);
                }
                throw new DirectoryComException(sb.ToString());
            }
            catch (Exception ex)
            {
                traceRecord.SetResult(ex, false);
                AdmServiceMailSettingsValidator.ValidateSmtpServer(mailSettings);
                AdmServiceMailSettingsValidator.ValidateAuthentication(mailSettings);
                AdmServiceMailSettingsValidator.ValidateFromMail(mailSettings);

                throw new DirectoryComException(ex.Message);
            }
            finally
            {
                // The trace is written first, and then a client that was actually rented goes back
                // to the pool. A failed Rent leaves client null, so nothing is returned.
                tracer.WriteRecord(traceRecord);
                if (client != null)
                {
                    smptClientsPool.Return(mailSettings, client);
                }
            }
        }

        public void ThrowIfSmtpServerNotSpecified()
        {
            // The error names this machine's fully qualified DNS name, or Environment.MachineName
            // when the native lookup throws ExternalException.
            if (string.IsNullOrEmpty(mailSettings.Host))
            {
                string computerName;
                try
                {
                    computerName = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsFullyQualified);
                }
                catch (ExternalException)
                {
                    computerName = Environment.MachineName;
                }
                throw new InvalidMailSettingsException(
                    ExceptionHelper.FormatMessage(
                        ManagementStrings.SmtpServerNotSpecifiedTemplate,
                        computerName));
            }
        }

        private MimeMessage BuildMimeMessage(MailMessage mailMessage)
        {
            // The message's own From takes precedence; a null or empty value falls back to the
            // configured sender. MailboxAddress.Parse throws on malformed input.
            var mailboxFrom = MailboxAddress.Parse(string.IsNullOrEmpty(mailMessage.From)
                ? mailSettings.From
                : mailMessage.From);

            var message = new MimeMessage();
            message.From.Add(mailboxFrom);
            // To is always parsed, unlike Cc and Bcc, which are skipped when null or empty.
            AppendEmailAddresses(message.To, mailMessage.To);
            message.Subject = mailMessage.Subject;
            // X-Mailer carries the product name and this assembly's version.
            var version = string.Format(CultureInfo.InvariantCulture, "Daldalio Adaxes Service {0}", Assembly.GetExecutingAssembly().GetName().Version);
            message.Headers.Add("X-Mailer", version);

            if(!string.IsNullOrEmpty(mailMessage.Cc))
            {
                AppendEmailAddresses(message.Cc, mailMessage.Cc);
            }

            if (!string.IsNullOrEmpty(mailMessage.Bcc))
            {
                AppendEmailAddresses(message.Bcc, mailMessage.Bcc);
            }

            var builder = new BodyBuilder();
            builder.TextBody = mailMessage.TextBody;
            // Linked resources are added only together with an HTML body. With no HTML body they
            // are dropped and only TextBody is sent.
            if (!string.IsNullOrEmpty(mailMessage.HtmlBody))
            {
                AppendResources(builder, mailMessage.LinkedResources);
                builder.HtmlBody = mailMessage.HtmlBody;
            }

            if (mailMessage.Attachments != null)
            {
                foreach (MailAttachment attachment in mailMessage.Attachments)
                {
                    builder.Attachments.Add(attachment.FileName, attachment.Data);
                }
            }
            // ToMessageBody assembles the text, HTML, linked resources and attachments set above
            // into the MIME body.
            message.Body = builder.ToMessageBody();
            return message;
        }

        private void AppendEmailAddresses(InternetAddressList list, string addressesStr)
        {
            var addresses = addressesStr.Split(',');
            foreach (var address in addresses)
            {
                if (!string.IsNullOrWhiteSpace(address))
                    list.Add(MailboxAddress.Parse(address.Trim()));
            }
        }

        private void AppendResources(BodyBuilder builder, MailLinkedResource[] linkedResources)
        {
            if (linkedResources == null)
            {
                return;
            }
            foreach (var linkedResource in linkedResources)
            {
                var resource = builder.LinkedResources.Add(linkedResource.FileName, linkedResource.Data);
                // Content-ID is set to ResourceId so the HTML body can refer to the resource with
                // a cid: reference.
                resource.ContentId = linkedResource.ResourceId;
            }
        }

        public void TryConnect()
        {
            // No message is involved, so the trace record gets null. Only the connection is
            // tested, and no client is kept.
            var traceRecord = new SmtpTraceRecord("connect", mailSettings, null);
            try
            {
                smptClientsPool.TryConnect(mailSettings);
                traceRecord.SetSuccessResult();
            }
            catch (SocketException ex)
            {
                traceRecord.SetResult(ex, false);
                // Host-not-found and time-out get specific messages, and the time-out message
                // names the configured host and port. Other socket errors pass on their own text.
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                {
                    throw new DirectoryComException(Microsoft365Strings.UnableToResolveTheSpecifiedHostname);
                }

                if (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    throw new DirectoryComException(string.Format(
                        CultureInfo.CurrentCulture,
                        Microsoft365Strings.ConnectionAttemptToPortFailedTemplate,
                        mailSettings.Host,
                        mailSettings.Port));
                }
                throw new DirectoryComException(ex.Message);
            }
            catch (IOException ex)
            {
                // Any other I/O failure is reported with the same host-and-port message used for a
                // socket time-out.
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(string.Format(
                    CultureInfo.CurrentCulture,
                    Microsoft365Strings.ConnectionAttemptToPortFailedTemplate,
                    mailSettings.Host,
                    mailSettings.Port));
            }
            catch (SslHandshakeException ex)
            {
                traceRecord.SetResult(ex, false);

                var sb = new StringBuilder();
                sb.Append(ManagementStrings.SmtpServerErrorSslConnection);
                if (mailSettings.Port == 25)
                {
                    sb.AppendLine(Environment.NewLine);
                    sb.Append(ManagementStrings.SmtpServerErrorSslConnectionDetails);
                }
                throw new DirectoryComException(sb.ToString());
            }
            catch (Exception ex)
            {
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(ex.Message);
            }
            finally
            {
                this.tracer.WriteRecord(traceRecord);
            }
        }

        public void TryAuth()
        {
            var traceRecord = new SmtpTraceRecord("auth", mailSettings, null);
            SmtpClient client = null;
            try
            {
                // The probe is a plain Rent for these settings; the client itself is not used and
                // goes straight back to the pool in finally.
                client = smptClientsPool.Rent(mailSettings);
                traceRecord.SetSuccessResult();
            }
            catch (MailKit.Security.AuthenticationException  ex)
            {
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(Microsoft365Strings.UsernameOrPasswordIsIncorrectError);
            }
            catch (SocketException ex)
            {
                traceRecord.SetResult(ex, false);
                // Unlike TryConnect, host-not-found and time-out both map to the same hostname
                // message here, as do I/O errors.
                if (ex.SocketErrorCode == SocketError.HostNotFound ||
                    ex.SocketErrorCode == SocketError.TimedOut)
                    throw new DirectoryComException(Microsoft365Strings.HostnameCouldNotBeResolvedError);
                throw new DirectoryComException(ex.Message);
            }
            catch (IOException ex)
            {
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(Microsoft365Strings.HostnameCouldNotBeResolvedError);
            }
            catch (Exception ex)
            {
                traceRecord.SetResult(ex, false);
                throw new DirectoryComException(ex.Message);
            }
            finally
            {
                if (client != null)
                {
                    smptClientsPool.Return(mailSettings, client);
                }
                this.tracer.WriteRecord(traceRecord);
            }
        }
    }
}
