/*
 * Carries the parameters for creating a password self-service manager. Username and app name must
 * be non-empty and are fixed at construction. The client host name and the captcha settings,
 * puzzle and solutions, are optional and can be set afterwards.
 */
using System;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService.Reset
{
    [Serializable]
    public class CreatePssManagerParams
    {
        /// <summary>
        /// These get-only auto-properties can be assigned only in the constructor.
        /// </summary>
        public string Username { get; }
        public string AppName { get; }
        public string ClientHostName { get; set;}

        public bool EasierCaptcha { get; set;}
        public Daldalio.Adaxes.AccessControl.Captcha.CaptchaPuzzle CaptchaPuzzle { get; set; }
        public byte[][] CaptchaSolutions { get; set; }

        public CreatePssManagerParams(string username,  string appName)
        {
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
            Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(appName, "appName");
            this.Username = username;
            this.AppName = appName;
        }
    }
}
