/*
 * Gives a question list an XML shape for XmlSerializer. The prototype constructor copies each
 * question's text and required flag out of a question collection by index. ToAdmQuestions turns a
 * deserialized array back into a fresh question collection. Each question becomes a question
 * element with a required attribute and a nested question element for its text, all in one
 * namespace.
 */
using System;

using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    [XmlRoot("questions", Namespace = "http://daldalio.com/lorverio")]
    [XmlType("PasswordSelfServiceQuestions", Namespace = "http://daldalio.com/lorverio")]
    public class PasswordSelfServiceQuestionDocument
    {
        /// <summary>
        /// Null when built by the parameterless constructor and not filled by deserialization;
        /// ToAdmQuestions treats null as no questions.
        /// </summary>
        PasswordSelfServiceQuestionDocument.PasswordSelfServiceQuestion[] questions;

        public PasswordSelfServiceQuestionDocument() { }

        public PasswordSelfServiceQuestionDocument(IAdmPasswordSelfServiceQuestionCollection prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            // The array length is the prototype's Count; slots 0 to Count-1 are filled from
            // GetItem in order.
            questions = new PasswordSelfServiceQuestion[prototype.Count];
            for (int questionIndex = 0; questionIndex < prototype.Count; ++questionIndex)
            {
                questions[questionIndex] = new PasswordSelfServiceQuestion(prototype.GetItem(questionIndex));
            }
        }

        [XmlElement("question", Namespace = "http://daldalio.com/lorverio")]
        public PasswordSelfServiceQuestionDocument.PasswordSelfServiceQuestion[] Questions
        {
            get { return questions; }
            set { questions = value; }
        }

        public AdmPasswordSelfServiceQuestionCollection ToAdmQuestions()
        {
            AdmPasswordSelfServiceQuestionCollection result = new AdmPasswordSelfServiceQuestionCollection();
            // A null array yields an empty collection instead of throwing.
            if (questions != null)
            {
                foreach (PasswordSelfServiceQuestion question in questions)
                {
                    result.Add(question.ToAdmQuestion());
                }
            }

            return result;
        }

        public class PasswordSelfServiceQuestion
        {
            private string question;
            private bool required;

            public PasswordSelfServiceQuestion() { }

            public PasswordSelfServiceQuestion(IAdmPasswordSelfServiceQuestion prototype)
            {
                if (prototype == null)
                {
                    throw new ArgumentNullException("prototype");
                }

                question = prototype.Question;
                required = prototype.Required;
            }

            [XmlElement("question", Namespace = "http://daldalio.com/lorverio")]
            public string Question
            {
                get { return question; }
                set { question = value; }
            }

            /// <summary>
            /// Written as an attribute on the question element; when the attribute is absent, the
            /// field keeps its default of false.
            /// </summary>
            [XmlAttribute("required")]
            public bool Required
            {
                get { return required; }
                set { required = value; }
            }

            /// <summary>
            /// Builds a new question object with the same text and flag, so later edits to either
            /// side do not affect the other.
            /// </summary>
            public AdmPasswordSelfServiceQuestion ToAdmQuestion()
            {
                return new AdmPasswordSelfServiceQuestion { Question = this.question, Required = this.required };
            }
        }
    }
}
