/*
 * Resets a user's Microsoft 365 multi-factor sign-in by deleting the user's registered
 * authentication methods through Microsoft Graph. The AdsPath overload checks its arguments,
 * resolves the Azure object id and Graph client, and hands them to the id-based overload. Methods
 * are deleted in one pass. Any deletion refused with HTTP 400 is retried once in a second pass,
 * after the other methods are gone. Any other failure is converted to a COM exception.
 */
using System;
using System.Collections.Generic;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    /// <summary>
    /// Azure implementation of ResetM365Mfa operation
    /// </summary>
    internal class ResetM365MfaAzureADExecutor
    {
        public static void Execute(Adsi.AdsPath objectPath, AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            ExceptionHelper.ThrowIfNull(objectPath, "objectPath");
            ExceptionHelper.ThrowIfNull(connector, "connector");
            ExceptionHelper.ThrowIfNull(context, "context");

            AzureADOperationData data = new AzureADOperationData(objectPath, connector, context);
            Execute(data.ObjectId, data.Client);
        }

        public static void Execute(string objectId, GraphServiceClient client)
        {
            // Lists the user's authentication methods. The call blocks until Graph answers, and a
            // failure here is converted by ToComException outside the try below.
            var authenticationMethodsResult = client.Users[objectId].Authentication.Methods
                .GetAsync().ToComException().ExecuteSync();

            // With no result or no method list there is nothing to delete, so the reset ends
            // quietly.
            if (authenticationMethodsResult?.Value == null)
            {
                return;
            }

            try
            {
                // Created only when a first deletion fails with 400, so the second pass is skipped
                // when every first attempt succeeds.
                List<AuthenticationMethod> firstDeletionAttempts = null;
                foreach (var authenticationMethod in authenticationMethodsResult.Value)
                {
                    try
                    {
                        DeleteMethod(objectId, client, authenticationMethod);
                    }
                    catch (ODataError ex) when (ex.ResponseStatusCode == 400) // could not delete at the first attempt
                    {
                        (firstDeletionAttempts ??= new List<AuthenticationMethod>()).Add(authenticationMethod);
                    }
                }

                // In the retry pass failures are not caught per method, so the first one stops the
                // loop and reaches the outer handler.
                if (firstDeletionAttempts != null)
                {
                    foreach (var authenticationMethod in firstDeletionAttempts)
                    {
                        DeleteMethod(objectId, client, authenticationMethod);
                    }
                }
            }
            catch (Exception e)
            {
                throw AzureADExceptionHelper.ToComException(e);
            }
        }

        /// <summary>
        /// Deletes one method through the Graph endpoint that matches its concrete type. Methods of
        /// any type other than phone, Microsoft Authenticator, software OATH and FIDO2 are left
        /// untouched without error.
        /// </summary>
        private static void DeleteMethod(string objectId, GraphServiceClient client, AuthenticationMethod method)
        {
            if (method is PhoneAuthenticationMethod phoneMethod)
            {
                client.Users[objectId].Authentication.PhoneMethods[phoneMethod.Id].DeleteAsync().ExecuteSync();
            }

            else if (method is MicrosoftAuthenticatorAuthenticationMethod microsoftAuthenticatorMethod)
            {
                client.Users[objectId].Authentication.MicrosoftAuthenticatorMethods[microsoftAuthenticatorMethod.Id].DeleteAsync().ExecuteSync();
            }
            else if (method is SoftwareOathAuthenticationMethod softwareOathMethod)
            {
                client.Users[objectId].Authentication.SoftwareOathMethods[softwareOathMethod.Id].DeleteAsync().ExecuteSync();
            }
            else if (method is Fido2AuthenticationMethod fido2Method)
            {
                client.Users[objectId].Authentication.Fido2Methods[fido2Method.Id].DeleteAsync().ExecuteSync();
            }
        }
    }
}
