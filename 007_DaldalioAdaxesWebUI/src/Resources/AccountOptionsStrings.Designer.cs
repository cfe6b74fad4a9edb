namespace Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "10.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AccountOptionsStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AccountOptionsStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.AccountOptionsStrings", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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
        ///   Ищет локализованную строку, похожую на Учетная запись отключена.
        /// </summary>
        internal static string AccountDisabled {
            get {
                return ResourceManager.GetString("AccountDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись заблокирована.
        /// </summary>
        internal static string AccountLockedOut {
            get {
                return ResourceManager.GetString("AccountLockedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно делегировать учетную запись.
        /// </summary>
        internal static string AccountSensitive {
            get {
                return ResourceManager.GetString("AccountSensitive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможно делегирование учетной записи только указанных служб.
        /// </summary>
        internal static string AccountTrustedAuthDelegation {
            get {
                return ResourceManager.GetString("AccountTrustedAuthDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на К данной учетной записи возможно делегирование.
        /// </summary>
        internal static string AccountTrustedForDelegation {
            get {
                return ResourceManager.GetString("AccountTrustedForDelegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись компьютера с запрещенной к репликации сменой пароля.
        /// </summary>
        internal static string ComputerAccountForRodc {
            get {
                return ResourceManager.GetString("ComputerAccountForRodc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не делегировать учетную запись.
        /// </summary>
        internal static string DoNotIncludedPacToKerberosTicket {
            get {
                return ResourceManager.GetString("DoNotIncludedPacToKerberosTicket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Требуется домашняя папка.
        /// </summary>
        internal static string HomeDirectoryRequired {
            get {
                return ResourceManager.GetString("HomeDirectoryRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись межрегионального объединения.
        /// </summary>
        internal static string InterdomainTrustAccount {
            get {
                return ResourceManager.GetString("InterdomainTrustAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнение сценария входа в систему.
        /// </summary>
        internal static string LogonScriptIsExecuted {
            get {
                return ResourceManager.GetString("LogonScriptIsExecuted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Часть учетной записи входа.
        /// </summary>
        internal static string MnsLogonAccount {
            get {
                return ResourceManager.GetString("MnsLogonAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль не обязательно.
        /// </summary>
        internal static string NoPasswordRequired {
            get {
                return ResourceManager.GetString("NoPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обычная учетная запись.
        /// </summary>
        internal static string NormalAccount {
            get {
                return ResourceManager.GetString("NormalAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предварительная проверка подлинности не требуется.
        /// </summary>
        internal static string NotRequireKerboresPreauth {
            get {
                return ResourceManager.GetString("NotRequireKerboresPreauth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Срок действия пароля истек.
        /// </summary>
        internal static string PasswordHasExpired {
            get {
                return ResourceManager.GetString("PasswordHasExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Срок действия пароля не ограничен.
        /// </summary>
        internal static string PasswordNeverExpired {
            get {
                return ResourceManager.GetString("PasswordNeverExpired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись сервера.
        /// </summary>
        internal static string ServerTrustAccount {
            get {
                return ResourceManager.GetString("ServerTrustAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для входа смарт-карта пользователя обязательна.
        /// </summary>
        internal static string SmartCardRequiredForLogon {
            get {
                return ResourceManager.GetString("SmartCardRequiredForLogon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хранение пароля с использованием обратимого шифрования.
        /// </summary>
        internal static string StorePasswordReversible {
            get {
                return ResourceManager.GetString("StorePasswordReversible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дублированная учетная запись.
        /// </summary>
        internal static string TmpDuplicatedAccount {
            get {
                return ResourceManager.GetString("TmpDuplicatedAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать шифрование DES для этой учетной записи.
        /// </summary>
        internal static string UseDESForAccount {
            get {
                return ResourceManager.GetString("UseDESForAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пользователь не может сменить пароль.
        /// </summary>
        internal static string UserCanNotChangePassword {
            get {
                return ResourceManager.GetString("UserCanNotChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учетная запись рабочей станции.
        /// </summary>
        internal static string WorkstationTrustAccount {
            get {
                return ResourceManager.GetString("WorkstationTrustAccount", resourceCulture);
            }
        }
    }
}
