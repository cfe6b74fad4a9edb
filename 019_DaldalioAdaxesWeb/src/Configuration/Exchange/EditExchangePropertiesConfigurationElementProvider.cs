/*
 * Looks up the Exchange properties element for a directory object operation, a grid view operation
 * or a home action, following the same pattern as the create and move mailbox providers. It also
 * defines PropertyMappingBase, which pairs a compiled getter with a setter, a designation text and
 * a key taken from the getter expression. ExchangePropertiesMapping fixes that pairing to bool
 * properties of ExchangePropertiesElement.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Home;
using Daldalio.Adaxes.Web.ManageDirectory;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    [ConfigurationElementProvider(Key)]
    public class EditExchangePropertiesConfigurationElementProvider : OperationConfigurationElementProvider
    {
        public const string Key = "EditExchangePropertiesOperationProvider";

        public EditExchangePropertiesConfigurationElementProvider(string providerData, IHttpContext context)
            : base(providerData, context)
        {
        }

        public override string ProviderKey
        {
            get { return Key; }
        }

        protected override string OperationName
        {
            get { return "exchangeTasks"; }
        }

        protected override ConfigurationElement GetElementForDirectoryObjectOperation(DirectoryObjectAdditionalOperationInfo operationInfo)
        {
            if (operationInfo == null)
            {
                throw new ArgumentNullException("operationInfo");
            }

            var parameters = operationInfo.ConfigurationParameters as ExchangeTaskOperationParametersElement;

            // Returns null when the parameters are not an ExchangeTaskOperationParametersElement,
            // since the as cast yields null.
            return parameters == null ? null : parameters.ExchangeProperties;
        }

        protected override ConfigurationElement GetElementForGridViewOperation(DirectoryGridViewOperationElement operationElement)
        {
            if (operationElement == null)
            {
                throw new ArgumentNullException("operationElement");
            }

            var parameters = operationElement.Parameters as ExchangeTaskOperationParametersElement;
            return parameters == null ? null : parameters.ExchangeProperties;
        }

        protected override ConfigurationElement GetElementForHomeAction(HomeAction homeAction)
        {     
            if (homeAction == null)
            {
                throw new ArgumentNullException("homeAction");
            }

            // Throws InvalidCastException for any home action other than
            // ModifyExchangePropertiesHomeAction.
            var modifyAction = (ModifyExchangePropertiesHomeAction)homeAction;
            return modifyAction.ExchangePropertiesConfigurationElement;
        }
    }

    public class PropertyMappingBase<TBag, TValue>
    {
        private readonly Func<TBag, TValue> getter;
        private readonly Action<TBag, TValue> setter;

        /// <summary>
        /// Only getterInit is checked; a null setterInit is accepted and fails only when Set is
        /// called.
        /// </summary>
        public PropertyMappingBase(System.Linq.Expressions.Expression<Func<TBag, TValue>> getterInit, Action<TBag, TValue> setterInit, string designationInit)
        {
            if (getterInit == null)
            {
                throw new ArgumentNullException("getterInit");
            }

            // Compiled once here so that each Get runs a delegate instead of the expression tree.
            getter = getterInit.Compile();
            setter = setterInit;

            Designation = designationInit;

            Key = GetKey(getterInit);
        }

        public string Designation { get; private set; }

        public string Key { get; private set; }

        private static string GetKey(System.Linq.Expressions.LambdaExpression getter)
        {
            // For a getter p => p.Mailbox.Enabled the body prints as p.Mailbox.Enabled, which
            // splits into p, Mailbox and Enabled; joining from index 1 drops the parameter name
            // and gives Mailbox.Enabled. A body with no dot yields an empty key.
            var key = getter.Body.ToString();

            var keyParts = key.Split('.');
            var adjustedKey = String.Join(".", keyParts, 1, keyParts.Length - 1);

            return adjustedKey;
        }

        public TValue Get(TBag src)
        {
            var value = getter(src);
            return value;
        }

        public void Set(TBag dst, TValue value)
        {
            setter(dst, value);
        }
    }

    /// <summary>
    /// Binds the mapping to bool values on ExchangePropertiesElement and adds no behaviour of its
    /// own.
    /// </summary>
    public sealed class ExchangePropertiesMapping : PropertyMappingBase<ExchangePropertiesElement, bool>
    {
        public ExchangePropertiesMapping(System.Linq.Expressions.Expression<Func<ExchangePropertiesElement, bool>> getter, Action<ExchangePropertiesElement, bool> setter, string designation)
            : base(getter, setter, designation)
        {
        }
    }
}
