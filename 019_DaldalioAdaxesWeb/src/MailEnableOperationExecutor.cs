using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web
{
    namespace Common.Controls.GridView
    {
        /// <summary>
        /// Provides email enable operation for users, inetOrgPersons and contacts.
        /// </summary>
        public class MailEnableOperationExecutor : ExchangeTaskCrossPageDataOperationExecutor
        {
            /// <summary>
            /// Users, inetOrgPersons and contacts can be mail-enabled. Matching ignores case.
            /// </summary>
            private static readonly HashSet<string> supportedObjectClasses = new HashSet<string>(
                new string[] 
                    { 
                        "contact", 
                        "user", 
                        "inetOrgPerson" 
                    }, 
                StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// These fields must be in the grid rows, so that base filtering by class and account
            /// state has the data it reads.
            /// </summary>
            private static readonly string[] requiredFieldNames = new string[]  
                { 
                    "objectClass", 
                    "userAccountControl", 
                    "mail" 
                };

            /// <summary>
            /// Returns a collection of field names that are required to be loaded
            /// into grid rows.
            /// </summary>
            /// <remarks>
            /// Return an empty collection in cases when no additional fields are needed.
            /// </remarks>
            public override ICollection<string> GetRequiredFieldNames()
            {
                return MailEnableOperationExecutor.requiredFieldNames;
            }

            /// <summary>
            /// Gets the exchange task.
            /// </summary>
            protected override ExchangeTask ExchangeTask
            {
                get
                {
                    return ExchangeTask.MailEnable;
                }
            }

            /// <summary>
            /// Gets a <see cref="T:System.Collections.Generic.HashSet`1"/> of object classes,
            /// that are determined as supported by this instance.
            /// </summary>
            protected override HashSet<string> SupportedObjectClasses
            {
                get { return MailEnableOperationExecutor.supportedObjectClasses; }
            }

            /// <summary>
            /// Gets the error message that is used when there are no valid objects
            /// to perform the operation.
            /// </summary>
            protected override string NoObjectsErrorMessage
            {
                get { return Strings.ErrorCanNotEstablishEmailAddress; }
            }

            /// <summary>
            /// Ensures the operation can be performed.
            /// </summary>
            /// <param name="exchangeMailOps">The exchange mail ops.</param>
            protected override void EnsureOperationCanBePerformed(IAdmExchangeMailOps exchangeMailOps)
            {
                if (exchangeMailOps == null)
                {
                    throw new ArgumentNullException("exchangeMailOps");
                }

                ADM_EXCHANGERECIPIENTTYPE_ENUM recipientType = exchangeMailOps.RecipientType;

                // Objects that already have an e-mail address are refused.
                if (recipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILENABLED)
                {
                    throw new DirectoryComException(Strings.RecipientAlreadyHasEmailAddress);
                }

                // Users with a mailbox are refused too, with a separate message so the reason is
                // clear.
                if (recipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED)
                {
                    throw new DirectoryComException(Strings.UserAlreadyHasMailbox);
                }            
            }
        }
    }
}
