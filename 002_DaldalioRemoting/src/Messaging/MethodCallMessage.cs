using System;
using System.Reflection;
using Daldalio.Remoting.Resources;

namespace Daldalio.Remoting.Messaging {
    /// <summary>
    /// Сообщение вызова метода.
    /// </summary>
    [Serializable]
    public sealed class MethodCallMessage : Message {
        /// <summary>
        /// Метод.
        /// </summary>
        [NonSerialized]
        private MethodInfo methodInfo;

        /// <summary>
        /// Объект.
        /// </summary>
        public object Object { get; set; }

        /// <summary>
        /// Имя метода.
        /// </summary>
        public string MethodName { get; set; }

        /// <summary>
        /// Тип объекта.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Параметры метода.
        /// </summary>
        public MethodCallParameter[] Parameters { get; set; }

        /// <summary>
        /// Получить информацию о методе с проверками.
        /// </summary>
        /// <returns>Информация о методе.</returns>
        public MethodInfo GetMethodInfoSafe() {
            // The result is cached in a non-serialized field, so the checks run once per instance
            // and again after deserialization.
            if (methodInfo == null) {
                // Lookup is done on the declared interface, not on the object, so only members of
                // a public interface can be reached.
                if (!Type.IsPublic || !Type.IsInterface) {
                    throw new RemotingException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorNotPublicInterfaceTemplate, Type.AssemblyQualifiedName)
                        );
                }
                Type[] paramTypes = GetParametersTypes();
                // The overload is chosen by the exact parameter types carried in the message.
                MethodInfo mi = Type.GetMethod(MethodName, paramTypes);
                if (mi == null) {
                    throw new RemotingException(
                        string.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorMethodNotFoundTemplate, MethodName, Type.FullName)
                        );
                }
                if (!IsMethodPublic(mi)) {
                    throw new RemotingException(Strings.ErrorCallNonPublicOrStaticMethod);
                }
                methodInfo = mi;
            }
            return methodInfo;
        }

        /// <summary>
        /// Получить значения параметров метода.
        /// </summary>
        /// <returns>Значения параметров.</returns>
        public object[] GetParamValues() {
            if (Parameters == null || Parameters.Length == 0) {
                // Empty arrays instead of null let Invoke and GetMethod take a zero-length list.
                return Array.Empty<object>();
            }

            object[] res = new object[Parameters.Length];
            for (int i = 0; i < Parameters.Length; i++) {
                // Values keep the order of Parameters, matching the types used for the method
                // lookup.
                res[i] = Parameters[i].Value;
            }

            return res;
        }

        /// <summary>
        /// Получить типы всех параметров.
        /// </summary>
        /// <returns>Типы параметров.</returns>
        private Type[] GetParametersTypes() {
            if (Parameters == null || Parameters.Length == 0) {
                return Array.Empty<Type>();
            }

            Type[] res = new Type[Parameters.Length];
            for (int i = 0; i < Parameters.Length; i++) {
                res[i] = Parameters[i].ParameterType;
            }

            return res;
        }

        /// <summary>
        /// Проверка на открытость метода и используемых типов в нем.
        /// </summary>
        /// <param name="mi">Информация о методе.</param>
        /// <returns>True если доступен метод.</returns>
        private static bool IsMethodPublic(MethodInfo mi) {
            // Only public instance methods may be called.
            if (!mi.IsPublic || mi.IsStatic) {
                return false;
            }

            if (!mi.IsGenericMethod) {
                return true;
            }

            // A generic method is also refused if any generic argument is not visible outside its
            // assembly.
            Type[] genArgs = mi.GetGenericArguments();
            foreach (Type a in genArgs) {
                if (!a.IsVisible) {
                    return false;
                }
            }

            return true;
        }
    }
}
