using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Exception representing case when scheduled task is not found by ID.
    /// </summary>
    [Serializable]
    public class ScheduledTaskNotFoundException : InvalidOperationException
    {
        /// <summary>
        /// Without an ID, the base InvalidOperationException default message is used.
        /// </summary>
        public ScheduledTaskNotFoundException()
        { }
        /// <summary>
        /// A null taskId is formatted as an empty string in the template.
        /// </summary>
        public ScheduledTaskNotFoundException(string taskId)
            : base(string.Format(
            CultureInfo.CurrentCulture,
            Strings.ErrorScheduledTaskWithIdNotFoundTemplate,
            taskId))
        { }
        public ScheduledTaskNotFoundException(string taskId, Exception e)
            : base(string.Format(
            CultureInfo.CurrentCulture,
            Strings.ErrorScheduledTaskWithIdNotFoundTemplate,
            taskId), e)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduledTaskNotFoundException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected ScheduledTaskNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
