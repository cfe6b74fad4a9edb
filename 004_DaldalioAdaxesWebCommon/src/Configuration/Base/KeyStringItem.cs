/*
 * Pairs a key string with a value string, both fixed at construction and marked for runtime
 * serialization. Neither is checked, so a null or empty key is stored as given.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class KeyStringItem
    {
        private readonly string key;
        private readonly string value;

        public KeyStringItem(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public string Key
        {
            get
            {
                return key;
            }
        }

        public string Value
        {
            get
            {
                return value;
            }
        }
    }
}
