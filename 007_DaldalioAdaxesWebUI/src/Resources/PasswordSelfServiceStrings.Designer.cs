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
    internal class PasswordSelfServiceStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PasswordSelfServiceStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.PasswordSelfServiceStrings", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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
        ///   Ищет локализованную строку, похожую на &lt;b&gt;Примечание.&lt;/b&gt; Ответ &quot;{0}&quot; является частью Вашего вопроса. Для обеспечения большей безопасности рекомендуем сменить вопрос.
        /// </summary>
        internal static string AnswerCannotPartQuestion {
            get {
                return ResourceManager.GetString("AnswerCannotPartQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ответ:.
        /// </summary>
        internal static string AnswerColon {
            get {
                return ResourceManager.GetString("AnswerColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы неверно указали ответ.
        /// </summary>
        internal static string AnswerMismatch {
            get {
                return ResourceManager.GetString("AnswerMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ответ указан неверно. Пожалуйста, введите ответ еще раз.
        /// </summary>
        internal static string AnswerMismatchDescription {
            get {
                return ResourceManager.GetString("AnswerMismatchDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ответ должен содержать не менее {0} символов.
        /// </summary>
        internal static string AnswerTooShortDescription {
            get {
                return ResourceManager.GetString("AnswerTooShortDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтвердите:.
        /// </summary>
        internal static string ConfirmColon {
            get {
                return ResourceManager.GetString("ConfirmColon", resourceCulture);
            }
        }
        
        internal static string EmailAddressFormTitle {
            get {
                return ResourceManager.GetString("EmailAddressFormTitle", resourceCulture);
            }
        }
        
        internal static string EnrollPageTitle {
            get {
                return ResourceManager.GetString("EnrollPageTitle", resourceCulture);
            }
        }
        
        internal static string HideAnswer {
            get {
                return ResourceManager.GetString("HideAnswer", resourceCulture);
            }
        }
        
        internal static string IdentialAnswersNotAllowed {
            get {
                return ResourceManager.GetString("IdentialAnswersNotAllowed", resourceCulture);
            }
        }
        
        internal static string IdenticalQuestionsAreNotAllowed {
            get {
                return ResourceManager.GetString("IdenticalQuestionsAreNotAllowed", resourceCulture);
            }
        }
        
        internal static string InvalidAnswer {
            get {
                return ResourceManager.GetString("InvalidAnswer", resourceCulture);
            }
        }
        
        internal static string InvalidQuestion {
            get {
                return ResourceManager.GetString("InvalidQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное имя пользователя.
        /// </summary>
        internal static string InvalidUserName {
            get {
                return ResourceManager.GetString("InvalidUserName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный текст не является именем пользователя. Введите имя пользователя, например {0}.
        /// </summary>
        internal static string InvalidUserNameDescription {
            get {
                return ResourceManager.GetString("InvalidUserNameDescription", resourceCulture);
            }
        }
        
        internal static string PasswordSelfService {
            get {
                return ResourceManager.GetString("PasswordSelfService", resourceCulture);
            }
        }
        
        internal static string PssResetPasswordEnrolled {
            get {
                return ResourceManager.GetString("PssResetPasswordEnrolled", resourceCulture);
            }
        }
        
        internal static string PssResetPasswordUnlockAccount {
            get {
                return ResourceManager.GetString("PssResetPasswordUnlockAccount", resourceCulture);
            }
        }
        
        internal static string PssResetPasswordUnlockAccountEnrolled {
            get {
                return ResourceManager.GetString("PssResetPasswordUnlockAccountEnrolled", resourceCulture);
            }
        }
        
        internal static string PssUnlockAccount {
            get {
                return ResourceManager.GetString("PssUnlockAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопрос:.
        /// </summary>
        internal static string QuestionColon {
            get {
                return ResourceManager.GetString("QuestionColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопрос должен содержать не менее {0} символов.
        /// </summary>
        internal static string QuestionMinLengthDescription {
            get {
                return ResourceManager.GetString("QuestionMinLengthDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопрос {0} :.
        /// </summary>
        internal static string QuestionNumberTemplate {
            get {
                return ResourceManager.GetString("QuestionNumberTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выслать повторно.
        /// </summary>
        internal static string Resend {
            get {
                return ResourceManager.GetString("Resend", resourceCulture);
            }
        }
        
        internal static string SelfPasswordResetTitle {
            get {
                return ResourceManager.GetString("SelfPasswordResetTitle", resourceCulture);
            }
        }
        
        internal static string SelfPasswordResetWizardDescription {
            get {
                return ResourceManager.GetString("SelfPasswordResetWizardDescription", resourceCulture);
            }
        }
        
        internal static string SelfPasswordResetWizardShortDescription {
            get {
                return ResourceManager.GetString("SelfPasswordResetWizardShortDescription", resourceCulture);
            }
        }
        
        internal static string ShowAnswer {
            get {
                return ResourceManager.GetString("ShowAnswer", resourceCulture);
            }
        }
        
        internal static string ShowAnswerTitle {
            get {
                return ResourceManager.GetString("ShowAnswerTitle", resourceCulture);
            }
        }
        
        internal static string SpecifyAnswer {
            get {
                return ResourceManager.GetString("SpecifyAnswer", resourceCulture);
            }
        }
        
        internal static string SpecifyAnswerDescription {
            get {
                return ResourceManager.GetString("SpecifyAnswerDescription", resourceCulture);
            }
        }
        
        internal static string SpecifyMobileDlgText {
            get {
                return ResourceManager.GetString("SpecifyMobileDlgText", resourceCulture);
            }
        }
        
        internal static string SpecifyMobileDlgTitle {
            get {
                return ResourceManager.GetString("SpecifyMobileDlgTitle", resourceCulture);
            }
        }
        
        internal static string SpecifyQuestion {
            get {
                return ResourceManager.GetString("SpecifyQuestion", resourceCulture);
            }
        }
        
        internal static string SpecifyQuestionDescription {
            get {
                return ResourceManager.GetString("SpecifyQuestionDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя пользователя:.
        /// </summary>
        internal static string UserNameColon {
            get {
                return ResourceManager.GetString("UserNameColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на john.smith.
        /// </summary>
        internal static string UserNameExample {
            get {
                return ResourceManager.GetString("UserNameExample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное имя пользователя или E-mail.
        /// </summary>
        internal static string UsernameRValError {
            get {
                return ResourceManager.GetString("UsernameRValError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный текст не является именем пользователя или E-mail. Введите имя пользователя или E-mail, например {0}.
        /// </summary>
        internal static string UsernameRValErrorDescription {
            get {
                return ResourceManager.GetString("UsernameRValErrorDescription", resourceCulture);
            }
        }
        
        internal static string VerificationCode {
            get {
                return ResourceManager.GetString("VerificationCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный код верификации.
        /// </summary>
        internal static string VerificationCodeRValError {
            get {
                return ResourceManager.GetString("VerificationCodeRValError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанный пароль не является кодом верификации. Введите правильный код верификации.
        /// </summary>
        internal static string VerificationCodeRValErrorDescription {
            get {
                return ResourceManager.GetString("VerificationCodeRValErrorDescription", resourceCulture);
            }
        }
    }
}
