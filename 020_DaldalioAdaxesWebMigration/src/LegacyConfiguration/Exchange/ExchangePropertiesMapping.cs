/*
 * Binds a boolean property of ExchangePropertiesElement to a setter and a designation, handing all
 * three unchanged to PropertyMappingBase; the getter arrives as an expression tree, while the
 * setter is a plain delegate.
 */
using System;
using System.Linq.Expressions;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    public sealed class ExchangePropertiesMapping : PropertyMappingBase<ExchangePropertiesElement, bool>
    {
        public ExchangePropertiesMapping(Expression<Func<ExchangePropertiesElement, bool>> getter, Action<ExchangePropertiesElement, bool> setter, string designation)
            : base(getter, setter, designation)
        { }
    }
}
