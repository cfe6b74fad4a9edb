/*
 * Wraps one StateBag so code holding only this object can read and write typed values and arrays
 * by name. Each method forwards to the same-named extension method on the wrapped bag.
 */
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    public class ViewStateAccessor
    {
        private readonly StateBag viewState;

        public ViewStateAccessor(StateBag viewState)
        {
            this.viewState = viewState;
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            return viewState.GetValue(name, defaultValue);
        }

        public void SetValue<T>(string name, T value)
        {
            viewState.SetValue(name, value);
        }

        public T[] GetArrayValue<T>(string name)
        {
            return viewState.GetArrayValue<T>(name);
        }

        public void SetArrayValue<T>(string name, T[] value)
        {
            viewState.SetArrayValue(name, value);
        }
    }
}
