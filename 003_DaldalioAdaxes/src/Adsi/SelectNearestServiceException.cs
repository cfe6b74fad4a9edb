using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// The exception that is thrown, when SelectNearestService method of Connector object fails.
    /// </summary>
    [Serializable]
    public class SelectNearestServiceException : Exception
    {
        #region private fields

        private readonly List<SelectServiceFailureInfo> failures;
        private readonly string targetDomain;

        private const string sKeyFailures = "Failures";
        private const string sKeyTargetDomain = "TargetDomain";

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException" /> class
        /// with the procured information about failed services and target domain. 
        /// </summary>
        /// <param name="failures">The procured information about services, that can not be used to connect to target domain.</param>
        /// <param name="targetDomain">The domain, on behalf of which connection will be done.</param>
        public SelectNearestServiceException(
            ICollection<SelectServiceFailureInfo> failures,
            string targetDomain
            )
            : base(Resources.AdsiStrings.ErrorConnectAdaxesService)
        {
            if (failures == null)
                throw new ArgumentNullException("failures");
            // An empty failure list is rejected, because Description would then have nothing to
            // report.
            if (failures.Count == 0)
                throw new ArgumentException(Resources.AdsiStrings.ErrorCollectionMustHaveItem);
            ExceptionHelper.ThrowIfNullOrEmpty(targetDomain, "targetDomain");

            this.failures = new List<SelectServiceFailureInfo>(failures);
            this.targetDomain = targetDomain;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException" /> class.
        /// </summary>
        public SelectNearestServiceException()
            : base(Resources.AdsiStrings.ErrorConnectAdaxesService)
        {
            this.failures = new List<SelectServiceFailureInfo>();
            // The parameterless constructor leaves an empty list and an empty domain, so
            // Description returns an empty string.
            this.targetDomain = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectNearestServiceException" />
        /// class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected SelectNearestServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Failures are stored as an array, matching GetObjectData, and copied back into a
            // list.
            SelectServiceFailureInfo[] failures = (SelectServiceFailureInfo[])info.GetValue(sKeyFailures, typeof(SelectServiceFailureInfo[]));
            this.failures = new List<SelectServiceFailureInfo>(failures);
            this.targetDomain = info.GetString(sKeyTargetDomain);
        }

        #endregion

        #region public interface

        /// <summary>
        /// Gets the processed information about each service, which connection was failed, during the execution of SelectNearestService method.
        /// </summary>
        /// <value>The collection, if contains processed information.</value>
        public ReadOnlyCollection<SelectServiceFailureInfo> Failures { get { return failures.AsReadOnly(); } }

        /// <summary>
        /// Gets the description of the error.
        /// </summary>
        /// <value>Description of the error.</value>
        public string Description
        {
            get
            {
                StringBuilder descriptionBuilder = new StringBuilder();
                List<string> failedBecauseUnavailable = new List<string>();
                List<string> failedBecauseVerIncompat = new List<string>();
                List<string> failedBecauseSecureConnce = new List<string>();

                // Reasons outside the three listed cases are skipped, so they never appear in
                // Description.
                for (int i = 0; i < failures.Count; i++)
                {
                    SelectServiceFailureInfo curInfo = failures[i];

                    switch (curInfo.Reason)
                    {
                        case SelectServiceFailureReason.ServiceUnavailable:
                            failedBecauseUnavailable.Add(curInfo.ServiceDnsName);
                            break;
                        case SelectServiceFailureReason.VersionIncompatible:
                            failedBecauseVerIncompat.Add(curInfo.ServiceDnsName);
                            break;
                        case SelectServiceFailureReason.FailedToEstablishSecureConnection:
                            failedBecauseSecureConnce.Add(curInfo.ServiceDnsName);
                            break;
                    }
                }

                // services, which are unavailable
                if (failedBecauseUnavailable.Count != 0)
                {
                    // Exactly one failure in total gets a dedicated single-service message and
                    // returns early; the same pattern repeats for the other two reasons.
                    if (failedBecauseUnavailable.Count == 1 && failedBecauseVerIncompat.Count == 0 && failedBecauseSecureConnce.Count == 0)
                        return ExceptionHelper.FormatMessage(Resources.AdsiStrings.SelectOneUnavailableServiceTemplate, failedBecauseUnavailable[0]);

                    string unavailableMsg = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.AdsiStrings.SelectServiceUnavailableServicesDescriptionTemplate,
                        ComposeServicesInString(failedBecauseUnavailable)
                        );
                    descriptionBuilder.Append(unavailableMsg);
                    descriptionBuilder.Append(Environment.NewLine);
                }
                // services, whose version is incompatible
                if (failedBecauseVerIncompat.Count != 0)
                {
                    if (failedBecauseUnavailable.Count == 0 && failedBecauseVerIncompat.Count == 1 && failedBecauseSecureConnce.Count == 0)
                        return ExceptionHelper.FormatMessage(Resources.AdsiStrings.SelectOneIncompatibleServiceTemplate, failedBecauseVerIncompat[0]);

                    string verIncompatMsg = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.AdsiStrings.SelectServiceVerIncompatibleServicesDescriptionTemplate,
                        ComposeServicesInString(failedBecauseVerIncompat)
                        );
                    descriptionBuilder.Append(verIncompatMsg);
                    descriptionBuilder.Append(Environment.NewLine);
                }
                // services, on which establishing secure connection was failed
                if (failedBecauseSecureConnce.Count != 0)
                {
                    if (failedBecauseUnavailable.Count == 0 && failedBecauseVerIncompat.Count == 0 && failedBecauseSecureConnce.Count == 1)
                        return ExceptionHelper.FormatMessage(Resources.AdsiStrings.SelectOneSConnectionServiceTemplate, failedBecauseSecureConnce[0]);

                    string establishFailMsg = string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.AdsiStrings.SelectServiceSecureConnectFailServicesDescriptionTemplate,
                        ComposeServicesInString(failedBecauseSecureConnce)
                        );
                    descriptionBuilder.Append(establishFailMsg);
                    descriptionBuilder.Append(Environment.NewLine);
                }

                // remove last new line symbol
                if (descriptionBuilder.Length != 0)
                    descriptionBuilder.Remove(descriptionBuilder.Length - Environment.NewLine.Length, Environment.NewLine.Length);

                return descriptionBuilder.ToString();
            }
        }

        /// <summary>
        /// Gets the domain, which was specified for connecting.
        /// </summary>
        /// <value>The string, that contains DNS-name of the domain.</value>
        public string TargetDomain { get { return targetDomain; } }

        #endregion

        #region ISerializable members

        /// <summary>
        /// When overridden in a derived class, sets the information about the exception in the specified serialization stream.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that stores information about exception in the serialized format.</param>
        /// <param name="context">The specified context.</param>
        /// <exception cref="ArgumentNullException"><paramref name="info" /> is a null reference (Nothing in Visual Basic).</exception>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            base.GetObjectData(info, context);

            info.AddValue(sKeyFailures, this.failures.ToArray());
            info.AddValue(sKeyTargetDomain, this.targetDomain);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Composes the services from the specified list to the string.
        /// </summary>
        /// <param name="services">The services list.</param>
        /// <returns>String of services.</returns>
        private static string ComposeServicesInString(IList<string> services)
        {
            if (services.Count == 0)
                return string.Empty;

            if (services.Count == 1)
                return services[0];

            // All services except the last are joined with commas, and the last is added through
            // AndTemplate. For example, a, b, c becomes "a, b" combined with "c".
            string[] groupServices = new string[services.Count - 1];
            for (int i = 0; i < groupServices.Length; i++)
                groupServices[i] = services[i];

            return string.Format(CultureInfo.CurrentCulture, Resources.Strings.AndTemplate, string.Join(", ", groupServices), services[services.Count - 1]);
        }

        #endregion
    }
}
