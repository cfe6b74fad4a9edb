/*
 * Serves as the deserialization target for an XML list of predefined question sets. Each set has a
 * name, an isDefault flag and questions whose text is the element content.
 * ToAdmPredefinedQuestionSets converts each set, in document order, into an
 * AdmPasswordSelfServicePredefinedQuestionSet. It splits each set's questions into those marked
 * isDefault and the rest, keeping their relative order.
 */
namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

    [XmlRoot("predefinedQuestionSets", Namespace = XmlNamespace)]
    public class PredefinedQuestionSetDocument
    {
        /// <summary>
        /// Used by the root and by every child element, so all of them must carry this namespace to
        /// be read.
        /// </summary>
        public const string XmlNamespace = "http://daldalio.com/2011/Adaxes/passwordSelfServiceQuestions";

        /// <summary>
        /// Stays null when the document has no questionSet elements.
        /// </summary>
        private PredefinedQuestionSet[] questionSets;

        [XmlElement(
            "questionSet", Namespace = XmlNamespace)]
        public PredefinedQuestionSet[] QuestionSets
        {
            get { return questionSets; }
            set { questionSets = value; }
        }

        /// <summary>
        /// Output position i holds the converted set from input position i.
        /// </summary>
        public IAdmPasswordSelfServicePredefinedQuestionSet[] ToAdmPredefinedQuestionSets()
        {
            // Returns an empty array instead of null, so callers need no null check.
            if (questionSets == null)
            {
                return new IAdmPasswordSelfServicePredefinedQuestionSet[0];
            }

            IAdmPasswordSelfServicePredefinedQuestionSet[] admQuestionSets =
                new IAdmPasswordSelfServicePredefinedQuestionSet[questionSets.Length];

            for (int questionSetIndex = 0; questionSetIndex < questionSets.Length; ++questionSetIndex)
            {
                admQuestionSets[questionSetIndex] = questionSets[questionSetIndex].ToPredefinedQuestionSet();
            }

            return admQuestionSets;
        }

        /// <summary>
        /// One questionSet element: name and isDefault come from attributes, and questions from
        /// child elements.
        /// </summary>
        public class PredefinedQuestionSet
        {
            private string name;
            private bool isDefault;
            private PredefinedQuestion[] questions;

            [XmlAttribute("name")]
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            [XmlAttribute("isDefault")]
            public bool IsDefault
            {
                get { return isDefault; }
                set { isDefault = value; }
            }

            [XmlElement(
                "question", Namespace = XmlNamespace)]
            public PredefinedQuestion[] Questions
            {
                get { return questions; }
                set { questions = value; }
            }

            /// <summary>
            /// Example: questions A (isDefault true), B and C (isDefault true) give default [A, C]
            /// and other [B]. A set with no question elements gives two empty arrays.
            /// </summary>
            public AdmPasswordSelfServicePredefinedQuestionSet ToPredefinedQuestionSet()
            {
                List<string> defaultQuestions = new List<string>();
                List<string> otherQuestions = new List<string>();

                if (questions != null)
                {
                    foreach (PredefinedQuestion question in questions)
                    {
                        if (question.IsDefault)
                        {
                            defaultQuestions.Add(question.Question);
                        }
                        else
                        {
                            otherQuestions.Add(question.Question);
                        }
                    }
                }

                return new AdmPasswordSelfServicePredefinedQuestionSet(
                    name, this.isDefault,
                    defaultQuestions.ToArray(), otherQuestions.ToArray());
            }
        }

        /// <summary>
        /// One question element, with an isDefault attribute and its text as element content.
        /// </summary>
        public class PredefinedQuestion
        {
            private bool isDefault;
            private string question;

            [XmlAttribute("isDefault")]
            public bool IsDefault
            {
                get { return isDefault; }
                set { isDefault = value; }
            }

            /// <summary>
            /// XmlText maps the element's inner text, not a child element, to Question.
            /// </summary>
            [XmlText]
            public string Question
            {
                get { return question; }
                set { question = value; }
            }
        }
    }
}
