using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exceptions
{
    /// <summary>
    /// Exception thrown when an attempt to get available service IP is not successful and the problem is in
    /// service - client incompatibility or unavailability of any of the services registered in DNS or in
    /// establishment of a secure connection (does not depend on whether the services sent or not sent failure reason).
    /// </summary>
    [Serializable]
    public class SelectNearestServiceException : Exception
    {
        /// <summary>
        /// Both stay null when the failures constructor gets a null or empty collection.
        /// </summary>
        private readonly String description;
        private readonly SelectServiceFailureReason? commonReason;

        private const String sKeyDescription = "Description";
        private const String sKeyCommonReason = "CommonReason";

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException"/> class.
        /// </summary>
        public SelectNearestServiceException()
            : base(AdsiStrings.ErrorConnectAdaxesService)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        public SelectNearestServiceException(String message)
            : base(message ?? AdsiStrings.ErrorConnectAdaxesService)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException"/> class with a specified error message, description
        /// and common reason (if for all failed services it was the same).
        /// </summary>
        /// <param name="message">The error message about the exception occurred.</param>
        /// <param name="description">Description with failed services and reasons of their failure.</param>
        /// <param name="commonReason">Common reason of failure for all failed services, or <see langword="null"/> if they failed by different reasons.</param>
        public SelectNearestServiceException(String message, String description, SelectServiceFailureReason? commonReason)
            : base(message ?? AdsiStrings.ErrorConnectAdaxesService)
        {
            this.description   = description;
            this.commonReason  = commonReason;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException"/> class.
        /// </summary>
        /// <param name="failures">Information about failures that happened when connecting to config DC / services:
        /// when getting list of service DNS names from configuration DC, when try connect to the service DC to get service IP
        /// or when establish a secure connection with the service. Can be <see langword="null"/> / empty.</param>
        public SelectNearestServiceException(ICollection<SelectServiceFailureInfo> failures)
            : base(AdsiStrings.ErrorConnectAdaxesService)
        {
            if (failures != null && failures.Count > 0)
            {
                this.description = BuildDescription(failures);
                this.commonReason = GetCommonReason(failures);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data
        /// about the exception being thrown.</param>
        /// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext"/> that contains contextual information
        /// about the source or destination.</param>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected SelectNearestServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            this.description = info.GetString(sKeyDescription);

            // -1 marks "no common reason" because a nullable enum cannot be stored as Int32; it
            // must not be a real reason value.
            int commonReasonIinfo = info.GetInt32(sKeyCommonReason);
            if (commonReasonIinfo != -1)
                this.commonReason = (SelectServiceFailureReason) commonReasonIinfo;
        }

        public String Description
        {
            get { return description; }
        }

        public SelectServiceFailureReason? CommonReason
        {
            get { return commonReason; }
        }

        /// <summary>
        /// Executes serialization implementation of the exception instance.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds
        /// the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that
        /// contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">info parameter is null.</exception>
        /// <exception cref="System.Security.SecurityException">The caller does not have the required permission</exception>
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);
            info.AddValue(sKeyDescription, description);
            // Writes -1 for null; the deserializing constructor reads this back as no common
            // reason.
            info.AddValue(sKeyCommonReason, commonReason.HasValue ? (int)commonReason.Value : -1);
        }

        /// <summary>
        /// Groups service names by reason. Each group's line is appended and ends with a newline,
        /// which is trimmed at the end. Reasons outside the three cases are left out.
        /// </summary>
        private static String BuildDescription(ICollection<SelectServiceFailureInfo> failures)
        {
            StringBuilder descriptionBuilder = new StringBuilder();
            List<String> descriptionOfUnavailable  = new List<String>();
            List<String> descriptionOfIncompatible = new List<String>();
            List<String> descriptionOfNotSecurelyConnected = new List<String>();

            foreach (var failure in failures)
            {
                switch (failure.Reason)
                {
                    case SelectServiceFailureReason.ServiceUnavailable:
                        descriptionOfUnavailable.Add(failure.ServiceDnsName);
                        break;
                    case SelectServiceFailureReason.VersionIncompatible:
                        descriptionOfIncompatible.Add(failure.ServiceDnsName);
                        break;
                    case SelectServiceFailureReason.FailedToEstablishSecureConnection:
                        descriptionOfNotSecurelyConnected.Add(failure.ServiceDnsName);
                        break;
                }
            }

            if (descriptionOfUnavailable.Count > 0)
            {
                // If there is exactly one failed service in total, a single-service message is
                // returned at once instead of the list format.
                if (descriptionOfUnavailable.Count == 1 &&
                    descriptionOfIncompatible.Count == 0 &&
                    descriptionOfNotSecurelyConnected.Count == 0)
                    return ExceptionHelper.FormatMessage(AdsiStrings.SelectOneUnavailableServiceTemplate, descriptionOfUnavailable[0]);

                var servicesString = ComposeServicesInString(descriptionOfUnavailable);
                var unavailableServicesDescription = string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.SelectServiceUnavailableServicesDescriptionTemplate, servicesString);

                descriptionBuilder.Append(unavailableServicesDescription);
                descriptionBuilder.Append(Environment.NewLine);
            }

            if (descriptionOfIncompatible.Count > 0)
            {
                if (descriptionOfUnavailable.Count == 0 &&
                    descriptionOfIncompatible.Count == 1 &&
                    descriptionOfNotSecurelyConnected.Count == 0)
                    return ExceptionHelper.FormatMessage(AdsiStrings.SelectOneIncompatibleServiceTemplate, descriptionOfIncompatible[0]);

                var servicesString = ComposeServicesInString(descriptionOfIncompatible);
                var unvarsionCompatibleServicesDescription = string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.SelectServiceVerIncompatibleServicesDescriptionTemplate, servicesString);

                descriptionBuilder.Append(unvarsionCompatibleServicesDescription);
                descriptionBuilder.Append(Environment.NewLine);
            }

            if (descriptionOfNotSecurelyConnected.Count > 0)
            {
                if (descriptionOfUnavailable.Count == 0 &&
                    descriptionOfIncompatible.Count == 0 &&
                    descriptionOfNotSecurelyConnected.Count == 1)
                    return ExceptionHelper.FormatMessage(AdsiStrings.SelectOneSConnectionServiceTemplate, descriptionOfNotSecurelyConnected[0]);

                var servicesString = ComposeServicesInString(descriptionOfNotSecurelyConnected);
                var sConnectFailServicesDescription = string.Format(CultureInfo.CurrentCulture,
                    AdsiStrings.SelectServiceSecureConnectFailServicesDescriptionTemplate, servicesString);

                descriptionBuilder.Append(sConnectFailServicesDescription);
                descriptionBuilder.Append(Environment.NewLine);
            }

            // Removes only the trailing newline after the last group; an empty builder, where no
            // reason matched, returns an empty string.
            if (descriptionBuilder.Length > 0)
                descriptionBuilder.Remove(descriptionBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);

            return descriptionBuilder.ToString();
        }

        /// <summary>
        /// Joins all names but the last with commas and puts the last into the "and" template. For
        /// example, three names A, B, C become "A, B" and "C".
        /// </summary>
        private static String ComposeServicesInString(IList<String> services)
        {
            if (services.Count == 0)
                return String.Empty;

            if (services.Count == 1)
                return services[0];

            String[] otherServices = new String[services.Count - 1];
            for (int i = 0; i < otherServices.Length; i++)
            {
                otherServices[i] = services[i];
            }

            return string.Format(CultureInfo.CurrentCulture, Strings.AndTemplate, String.Join(", ", otherServices), services[services.Count - 1]);
        }

        /// <summary>
        /// Returns the reason shared by every failure, or null as soon as two reasons differ. A
        /// null or empty collection also gives null.
        /// </summary>
        private static SelectServiceFailureReason? GetCommonReason(ICollection<SelectServiceFailureInfo> failures)
        {
            SelectServiceFailureReason? result = null;
            foreach (SelectServiceFailureInfo failure in failures)
            {
                if (result == null)
                {
                    result = failure.Reason;
                }
                else if (result != failure.Reason)
                {
                    return null;
                }
            }

            return result;
        }
    }
}
