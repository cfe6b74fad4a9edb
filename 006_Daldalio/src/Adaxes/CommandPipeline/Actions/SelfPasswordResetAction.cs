/*
 * Performs a self-service password reset as a property-setting action. The internal constructor
 * packs an optional new password (as unicodePwd) and an optional unlock (a lockoutTime update)
 * into the property list it hands to the base class. At execution, ExecuteAction takes the
 * password back out of the copied list and removes its entry so the base property-setting path
 * does not write it. It then applies the password through
 * IPasswordSelfServiceOps.SelfResetPassword on the target and lets the base SetPropertiesAction
 * write whatever properties remain. The action reports "self password reset" in addition to the
 * operation types the base class reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;
using Daldalio.Adaxes.Directory.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [ComVisible(true)]
    public class SelfPasswordResetAction : SetPropertiesAction
    {
        #region init

        public SelfPasswordResetAction ()
        {
        }

        public SelfPasswordResetAction (ClientContext clientContext, bool pipelined)
            : base (clientContext, pipelined)
        {
        }

        /// <summary>
        /// Either part may be absent: a null password adds no unicodePwd entry and false adds no
        /// lockout entry, so passing both gives an empty property list.
        /// </summary>
        internal SelfPasswordResetAction (string newPassword, bool unlockAccount,
            ClientContext clientContext, bool pipelined)
            : base (CreatePropertyList (newPassword, unlockAccount), clientContext, pipelined)
        {
        }

        #endregion

        #region base: SetPropertiesAction overrides

        protected override void BuildOperationTypes (IAdmTop targetObject, IList<string> operationTypes)
        {
            if (targetObject == null)
                throw new ArgumentNullException ("targetObject");
            if (operationTypes == null)
                throw new ArgumentNullException ("operationTypes");

            // The base types are added first, so the list describes both the property changes and
            // the self-service reset.
            base.BuildOperationTypes (targetObject, operationTypes);
            operationTypes.Add ("self password reset");
        }

        /// <summary>
        /// The match is case-insensitive and ignores the target, so "Self Password Reset" also
        /// returns true; any other string falls back to the base check.
        /// </summary>
        public override bool IsOperationOfType (IAdmTop targetObjectArg, string typeArg)
        {
            if (string.Compare ("self password reset", typeArg,
                    StringComparison.OrdinalIgnoreCase) == 0)
                return true;
            return base.IsOperationOfType (targetObjectArg, typeArg);
        }

        protected override object ExecuteAction (IAdmTop targetObject, AdmPropertyList propertyListCopy)
        {
            if (targetObject == null)
                throw new ArgumentNullException ("targetObject");
            if (propertyListCopy == null)
                throw new ArgumentNullException ("propertyListCopy");

            // get the new password from attribute if any and clear it
            string newPassword = null;

            try
            {
                // Item throws a COMException when unicodePwd is not in the list; the catch below
                // treats that one error as "no password supplied".
                var unicodePwdEntry = (IADsPropertyEntry) propertyListCopy.Item ("unicodePwd");
                // Only an update carries a password to apply; entries with other control codes
                // stay in the list for the base class.
                if (unicodePwdEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
                {
                    object[] values = AdsPropertyEntry.ExtractRawValues<object> (unicodePwdEntry);
                    Debug.Assert (values.Length == 1);
                    if (values.Length == 1)
                    {
                        // The value may arrive as the encoded unicodePwd byte array, as
                        // CreatePropertyList builds it, or as a plain string; the byte form is
                        // decoded back to text.
                        var byteValue = values[0] as byte[];
                        if (byteValue != null)
                            newPassword = AdsiConvert.ConvertPasswordFromUnicodePwd (byteValue);
                        else // ReSharper disable once PossibleNullReferenceException
                            newPassword = (string) values[0];

                        // we don't want the target object manager to change user's password
                        // for our special self-service password resetting scenario
                        propertyListCopy.ResetPropertyItem ("unicodePwd");
                    }
                }
            }
            catch (COMException exc)
            {
                // Any other COM error propagates to the caller.
                if (exc.ErrorCode != ComHresult.ADS_PROPERTY_NOT_FOUND)
                    throw;
            }

            // The password is applied before the remaining properties are written, so a reset that
            // throws stops the base class from writing anything, including the lockout update.
            if (newPassword != null)
                ((IPasswordSelfServiceOps) targetObject).SelfResetPassword (newPassword);

            // Note: base.Execute5 will not handle the unlocking operation
            // when password resetting becomes the only other remaining operation
            // in the target object's queue. but it's ok : it means that
            // the client application is normal and not one of those rogue ones that
            // don't check the number of pending operations when rendering the page.
            if (propertyListCopy.PropertyCount > 0)
                base.ExecuteAction (targetObject, propertyListCopy);

            // Returns null in every case, whether or not the base class wrote anything.
            return null;
        }

        /// <summary>
        /// Example: ("Secret1", true) yields two entries, unicodePwd as an octet string and
        /// lockoutTime as a large integer, both with the update control code. ExecuteAction later
        /// removes the first entry and leaves the second for the base class.
        /// </summary>
        static AdmPropertyList CreatePropertyList (string newPassword, bool unlockAccount)
        {
            var propertyList = new AdmPropertyList ();

            if (newPassword != null)
            {
                var entry = new AdsPropertyEntry
                    (PropertyNames.UnicodePwd, ADSTYPEENUM.ADSTYPE_OCTET_STRING,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                        AdsiConvert.ConvertPasswordToUnicodePwd (newPassword));
                propertyList.PutPropertyItem (entry);
            }

            if (unlockAccount)
            {
                // Unlocking is expressed as a lockoutTime update carrying a default-constructed
                // large integer.
                var entry = new AdsPropertyEntry
                    (Ldap.AttributeNames.LockoutTime, ADSTYPEENUM.ADSTYPE_LARGE_INTEGER,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new AdsLargeInteger ());
                propertyList.PutPropertyItem (entry);
            }

            return propertyList;
        }

        #endregion
    }
}
