/*
 * Exposes the Exchange mobile devices of a bound directory object as a property-list result, as a
 * specialization of the generic get-properties action. ExecuteAction checks that the target is
 * bound and implements IExchangeMailboxParametersLoader, then asks it for the device collection.
 * It serializes that collection to XML and returns it as a single string entry. The class inherits
 * the base's XML and directory serialization and requested-properties handling, but ExecuteAction
 * ignores the requested list. Its operation-type checks accept both its own type and the base "get
 * properties" type.
 */
using System;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Serialization;

using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.CommandPipeline.Actions.DisplayData;

using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.CommandPipeline.Actions
{
    [DirectorySerializable]
    [ComVisible(true)]
    [XmlSchemaProvider("GetSchema")]
    public class GetExchangeMobileDevicesAction : GetPropertiesAction
    {
        public GetExchangeMobileDevicesAction()
            : base()
        {
        }

        public GetExchangeMobileDevicesAction(ClientContext clientContext, bool pipelined)
            : base(clientContext, pipelined)
        {            
        }

        /// <summary>
        /// Matches "get exchange mobile devices" case-insensitively, and otherwise defers to the
        /// base check, so the action also counts as a "get properties" operation.
        /// </summary>
        public override bool IsOperationOfType(IAdmTop targetObjectArg, string typeArg)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals("get exchange mobile devices", typeArg))
            {
                return true;
            }

            return base.IsOperationOfType(targetObjectArg, typeArg);
        }

        protected override void BuildOperationTypes(
            Interop.Adsi.IAdmTop targetObject,
            IList<string> operationTypes)
        {
            if (operationTypes == null)
            {
                throw new ArgumentNullException("operationTypes");
            }

            // Base types are added first, so the list ends up holding "get properties" followed by
            // "get exchange mobile devices".
            base.BuildOperationTypes(targetObject, operationTypes);

            operationTypes.Add("get exchange mobile devices");            
        }

        protected override object ExecuteAction(IAdmTop targetObject)
        {
            if (targetObject == null)
            {
                throw new ArgumentNullException("targetObject");
            }

            // The target must be bound, because the device list is fetched from the live object
            // and not from a property cache.
            CheckTargetObject(targetObject, true);

            IExchangeMailboxParametersLoader exchangeOps = targetObject as IExchangeMailboxParametersLoader;
            if (exchangeOps == null)
            {
                throw new InvalidCastException(
                    string.Format(CultureInfo.CurrentCulture,
                                  Strings.ErrorExecuteActionFailToCastTargetObjectTemplate,
                                  typeof(IExchangeMailboxParametersLoader)));
            }

            AdmPropertyList result = new AdmPropertyList();

            AdmExchangeMobileDeviceCollection receiveMailboxParameters= exchangeOps.FetchMobileDevices();

            // When no devices come back, the empty AdmPropertyList is returned rather than null,
            // so callers always get a list, possibly with no entries.
            if (!receiveMailboxParameters.IsEmpty)
            {
                string receiveMailboxParametersXml = AdmExchangeMobileDeviceCollection.ToXml(receiveMailboxParameters);
                // The whole collection travels as one XML string value of
                // "adm-MsExchMobileDevices", with the default control code, so a reader must parse
                // it back with the collection's XML format.
                AdsPropertyEntry propertyEntry
                    = new AdsPropertyEntry("adm-MsExchMobileDevices",
                                            Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                                            default(Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM),
                                            new object[] { receiveMailboxParametersXml });

                result.SetEntryWithoutCloning(propertyEntry);
            }

            return result;
        }        

        protected override void BuildOperationDisplayData(BuildDisplayDataContext context)
        {
            ExceptionHelper.ThrowIfNull(context, nameof(context));            
    
            context.ResultBuilder.SetPrimaryItem(
                    string.Format(CultureInfo.CurrentCulture, ActionNameTemplates.GetMobileDevicesPresentCapitalized, context.GetTargetObjectDisplayName()));
        }        
    }
}
