// A replacement of the beta Microsoft Graph client (Microsoft.Graph.Beta), written for this project;
// it holds only the members that the suite calls.
// What it is: the request builder of /users/{user%2Did}/authentication (Users.Item.Authentication).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;

namespace Microsoft.Graph.Beta.Users.Item.Authentication
{
    public class AuthenticationRequestBuilder : BaseRequestBuilder
    {
        public global::Microsoft.Graph.Beta.Users.Item.Authentication.Methods.MethodsRequestBuilder Methods => new global::Microsoft.Graph.Beta.Users.Item.Authentication.Methods.MethodsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Authentication.PhoneMethods.PhoneMethodsRequestBuilder PhoneMethods => new global::Microsoft.Graph.Beta.Users.Item.Authentication.PhoneMethods.PhoneMethodsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Authentication.MicrosoftAuthenticatorMethods.MicrosoftAuthenticatorMethodsRequestBuilder MicrosoftAuthenticatorMethods => new global::Microsoft.Graph.Beta.Users.Item.Authentication.MicrosoftAuthenticatorMethods.MicrosoftAuthenticatorMethodsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Authentication.SoftwareOathMethods.SoftwareOathMethodsRequestBuilder SoftwareOathMethods => new global::Microsoft.Graph.Beta.Users.Item.Authentication.SoftwareOathMethods.SoftwareOathMethodsRequestBuilder(PathParameters, RequestAdapter);

        public global::Microsoft.Graph.Beta.Users.Item.Authentication.Fido2Methods.Fido2MethodsRequestBuilder Fido2Methods => new global::Microsoft.Graph.Beta.Users.Item.Authentication.Fido2Methods.Fido2MethodsRequestBuilder(PathParameters, RequestAdapter);

        public AuthenticationRequestBuilder(Dictionary<string, object> pathParameters, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/authentication", pathParameters)
        {
        }

        public AuthenticationRequestBuilder(string rawUrl, IRequestAdapter requestAdapter) : base(requestAdapter, "{+baseurl}/users/{user%2Did}/authentication", rawUrl)
        {
        }
    }
}
