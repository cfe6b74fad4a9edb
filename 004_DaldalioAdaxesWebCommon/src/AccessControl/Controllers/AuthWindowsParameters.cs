/*
 * Authentication parameters for Windows sign-in that carry only the signature key and report
 * AuthParametersType.Windows as their fixed type.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class AuthWindowsParameters : AuthBaseParameters
    {
        public AuthWindowsParameters(RsaPublicKey signatureKey)
            : base(signatureKey)
        {
        }


        public override AuthParametersType Type => AuthParametersType.Windows;
    }
}
