/*
 * Pairs a compiled getter and a setter over a bag type with a display designation and a dotted key
 * taken from the getter expression. Get and Set only invoke those delegates.
 */
using System;
using System.Linq.Expressions;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    public class PropertyMappingBase<TBag, TValue>
    {
        private readonly Func<TBag, TValue> getter;
        private readonly Action<TBag, TValue> setter;

        public PropertyMappingBase(
            Expression<Func<TBag, TValue>> getterInit,
            Action<TBag, TValue> setterInit,
            string designationInit
        )
        {
            if (getterInit == null)
            {
                throw new ArgumentNullException("getterInit");
            }

            getter = getterInit.Compile();
            setter = setterInit;
            Designation = designationInit;
            Key = GetKey(getterInit);
        }

        public string Designation { get; private set; }
        public string Key { get; private set; }

        private static string GetKey(LambdaExpression getter)
        {
            // The body's text is split on dots and its first segment, the lambda parameter, is
            // dropped, so b => b.Mode.Value yields "Mode.Value". A body that is the bare parameter
            // yields an empty key.
            var parts = getter.Body.ToString().Split('.');
            return string.Join(".", parts, 1, parts.Length - 1);
        }

        public TValue Get(TBag src)
        {
            return getter(src);
        }

        public void Set(TBag dst, TValue value)
        {
            setter(dst, value);
        }
    }
}
