namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;

    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

    /// <summary>
    /// Represents a Password Security question with an answer.
    /// </summary>
    [Guid("9C1F4C3A-B5C3-48A9-AFC9-D4F443FC1E12")]
    [ComVisible(true)]
    [ProgId("Adaxes.AdmPasswordSelfServiceQuestionWithAnswer")]
    [Serializable]
    public class AdmPasswordSelfServiceQuestionWithAnswer : IAdmPasswordSelfServiceQuestionWithAnswer
    {
        /// <summary>
        /// Plain data holder: no checks are made, so either field may be null or empty.
        /// </summary>
        private string question;
        private string answer;

        /// <summary>
        /// Creates a new instance of AdmPasswordSelfServiceQuestionWithAnswer.
        /// </summary>
        public AdmPasswordSelfServiceQuestionWithAnswer() { }
        /// <summary>
        /// Creates a new instance of AdmPasswordSelfServiceQuestionWithAnswer.
        /// </summary>
        /// <param name="question">Question text.</param>
        /// <param name="answer">Answer to the question.</param>
        public AdmPasswordSelfServiceQuestionWithAnswer(string question, string answer)
        {
            this.question = question;
            this.answer = answer;
        }

        /// <summary>
        /// Gets/sets the text of the question.
        /// </summary>
        public string Question 
        {
          // Returns the text as stored, with no trimming or validation.
          get { return question; }
          set { question = value; }
        }

        /// <summary>
        /// Gets/sets the answer to the question.
        /// </summary>
        public string Answer 
        {
          // The answer is stored and returned as given; no case folding or hashing happens here.
          get { return answer; }
          set { answer = value; }
        }

    }
}
