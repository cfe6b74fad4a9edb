/*
 * Models the litigation hold mailbox feature as a set of named parameters in the inherited
 * Parameters collection, each bound to a directory attribute, with typed properties that read and
 * write those entries by key and expose their modification flags. The enable state is tied to the
 * attribute passed to the base constructor, and the arguments used when enabling are kept in
 * EnableParameters, which accepts only null or the litigation hold parameter type.
 * ResolveValueReferences extends the base pass to those arguments and to the comment and URL text.
 * SynchronizeWithExchangeVersions drops duration settings when no given version is Exchange 2013
 * or later or unknown.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Represents a Exchange mailbox litigation hold feature.
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxLitigationHoldFeature
        : AdmExchangeMailboxFeature,
          IAdmExchangeMailboxLitigationHoldFeature2
    {
        /// <summary>
        /// Keys into Parameters. Each property casts the entry under its key to the type registered
        /// in the constructor, so a key and its parameter type must change together.
        /// </summary>
        private const string StartDateName = "StartDate";
        private const string OwnerName = "Owner";
        private const string CommentsName = "Comments";
        private const string UrlName = "Url";
        private const string DurationDaysName = "DurationDays";

        /// <summary>
        /// Every property below depends on these five entries existing under these keys.
        /// </summary>
        public AdmExchangeMailboxLitigationHoldFeature()
            : base("adm-MsExchLitigationHoldEnabled")
        {
            Parameters.Add(StartDateName, 
                new DateTimeValueExchangeParameter("msExchLitigationHoldDate"));
            Parameters.Add(OwnerName,
                new StringValueExchangeParameter("msExchLitigationHoldOwner"));
            Parameters.Add(CommentsName,
                new StringValueExchangeParameter("msExchRetentionComment"));
            Parameters.Add(UrlName,
                new StringValueExchangeParameter("msExchRetentionURL"));
            Parameters.Add(DurationDaysName,
                new IntValueExchangeParameter("adm-MsExchLitigationHoldDuration"));
        }


        public DateTime StartDate
        {
            // Unlike the other getters, the stored value is turned into the result with an
            // explicit DateTime cast.
            get { return (DateTime)((DateTimeValueExchangeParameter)Parameters[StartDateName]).Value; }
            // StartDate and Owner can be set only inside the assembly and have no modification
            // flag. Comment, Url and DurationDays have public setters and a matching
            // ModificationEnabled property.
            internal set { ((DateTimeValueExchangeParameter)Parameters[StartDateName]).Value = value; }
        }

        public string Owner
        {
            get { return ((StringValueExchangeParameter)Parameters[OwnerName]).Value; }
            internal set { ((StringValueExchangeParameter)Parameters[OwnerName]).Value = value; }
        }

        public string Comment
        {
            get { return ((StringValueExchangeParameter)Parameters[CommentsName]).Value; }
            set { ((StringValueExchangeParameter)Parameters[CommentsName]).Value = value; }
        }

        /// <summary>
        /// The flag is kept on the same Parameters entry that holds Comment.
        /// </summary>
        public bool CommentModificationEnabled
        {
            get { return Parameters[CommentsName].ModificationEnabled; }
            set { Parameters[CommentsName].ModificationEnabled = value; }
        }

        public string Url
        {
            get { return ((StringValueExchangeParameter)Parameters[UrlName]).Value; }
            set { ((StringValueExchangeParameter)Parameters[UrlName]).Value = value; }
        }

        public bool UrlModificationEnabled
        {
            get { return Parameters[UrlName].ModificationEnabled; }
            set { Parameters[UrlName].ModificationEnabled = value; }
        }

        public int DurationDays
        {
            get { return ((IntValueExchangeParameter)Parameters[DurationDaysName]).Value; }
            set { ((IntValueExchangeParameter)Parameters[DurationDaysName]).Value = value; }
        }

        public bool DurationDaysModificationEnabled
        {
            get { return Parameters[DurationDaysName].ModificationEnabled; }
            set { Parameters[DurationDaysName].ModificationEnabled = value; }
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD; }
        }

        
        public override object EnableParameters
        {
            get 
            { 
                return base.EnableParameters; 
            }
            set 
            { 
                // Null is allowed and clears the enable arguments. An object of any other type is
                // rejected with a COM exception before the base setter stores it.
                if ((value != null) && !(value is AdmExchangeEnableLitigationHoldParams))
                    //The specified value for the parameter is not valid.
                    throw new Daldalio.Adaxes.Adsi.ComExceptionBuilder(-2147463160, null).CreateException();
                base.EnableParameters = value;
            }
        }


        #region AdmExchange2010SP2 implementation
        /// <summary>
        /// Resolves in order: the base parameters, then the enable arguments, then the comment and
        /// the URL. Each call gets a parameter name from resources and adds to the shared warnings
        /// list.
        /// </summary>
        internal override void ResolveValueReferences(
            ResolveValueReferenceContext context,
            string targetObjectType,
            List<string> warnings)
        {
            base.ResolveValueReferences(context, targetObjectType, warnings);
            // The setter admits only null or this type, so the cast yields null exactly when no
            // enable arguments are set.
            AdmExchangeEnableLitigationHoldParams holdParams = EnableParameters as AdmExchangeEnableLitigationHoldParams; 
            if (holdParams != null)
                holdParams.ResolveContainedValueReferences(context, warnings);
            Parameters[CommentsName].ResolveContainedValueReferences(
                context,
                Resources.ExchangeParameterNames.LitigationHoldComment,
                warnings);
            Parameters[UrlName].ResolveContainedValueReferences(
                context,
                Resources.ExchangeParameterNames.LitigationHoldUrl,
                warnings);
        }

        internal override void SynchronizeWithExchangeVersions(
            ADM_EXCHANGE_VERSION[] versionsArg,
            out bool newModificationsAddedArg,
            out bool unsupportedModificationsRemovedArg)
        {
            // Modification parameters that are out of the parameter set - DurationDays.
            base.SynchronizeWithExchangeVersions(versionsArg, out newModificationsAddedArg, out unsupportedModificationsRemovedArg);
            // For example, with versions {2010} the duration parameter is reset and the removal
            // flag set to true. With {2010, 2013} it is kept. The flags filled in by the base call
            // are only ever raised to true here, never cleared.
            if (DurationDaysModificationEnabled)
            {
                if (!AdmExchangeMailParameters.ContainsVersionOrLaterOrUnknown(
                    versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013))
                {
                    Parameters[DurationDaysName].Reset();
                    unsupportedModificationsRemovedArg = true;
                }
            }
            
            // Parameters of the Enable method - DurationDays
            if (EnabledModificationEnabled && Enabled)
            {
                // Applies only when the feature is being enabled. A duration of 0 is left as is. A
                // non-zero duration is set to 0 when no version is 2013 or later or unknown.
                IAdmExchangeEnableLitigationHoldParams2 enableParams = 
                    EnableParameters as IAdmExchangeEnableLitigationHoldParams2;
                if ((enableParams != null)
                    && (enableParams.DurationDays != 0)
                    && !AdmExchangeMailParameters.ContainsVersionOrLaterOrUnknown(
                        versionsArg,
                        ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013))
                {
                    enableParams.DurationDays = 0;
                    // Writing back through the property runs the setter's type check again and
                    // stores the changed arguments.
                    EnableParameters = enableParams;
                    unsupportedModificationsRemovedArg = true;
                }
            }
        }
        #endregion
    }
}
