using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Contains information about the independent non-recursive operation performed on a directory object.
    /// </summary>
    public class OperationInfo
    {
        private object targetObject;
        private OperationResult result;
        private TimeSpan elapsedTime;
        /// <summary>
        /// Created on first SetExtraInfo; until then every lookup returns null.
        /// </summary>
        private Dictionary<string, object> extraInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationInfo"/> class.
        /// </summary>
        /// <param name="targetObject">The target object.</param>
        public OperationInfo(object targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            this.targetObject = targetObject;
        }

        /// <summary>
        /// Gets the target object.
        /// </summary>
        /// <value>The target object.</value>
        public object TargetObject
        {
            get { return targetObject; }
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public OperationResult Result
        {
            get { return result; }
            set { result = value; }
        }

        /// <summary>
        /// Gets or sets the elapsed time.
        /// </summary>
        /// <value>The elapsed time.</value>
        public TimeSpan ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value; }
        }

        #region ParametersInfo

        /// <summary>
        /// Gets extra information.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>The parameter value, or null if it is not set.</returns>
        public object GetExtraInfo(string parameterName)
        {
            if (extraInfo == null)
            {
                return null;
            }

            object paramValue;
            // A missing key and a key stored with a null value both return null and cannot be told
            // apart.
            if (!extraInfo.TryGetValue(parameterName, out paramValue))
            {
                return null;
            }

            return paramValue;
        }

        /// <summary>
        /// Sets object's extra info.
        /// </summary>
        /// <param name="paramName">Name of the param.</param>
        /// <param name="paramValue">The param value.</param>
        public void SetExtraInfo(string paramName, object paramValue)
        {
            // A repeated name overwrites the earlier value.
            ExceptionHelper.ThrowIfNullOrEmpty(paramName, "paramName");
            if (extraInfo == null)
            {
                extraInfo = new Dictionary<string, object>();
            }

            extraInfo[paramName] = paramValue;
        }
        #endregion
    }
}
