/*
 * Builds the COM exception raised for an unbound object, with a fixed HRESULT passed to the base
 * builder and a message that names the object from its path.
 */
using System;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils
{
    public class UnboundObjectExceptionBuilder : ComExceptionBuilder
    {
        #region FIELDS

        private readonly AdsPath objectPath;

        #endregion

        #region LIFECYCLE

        public UnboundObjectExceptionBuilder(AdsPath objectPath)
            : base(unchecked((int)0x80005009), null)
        {
            if (objectPath == null)
            {
                throw new ArgumentNullException(nameof(objectPath));
            }

            this.objectPath = objectPath;
        }

        #endregion

        #region METHODS

        protected override string GetErrorMessage()
        {
            string objectName;

            // DN paths get a name from ObjectNameHelper; any other path type is shown as its full
            // string, enclosed by EncloseObjectName.
            if (this.objectPath.PathType == AdsPathType.DN)
            {
                objectName = ObjectNameHelper.GetObjectNameForErrorMessage(this.objectPath);
            }
            else
            {
                objectName = FormattedMessageUtils.EncloseObjectName(this.objectPath.ToString(), false);
            }

            return ExceptionHelper.FormatMessage(AdsiStrings.ErrorObjectIsUnboundTemplate, objectName);
        }

        #endregion
    }
}
