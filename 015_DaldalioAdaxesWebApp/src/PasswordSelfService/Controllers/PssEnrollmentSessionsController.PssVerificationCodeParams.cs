/*
 * Three request models, each holding one string for a verification step: the property value to
 * enroll, where to send a code, and the code to check. Each constructor passes its argument to
 * ExceptionHelper.ThrowIfNullOrEmpty before storing it, and the string is then read through a
 * getter only.
 */
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
    public class PssEnrollVerificationCodeModel
    {
        private readonly string propertyValue;

        public PssEnrollVerificationCodeModel(string propertyValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyValue, nameof(propertyValue));
            this.propertyValue = propertyValue;
        }

        public string PropertyValue => this.propertyValue;
    }

    public class PssSendVerificationCodeModel
    {
        private readonly string whereToSend;

        public PssSendVerificationCodeModel(string whereToSend)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(whereToSend, nameof(whereToSend));
            this.whereToSend = whereToSend;
        }

        public string WhereToSend => this.whereToSend;
    }

    public class PssVerifyCodeModel
    {
        private readonly string codeToVerify;

        public PssVerifyCodeModel(string codeToVerify)
        {
            // This class makes no other check on the code's format or length.
            ExceptionHelper.ThrowIfNullOrEmpty(codeToVerify, nameof(codeToVerify));
            this.codeToVerify = codeToVerify;
        }

        public string CodeToVerify => this.codeToVerify;
    }
}
