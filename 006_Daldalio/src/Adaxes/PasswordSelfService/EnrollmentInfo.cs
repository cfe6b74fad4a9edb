/*
 * Holds a user's enrolled security questions with answer hashes, plus the facts policy checks
 * need: shortest answer length, whether any answer appears inside its question, case sensitivity
 * and enrollment time. Create builds it from raw question and answer pairs, while ToXml and
 * CreateFromXml round-trip it through EnrollmentInfoDocument, a serializable mirror with one
 * AnsweredQuestionElement per question. Questions are keyed ignoring case, so a question differing
 * from an earlier one only by case is dropped both when creating and when loading XML. Enrollment
 * time is written to XML as UTC and turned back into local time on load.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PasswordSelfService
{
    class EnrollmentInfo
    {
        /// <summary>
        /// Keyed by question text, ignoring case.
        /// </summary>
        readonly AnsweredQuestionCollection answeredQuestions;
        int minAnswerLength;
        bool isAnswerPartOfQuestion;
        bool answersAreCaseSensitive;

        DateTime whenEnrolled;



        /// <summary>
        /// Used when loading from XML; ToEnrollmentInfo adds the questions afterwards.
        /// </summary>
        internal EnrollmentInfo(int minAnswerLength, bool isAnswerPartOfQuestion, bool answersAreCaseSensitive, DateTime whenEnrolled)
            : this()
        {
            this.minAnswerLength = minAnswerLength;
            this.isAnswerPartOfQuestion = isAnswerPartOfQuestion;
            this.answersAreCaseSensitive = answersAreCaseSensitive;

            this.whenEnrolled = whenEnrolled;
        }



        /// <summary>
        /// Creates the empty question collection; the fields are set by Create or by the other
        /// constructor.
        /// </summary>
        private EnrollmentInfo()
        {
            answeredQuestions = new AnsweredQuestionCollection();
        }



        #region Public Members

        public bool AnswersAreCaseSensitive
        {
            get { return answersAreCaseSensitive; }
        }



        public KeyedCollection<string, PssAnsweredQuestion> AnsweredQuestions
        {
            get { return answeredQuestions; }
        }



        public bool IsAnswerPartOfQuestion
        {
            get { return isAnswerPartOfQuestion; }
        }



        public int MinAnswerLength
        {
            get { return minAnswerLength; }
        }



        public DateTime WhenEnrolled
        {
            get { return whenEnrolled; }
        }



        public int CalculateNumberQuestionsToVerify(PasswordSelfServicePolicy enrollmentPolicy)
        {
            // Returns the smaller of the policy count and the enrolled count: a policy of 3 with 2
            // enrolled questions gives 2, so verification never asks for more questions than
            // exist.
            if (enrollmentPolicy.QuestionsAndAnswersInfo.NumberQuestionsToVerify < answeredQuestions.Count)
            {
                return enrollmentPolicy.QuestionsAndAnswersInfo.NumberQuestionsToVerify;
            }
            else
            {
                return answeredQuestions.Count;
            }
        }



        public static EnrollmentInfo Create(IAdmPasswordSelfServiceQuestionWithAnswer[] questions, bool answersAreCaseSensitive)
        {
            EnrollmentInfo enrollmentInfo = new EnrollmentInfo();

            // Null until the first accepted answer, so the first answer length always becomes the
            // starting minimum.
            int? minAnswerLength = null;

            StringComparison stringComparison;
            // The case setting only affects the answer-inside-question check; question keys ignore
            // case regardless.
            if (answersAreCaseSensitive)
            {
                stringComparison = StringComparison.Ordinal;
            }
            else
            {
                stringComparison = StringComparison.OrdinalIgnoreCase;
            }

            foreach (var question in questions)
            {
                // Incomplete entries are skipped and do not count toward the minimum length.
                if (question == null || question.Question == null || question.Answer == null)
                {
                    continue;
                }

                // For a repeated question text, compared ignoring case, the first answer is kept.
                if (enrollmentInfo.AnsweredQuestions.Contains(question.Question))
                {
                    continue;
                }

                // Tracks the shortest answer: answers of 5, 3 and 8 characters give 3.
                if (minAnswerLength == null || minAnswerLength.Value > question.Answer.Length)
                {
                    minAnswerLength = question.Answer.Length;
                }

                // A single answer found inside its question sets the flag for the whole
                // enrollment; an empty answer also sets it, because IndexOf of an empty string
                // returns 0.
                if (question.Question.IndexOf(question.Answer, stringComparison) >= 0)
                {
                    enrollmentInfo.isAnswerPartOfQuestion = true;
                }

                var answeredQuestion = new PssAnsweredQuestion(question.Question, question.Answer, answersAreCaseSensitive);
                enrollmentInfo.AnsweredQuestions.Add(answeredQuestion);
            }

            // With no usable questions the minimum length is 0.
            if (minAnswerLength == null)
            {
                minAnswerLength = 0;
            }

            enrollmentInfo.minAnswerLength = minAnswerLength.Value;
            enrollmentInfo.answersAreCaseSensitive = answersAreCaseSensitive;

            // Stamped in local time; the XML form stores it as UTC.
            enrollmentInfo.whenEnrolled = DateTime.Now;

            return enrollmentInfo;
        }



        public static EnrollmentInfo CreateFromXml(string xmlDocument)
        {
            // Bytes are produced without a byte order mark, and a null XmlResolver keeps the
            // reader from resolving any external resources referenced by the document.
            using (MemoryStream stream = new MemoryStream(new UTF8Encoding(false).GetBytes(xmlDocument)))
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { XmlResolver = null }))
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(EnrollmentInfoDocument));
                EnrollmentInfoDocument doc = (EnrollmentInfoDocument)deserializer.Deserialize(reader);

                EnrollmentInfo enrollmentInfo = doc.ToEnrollmentInfo();
                return enrollmentInfo;
            }
        }



        public string ToXml()
        {
            // Encoding without byte order mark, so the returned string does not start with a BOM
            // character.
            UTF8Encoding encoding = new UTF8Encoding(false);

            using (MemoryStream stream = new MemoryStream())
            {
                // The writer is disposed before the stream is read so all buffered output has
                // reached the stream.
                using (XmlTextWriter writer = new XmlTextWriter(stream, encoding))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(EnrollmentInfoDocument));

                    var doc = new EnrollmentInfoDocument(this);

                    serializer.Serialize(writer, doc);
                }

                return encoding.GetString(stream.ToArray());
            }
        }
        #endregion



        sealed class AnsweredQuestionCollection
            : KeyedCollection<string, PssAnsweredQuestion>
        {
            /// <summary>
            /// Case-insensitive keys: "Pet?" and "pet?" count as the same question.
            /// </summary>
            public AnsweredQuestionCollection()
                : base(StringComparer.OrdinalIgnoreCase)
            {
            }



            protected override string GetKeyForItem(PssAnsweredQuestion item)
            {
                // KeyedCollection calls this when an item is added, so a null item fails here with
                // ArgumentNullException.
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                return item.Question;
            }
        }
    }



    /// <summary>
    /// Serializable mirror of EnrollmentInfo; the public parameterless constructor and settable
    /// properties let XmlSerializer create and fill it, and answers travel only as hashes.
    /// </summary>
    [XmlRoot("enrollmentInfo", Namespace = "http://daldalio.com/adaxes", DataType = "EnrollmentInfo")]
    public class EnrollmentInfoDocument
    {
        public EnrollmentInfoDocument()
        {
        }



        internal EnrollmentInfoDocument(EnrollmentInfo prototype)
        {
            // Sized from the collection count and filled in the collection's enumeration order.
            answeredQuestions = new AnsweredQuestionElement[prototype.AnsweredQuestions.Count];

            int i = 0;
            foreach (var answeredQuestion in prototype.AnsweredQuestions)
            {
                answeredQuestions[i] = new AnsweredQuestionElement(answeredQuestion);
                ++i;
            }

            minAnswerLength = prototype.MinAnswerLength;
            isAnswerPartOfQuestion = prototype.IsAnswerPartOfQuestion;

            answersAreCaseSensitive = prototype.AnswersAreCaseSensitive;

            // Stored as UTC so the saved value does not depend on the server's time zone;
            // ToEnrollmentInfo converts it back to local time.
            whenEnrolled = prototype.WhenEnrolled.ToUniversalTime();
        }



        #region XML Schema Elements

        private AnsweredQuestionElement[] answeredQuestions;

        [XmlElement("answeredQuestion", Namespace = "http://daldalio.com/adaxes")]
        public AnsweredQuestionElement[] AnsweredQuestions
        {
            get { return answeredQuestions; }
            set { answeredQuestions = value; }
        }

        #endregion



        #region XML Schema Attributes

        private int minAnswerLength;
        private bool isAnswerPartOfQuestion;
        private bool answersAreCaseSensitive;

        private DateTime whenEnrolled;

        [XmlAttribute("minAnswerLength")]
        public int MinAnswerLength
        {
            get { return minAnswerLength; }
            set { minAnswerLength = value; }
        }



        [XmlAttribute("isAnswerPartOfQuestion")]
        public bool IsAnswerPartOfQuestion
        {
            get { return isAnswerPartOfQuestion; }
            set { isAnswerPartOfQuestion = value; }
        }



        [XmlAttribute("answersAreCaseSensitive")]
        public bool AnswersAreCaseSensitive
        {
            get { return answersAreCaseSensitive; }
            set { answersAreCaseSensitive = value; }
        }



        [XmlAttribute("whenEnrolled")]
        public DateTime WhenEnrolled
        {
            get { return whenEnrolled; }
            set { whenEnrolled = value; }
        }

        #endregion



        internal EnrollmentInfo ToEnrollmentInfo()
        {
            EnrollmentInfo enrollmentInfo = new EnrollmentInfo(
                minAnswerLength,
                isAnswerPartOfQuestion,
                answersAreCaseSensitive,
                whenEnrolled.ToLocalTime());

            // The null check lets a document without a question array load as an enrollment with
            // no questions.
            if (answeredQuestions != null)
            {
                foreach (var answeredQuestion in answeredQuestions)
                {
                    // Duplicates in stored XML, compared ignoring case, are skipped, since
                    // KeyedCollection.Add throws on a repeated key.
                    if (!enrollmentInfo.AnsweredQuestions.Contains(answeredQuestion.Question))
                    {
                        enrollmentInfo.AnsweredQuestions.Add(answeredQuestion.ToAnsweredQuestion());
                    }
                }
            }

            return enrollmentInfo;
        }



        /// <summary>
        /// One question with its two answer hashes; the element holds no plain answer.
        /// </summary>
        public class AnsweredQuestionElement
        {
            public AnsweredQuestionElement()
            {
            }



            internal AnsweredQuestionElement(PssAnsweredQuestion prototype)
            {
                question = prototype.Question;
                answerHashCode = prototype.AnswerHashCode;
                answerSecureHashCode = prototype.AnswerSecureHashCode;
            }



            #region XML Schema Attributes

            private string question;
            private int answerHashCode;
            private string answerSecureHashCode;



            [XmlAttribute("question")]
            public string Question
            {
                get { return question; }
                set { question = value; }
            }



            [XmlAttribute("answerHashCode")]
            public int AnswerHashCode
            {
                get { return answerHashCode; }
                set { answerHashCode = value; }
            }



            [XmlAttribute("answerSecureHashCode")]
            public string AnswerSecureHashCode
            {
                get { return answerSecureHashCode; }
                set { answerSecureHashCode = value; }
            }

            #endregion



            internal PssAnsweredQuestion ToAnsweredQuestion()
            {
                // Rebuilds the question through the PssAnsweredQuestion constructor that takes
                // stored hashes instead of an answer.
                return new PssAnsweredQuestion(question, answerHashCode, answerSecureHashCode);
            }
        }
    }
}
