namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// Represents an ordered collection of questions.
    /// <seealso cref="AdmPasswordSelfServiceQuestion">AdmPasswordSelfServiceQuestion</seealso>
    /// </summary>
    [Guid("61705071-C03A-4C5A-AB60-19EA69A85F1A")]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmPasswordSelfServiceQuestionCollection")]
    [Serializable]
    public sealed class AdmPasswordSelfServiceQuestionCollection : IAdmPasswordSelfServiceQuestionCollection,
        IEnumerable, ISerializable
    {
        private const string questionsKey = "questions";
        private const string readonlyKey = "readonly";

        private IList<IAdmPasswordSelfServiceQuestion> questions = new List<IAdmPasswordSelfServiceQuestion>();

        public AdmPasswordSelfServiceQuestionCollection()
        {
        }
        /// <summary>
        /// Rebuilds the collection from the array and read-only flag written by GetObjectData, so a
        /// collection that was read-only before serialization stays read-only afterwards.
        /// </summary>
        private AdmPasswordSelfServiceQuestionCollection(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // A null info is rejected above; the array is read back under the same key
            // GetObjectData writes.
            IAdmPasswordSelfServiceQuestion[] questionArray = (IAdmPasswordSelfServiceQuestion[])info.GetValue(questionsKey, typeof(IAdmPasswordSelfServiceQuestion[]));
            bool isReadonly = info.GetBoolean(readonlyKey);
            // Choosing the wrapper here keeps the read-only state across serialization; a plain
            // List would silently make a frozen collection editable.
            if (isReadonly)
            {
                questions = new ReadOnlyCollection<IAdmPasswordSelfServiceQuestion>(questionArray);
            }
            else
            {
                questions = new List<IAdmPasswordSelfServiceQuestion>(questionArray);
            }
        }
        #region IEnumerable Members
        /// <summary>
        /// Gets an IEnumerator that you can use to enumerate the questions.
        /// </summary>
        /// <returns>An IEnumerator that you can use to enumerate the questions.</returns>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the live list, so changing the collection during enumeration makes the
            // enumerator throw on its next step.
            return questions.GetEnumerator();
        }

        #endregion

        #region IAdmPasswordSelfServiceQuestionCollection Members

        /// <summary>
        /// Gets the number of questions in the collection.
        /// </summary>
        /// <value>The number of questions in the collection.</value>
        public int Count
        {
            get { return questions.Count; }
        }

        /// <summary>
        /// Adds a question to the collection.
        /// </summary>
        /// <param name="questionArg">The question to add.</param>
        /// <exception cref="ArgumentNullException">Thrown when questionArg parameter is null.</exception>
        public void Add(IAdmPasswordSelfServiceQuestion questionArg)
        {
            // Nulls are rejected so every stored entry can be serialized and read without null
            // checks.
            if (questionArg == null)
            {
                throw new ArgumentNullException("questionArg");
            }

            // Duplicates are allowed; adding the same question twice stores it twice. Throws
            // NotSupportedException once MakeReadonly has run.
            questions.Add(questionArg);
        }

        /// <summary>
        /// Removes all questions from the collection.
        /// </summary>
        public void Clear()
        {
            questions.Clear();
        }

        /// <summary>
        /// Gets a question from the specified position in the collection.
        /// </summary>
        /// <param name="indexArg">A zero-based index of the question to get.</param>
        /// <returns>The question found at the specified position in the collection.</returns>
        public IAdmPasswordSelfServiceQuestion GetItem(int indexArg)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the underlying
            // list.
            return questions[indexArg];
        }

        /// <summary>
        /// Inserts a question to the specified position of the collection.
        /// </summary>
        /// <param name="questionArg">The question to insert.</param>
        /// <param name="indexArg">A zero-based index at which to insert question.</param>
        /// <exception cref="ArgumentNullException">Thrown when questionArg parameter is null.</exception>
        public void Insert(IAdmPasswordSelfServiceQuestion questionArg, int indexArg)
        {
            if (questionArg == null)
            {
                throw new ArgumentNullException("questionArg");
            }

            // indexArg may equal Count, which appends; order matters because the XML document
            // keeps list order.
            questions.Insert(indexArg, questionArg);
        }

        /// <summary>
        /// Removes the first occurrence of a specific question from the collection.
        /// </summary>
        /// <param name="questionArg">The question to remove.</param>
        /// <exception cref="ArgumentNullException">Thrown when questionArg parameter is null.</exception>
        public void Remove(IAdmPasswordSelfServiceQuestion questionArg)
        {
            if (questionArg == null)
            {
                throw new ArgumentNullException("questionArg");
            }

            // Removes only the first matching entry; an absent question is ignored without error.
            questions.Remove(questionArg);
        }

        /// <summary>
        /// Removes the question at the specified index from the collection.
        /// </summary>
        /// <param name="indexArg">A zero-based index of the question to remove.</param>
        public void RemoveAt(int indexArg)
        {
            questions.RemoveAt(indexArg);
        }

        #region Serialization/Deserialization

        /// <summary>
        /// Loads a collection from an XML document.
        /// </summary>
        /// <param name="xmlDocumentArg">The XML document with questions specified.</param>
        public void LoadFromXml(string xmlDocumentArg)
        {
            // The whole current list is replaced, not merged, and only after parsing succeeds, so
            // a malformed document leaves the existing questions and the read-only state
            // untouched.
            ExceptionHelper.ThrowIfNullOrEmpty(xmlDocumentArg, "xmlDocument");

            // The string is turned into UTF-8 bytes so XmlReader can read it from a stream with a
            // matching encoding.
            byte[] data = Encoding.UTF8.GetBytes(xmlDocumentArg);
            XmlSerializer serializer = new XmlSerializer(typeof(PasswordSelfServiceQuestionDocument));

            PasswordSelfServiceQuestionDocument document;
            using (MemoryStream stream = new MemoryStream(data))
            using (XmlReader reader = XmlReader.Create(stream))
            {
                document = (PasswordSelfServiceQuestionDocument)serializer.Deserialize(reader);
            }

            // The new list is always writable, even if the collection had been made read-only
            // before.
            questions = new List<IAdmPasswordSelfServiceQuestion>(document.ToAdmQuestions().questions);
        }

        /// <summary>
        /// Saves the current questions as an XML document.
        /// </summary>
        /// <returns>An XML document of password security questions.</returns>
        public string SaveToXml()
        {
            // Builds the document through the constructor that copies each question's text and
            // Required flag.
            XmlSerializer serializer = new XmlSerializer(typeof(PasswordSelfServiceQuestionDocument));

            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                // ensure stream will not have UTF8 BOM, otherwise this data fails to be deserialized on client
                // (Error in XML document (1, 1). Data at the root level is invalid. Line 1, position 1)
                settings.Encoding = new UTF8Encoding(false); 
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    serializer.Serialize(writer, new PasswordSelfServiceQuestionDocument(this));
                }
                // The bytes are decoded as UTF-8 to match the writer encoding; with no BOM
                // written, the returned string starts directly with the XML declaration.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
        #endregion

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes a copy of the questions as an array together with the read-only flag that the
        /// private constructor reads back.
        /// </summary>
        [SecurityCritical]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // The list is copied into an array so the serialized form does not depend on whether
            // it is a List or a ReadOnlyCollection.
            IAdmPasswordSelfServiceQuestion[] questionArray = new IAdmPasswordSelfServiceQuestion[questions.Count];
            questions.CopyTo(questionArray, 0);
            info.AddValue(questionsKey, questionArray);
            info.AddValue(readonlyKey, questions.IsReadOnly);
        }
        #endregion

        #region public (non-contract) members

        /// <summary>
        /// Makes this collection read only.
        /// </summary>
        public void MakeReadonly()
        {
            // Wraps the current list once; calling it again does nothing. Later Add, Insert,
            // Remove, Clear or LoadFromXml... only LoadFromXml replaces the list; the others throw
            // NotSupportedException.
            if (!questions.IsReadOnly)
                questions = new ReadOnlyCollection<IAdmPasswordSelfServiceQuestion>(questions);
        }

        #endregion
    }
}
