namespace Daldalio.Remoting.Resources {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daldalio.Remoting.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Only public, instance methods can be called remotely..
        /// </summary>
        internal static string ErrorCallNonPublicOrStaticMethod {
            get {
                return ResourceManager.GetString("ErrorCallNonPublicOrStaticMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connection was closed gracefully..
        /// </summary>
        internal static string ErrorConnectionWasClosed {
            get {
                return ResourceManager.GetString("ErrorConnectionWasClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The format of the binary value to deserialize is not supported..
        /// </summary>
        internal static string ErrorDataSetContainsUnsafeData {
            get {
                return ResourceManager.GetString("ErrorDataSetContainsUnsafeData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Deserializing an object of type {0} is not allowed..
        /// </summary>
        internal static string ErrorDeserializationNotAllowedTemplate {
            get {
                return ResourceManager.GetString("ErrorDeserializationNotAllowedTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на The format of the serialized delegate to deserialize is not supported. Type: {0}.
        /// </summary>
        internal static string ErrorDeserializeUnsafeDelegateTemplate {
            get {
                return ResourceManager.GetString("ErrorDeserializeUnsafeDelegateTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to get local IP address..
        /// </summary>
        internal static string ErrorGetLocalIpAddress {
            get {
                return ResourceManager.GetString("ErrorGetLocalIpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Request object contains invalid data. Expected MethodCallMessage type..
        /// </summary>
        internal static string ErrorInvalidRequestType {
            get {
                return ResourceManager.GetString("ErrorInvalidRequestType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Response object contains invalid data. Expected MethodCallResultMessage type..
        /// </summary>
        internal static string ErrorInvalidResponseType {
            get {
                return ResourceManager.GetString("ErrorInvalidResponseType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid type of parameter in method call. Client cannot use MarshalByRefObjectBase instances or marshal by-ref by default..
        /// </summary>
        internal static string ErrorMarshalByRefObjFromClient {
            get {
                return ResourceManager.GetString("ErrorMarshalByRefObjFromClient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to marshal an object of type &quot;{0}&quot;. The type must be an interface..
        /// </summary>
        internal static string ErrorMarshalObjTypeTemplate {
            get {
                return ResourceManager.GetString("ErrorMarshalObjTypeTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Method &quot;{0}&quot; does not exist in Type &quot;{1}&quot;..
        /// </summary>
        internal static string ErrorMethodNotFoundTemplate {
            get {
                return ResourceManager.GetString("ErrorMethodNotFoundTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid message: missing preamble..
        /// </summary>
        internal static string ErrorMissingPreamble {
            get {
                return ResourceManager.GetString("ErrorMissingPreamble", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not public interface - &quot;{0}&quot;. Only public interfaces can be used..
        /// </summary>
        internal static string ErrorNotPublicInterfaceTemplate {
            get {
                return ResourceManager.GetString("ErrorNotPublicInterfaceTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Message does not contain remoting info..
        /// </summary>
        internal static string ErrorNotRemotingInfoFound {
            get {
                return ResourceManager.GetString("ErrorNotRemotingInfoFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot process the request: object is not registered with Uri &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorObjectIsNotRegisteredTemplate {
            get {
                return ResourceManager.GetString("ErrorObjectIsNotRegisteredTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Param cannot be null or empty..
        /// </summary>
        internal static string ErrorParamStringCannotBeEmpty {
            get {
                return ResourceManager.GetString("ErrorParamStringCannotBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Property {0} cannot be set because current state is {1}..
        /// </summary>
        internal static string ErrorPropertyCannotBeSetBecauseStateTemplate {
            get {
                return ResourceManager.GetString("ErrorPropertyCannotBeSetBecauseStateTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid message: version of the protocol unknown..
        /// </summary>
        internal static string ErrorProtocolVersionUnknown {
            get {
                return ResourceManager.GetString("ErrorProtocolVersionUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Authentication with expected credentials failed to client &quot;{0}&quot;..
        /// </summary>
        internal static string ErrorServerAuthFailTemplate {
            get {
                return ResourceManager.GetString("ErrorServerAuthFailTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server is busy. Try again later..
        /// </summary>
        internal static string ErrorServerBusy {
            get {
                return ResourceManager.GetString("ErrorServerBusy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Attempt to read on closed stream..
        /// </summary>
        internal static string ErrorStreamIsClosed {
            get {
                return ResourceManager.GetString("ErrorStreamIsClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid URI scheme..
        /// </summary>
        internal static string InvalidUriScheme {
            get {
                return ResourceManager.GetString("InvalidUriScheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Operation timeout period expired..
        /// </summary>
        internal static string TimeoutPeriodExpired {
            get {
                return ResourceManager.GetString("TimeoutPeriodExpired", resourceCulture);
            }
        }
    }
}
