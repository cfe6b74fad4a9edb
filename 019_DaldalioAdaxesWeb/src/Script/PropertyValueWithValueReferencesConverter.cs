using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Web.Script
{
    /// <summary>
    /// Represents object which converts objects of <see cref="PropertyValueWithValueReferences"/> type to JSON dictionaries.
    /// </summary>
    public class PropertyValueWithValueReferencesConverter : BaseScriptConverter
    {
        private static readonly Type[] supportedTypes = new Type[] { typeof(PropertyValueWithValueReferences) };

        // PlainValue
        private const string fieldPlainValue = "PlainValue";

        // UserParameters value
        private const string fieldAllowLogon = "AllowLogon";
        private const string fieldBrokenConnectionAction = "BrokenConnectionAction";
        private const string fieldConnectClientDrivesAtLogon = "ConnectClientDrivesAtLogon";
        private const string fieldConnectClientPrintersAtLogon = "ConnectClientPrintersAtLogon";
        private const string fieldDefaultToMainPrinter = "DefaultToMainPrinter";
        private const string fieldEnableRemoteControl = "EnableRemoteControl";
        private const string fieldHomeDirectory = "HomeDirectory";
        private const string fieldHomeDrive = "HomeDrive";
        private const string fieldInitialProgram = "InitialProgram";
        private const string fieldMaxConnectionTime = "MaxConnectionTime";
        private const string fieldMaxDisconnectionTime = "MaxDisconnectionTime";
        private const string fieldMaxIdleTime = "MaxIdleTime";
        private const string fieldProfilePath = "ProfilePath";
        private const string fieldReconnectionAction = "ReconnectionAction";
        private const string fieldWorkDirectory = "WorkDirectory";

        // UserPrincipalName value
        private const string fieldValueReferenceExpression = "ValueReferenceExpression";
        private const string fieldDefaultUpnSuffix = "DefaultUpnSuffix";

        /// <summary>
        /// Gets an enumerable collection of <see cref="Type"/> objects that represent the types supported.
        /// </summary>
        /// <remarks>
        /// For <see cref="PropertyValueWithValueReferencesConverter"/> this will be array with one <see cref="PropertyValueWithValueReferences"/> type.
        /// </remarks>
        /// <value>Readonly. An object that implements the <see cref="IEnumerable"/> interface with <see cref="Type"/> objects.
        /// </value>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return supportedTypes; }
        }

        /// <summary>
        /// Deserializes the specified dictionary to an object of specified type. 
        /// </summary>
        /// <param name="dictionary">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <param name="type">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <param name="serializer">This operation isn't supported. <see cref="NotSupportedException"/>will be thrown.</param>
        /// <returns>This operation isn't supported. <see cref="NotSupportedException"/>will be thrown. It will never return a result.</returns>
        /// <exception cref="NotSupportedException">This operation is always unsupported. It will always throw an exception.</exception>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            // These values only travel to the script; reading one back from JSON always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serializes the specified object of <see cref="PropertyValueWithValueReferences"/> type to dictionary.
        /// </summary>
        /// <param name="obj">The object to serialize</param>
        /// <param name="serializer">The <see cref="JavaScriptSerializer"/> instace which represents the data scripting serialiser.</param>
        /// <returns>The dictionary with serialized object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="obj"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="serializer"/> is null.</exception>
        /// <exception cref="NotSupportedException">Type of <paramref name="obj"/> is not supported. Then object doesn't support serization of its type.</exception>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (serializer == null)
            {
                throw new ArgumentNullException("serializer");
            }

            PropertyValueWithValueReferences value = ConvertObjectToSerialize<PropertyValueWithValueReferences>(obj);

            Dictionary<string, object> result = new Dictionary<string, object>();

            // The type tests run in order and the first match wins.
            // UserPrincipalNameValueWithValueReference must be tested before
            // PropertyValueWithSingleExpression, because it is passed to
            // SerializeSingleExpressionValue and so is taken to be that type; testing in the other
            // order would lose the DefaultUpnSuffix.
            PlainPropertyValue plainValueReferences = value as PlainPropertyValue;
            if (plainValueReferences != null)
            {
                SerializePlainValue(plainValueReferences, result);
                return result;
            }

            UserParametersPropertyValueWithValueReferences userParametersValue = value as UserParametersPropertyValueWithValueReferences;
            if (userParametersValue != null)
            {
                SerializeUserParametersValue(userParametersValue, result);
                return result;
            }

            UserPrincipalNameValueWithValueReference userPrincipalNameValue = value as UserPrincipalNameValueWithValueReference;
            if (userPrincipalNameValue != null)
            {
                SerializeUserPrincipalNameValue(userPrincipalNameValue, result);
                return result;
            }

            PropertyValueWithSingleExpression singleExpressionValue = value as PropertyValueWithSingleExpression;
            if (singleExpressionValue != null)
            {
                SerializeSingleExpressionValue(singleExpressionValue, result);
                return result;
            }

            // A subclass that none of the branches handle is rejected instead of producing an
            // empty dictionary.
            throw new NotSupportedException();
        }

        private static void SerializePlainValue(PlainPropertyValue value, IDictionary<string, object> result)
        {
            // The value is converted to text by its own value converter, so the script receives a
            // string whatever the property's type.
            result.Add(fieldPlainValue, value.ValueConverter.ConvertToString(value.PlainValue));
        }

        /// <summary>
        /// Each setting is written only when it differs from None or NotSet, or from null for
        /// strings; a missing key means the setting is unset. An empty string is still written.
        /// </summary>
        private static void SerializeUserParametersValue(UserParametersPropertyValueWithValueReferences value, IDictionary<string, object> result)
        {
            if (value.AllowLogon != UserParametersAllowLogon.None)
            {
                result.Add(fieldAllowLogon, value.AllowLogon);
            }
            if (value.BrokenConnectionAction != UserParametersBrokenConnectionAction.None)
            {
                result.Add(fieldBrokenConnectionAction, value.BrokenConnectionAction);
            }
            if (value.ConnectClientDrivesAtLogon != UserParamatersConnectClientDrivesAtLogon.None)
            {
                result.Add(fieldConnectClientDrivesAtLogon, value.ConnectClientDrivesAtLogon);
            }
            if (value.ConnectClientPrintersAtLogon != UserParamatersConnectClientPrintersAtLogon.None)
            {
                result.Add(fieldConnectClientPrintersAtLogon, value.ConnectClientPrintersAtLogon);
            }
            if (value.DefaultToMainPrinter != UserParamatersDefaultToMainPrinter.None)
            {
                result.Add(fieldDefaultToMainPrinter, value.DefaultToMainPrinter);
            }
            if (value.EnableRemoteControl != UserParamatersEnableRemoteControl.None)
            {
                result.Add(fieldEnableRemoteControl, value.EnableRemoteControl);
            }
            if (value.HomeDirectory != null)
            {
                result.Add(fieldHomeDirectory, value.HomeDirectory);
            }
            if (value.HomeDrive != null)
            {
                result.Add(fieldHomeDrive, value.HomeDrive);
            }
            if (value.InitialProgram != null)
            {
                result.Add(fieldInitialProgram, value.InitialProgram);
            }
            if (value.MaxConnectionTime != UserParametersMaxConnectionTime.NotSet)
            {
                result.Add(fieldMaxConnectionTime, value.MaxConnectionTime);
            }
            if (value.MaxDisconnectionTime != UserParametersMaxDisconnectionTime.NotSet)
            {
                result.Add(fieldMaxDisconnectionTime, value.MaxDisconnectionTime);
            }
            if (value.MaxIdleTime != UserParametersMaxIdleTime.NotSet)
            {
                result.Add(fieldMaxIdleTime, value.MaxIdleTime);
            }
            if (value.ProfilePath != null)
            {
                result.Add(fieldProfilePath, value.ProfilePath);
            }
            if (value.ReconnectionAction != UserParametersReconnectionAction.None)
            {
                result.Add(fieldReconnectionAction, value.ReconnectionAction);
            }
            if (value.WorkDirectory != null)
            {
                result.Add(fieldWorkDirectory, value.WorkDirectory);
            }
        }

        private static void SerializeUserPrincipalNameValue(UserPrincipalNameValueWithValueReference value, IDictionary<string, object> result)
        {
            SerializeSingleExpressionValue(value, result);
            // Always written after the expression, even when null, so both keys are present for
            // this type.
            result.Add(fieldDefaultUpnSuffix, value.DefaultUpnSufix);
        }

        private static void SerializeSingleExpressionValue(PropertyValueWithSingleExpression value, IDictionary<string, object> result)
        {
            result.Add(fieldValueReferenceExpression, value.ValueReferenceExpression);
        }
    }
}
