/*
 * Typed get and set helpers for ASP.NET StateBag entries, with array versions that copy on the way
 * in and out.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.UI.Common
{
    internal static class StateBagExtender
    {
        /// <summary>
        /// A missing entry returns defaultValue; a stored value of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public static T GetValue<T>(this StateBag stateBag, string name, T defaultValue)
        {
            Object value = stateBag[name];
            return (value == null) ? defaultValue : (T)value;
        }

        public static void SetValue<T>(this StateBag stateBag, string name, T value)
        {
            stateBag[name] = value;
        }

        /// <summary>
        /// A missing entry gives an empty array; callers get a copy, so changing it does not change
        /// the stored array.
        /// </summary>
        public static T[] GetArrayValue<T>(this StateBag stateBag, string name)
        {
            T[] arr = stateBag.GetValue<T[]>(name, new T[0]);
            T[] result = new T[arr.Length];

            arr.CopyTo(result, 0);

            return result;
        }

        /// <summary>
        /// Null removes the value; otherwise a copy is stored, so later edits to the caller's array
        /// are not saved.
        /// </summary>
        public static void SetArrayValue<T>(this StateBag stateBag, string name, T[] value)
        {
            if (value == null)
                stateBag[name] = null;
            else
            {
                T[] arr = new T[value.Length];
                value.CopyTo(arr, 0);

                stateBag.SetValue(name, arr);
            }
        }
    } 
}
