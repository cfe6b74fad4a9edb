/*
 * Holds the security question and answer policy: how many questions must be answered and how many
 * are checked, how many questions users may define, length limits, and answer rules, plus a
 * collection of predefined questions. Every setting is fixed at construction except the question
 * collection, which callers fill in afterwards. Questions are keyed by their text using ordinal
 * comparison that ignores case, so two questions that differ only in case count as duplicates.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.PasswordSelfService
{
	internal class QuestionsAndAnswersInfo
	{
		#region Fields

		/// <summary>
		/// Defines a key collection, which uses
		/// ordinal case-insensitive comparison.
		/// </summary>
		private class QuestionKeyedCollection : KeyedCollection<string, PssQuestion>
		{
			public QuestionKeyedCollection()
				: base(StringComparer.OrdinalIgnoreCase)
			{
			}

			/// <summary>
			/// A null item throws. Adding a question whose text matches an existing one, ignoring
			/// case, makes the base collection throw ArgumentException.
			/// </summary>
			protected override string GetKeyForItem(PssQuestion item)
			{
				if(item == null)
					throw new ArgumentNullException("item");
				return item.Question;
			}
		}

		private readonly int numberQuestionsToAnswer;
		private readonly int numberQuestionsToVerify;
		private readonly KeyedCollection<string, PssQuestion> questions;
		private readonly int numberUserQuestions;
		private readonly int userQuestionMinLength;
		/// <summary>
		/// Nullable and stored as given; this class applies no default when it is null.
		/// </summary>
		private readonly int? answerMinLength;
		private readonly bool identicalAnswersAllowed;
		private readonly bool answersAreCaseSensitive;
		private readonly bool answerCannotBePartOfQuestion;

		#endregion


		public QuestionsAndAnswersInfo(
			int numberQuestionsToAnswer,
			int numberQuestionsToVerify,
			int numberUserQuestions,
			int userQuestionMinLength,
			int? answerMinLength,
			bool identicalAnswersAllowed,
			bool answersAreCaseSensitive,
			bool answerCannotBePartOfQuestion)
		{
			this.questions = new QuestionKeyedCollection();

			this.numberQuestionsToAnswer = numberQuestionsToAnswer;
			this.numberQuestionsToVerify = numberQuestionsToVerify;
			this.numberUserQuestions = numberUserQuestions;
			this.userQuestionMinLength = userQuestionMinLength;
			this.answerMinLength = answerMinLength;
			this.identicalAnswersAllowed = identicalAnswersAllowed;
			this.answersAreCaseSensitive = answersAreCaseSensitive;
			this.answerCannotBePartOfQuestion = answerCannotBePartOfQuestion;
		}


		#region Properties

		public int NumberQuestionsToAnswer
		{
			get
			{
				return numberQuestionsToAnswer;
			}
		}

		public int NumberQuestionsToVerify
		{
			get
			{
				// A verify count that is zero, negative or above the answer count falls back to
				// the answer count. For example, with 3 to answer: verify 5 gives 3, verify 0
				// gives 3, and verify 2 gives 2.
				if(numberQuestionsToVerify <= 0 || numberQuestionsToVerify > numberQuestionsToAnswer)
					return numberQuestionsToAnswer;

				return numberQuestionsToVerify;
			}
		}

		/// <summary>
		/// Returns the live collection, so callers add questions through it; the readonly field
		/// only fixes the reference.
		/// </summary>
		public KeyedCollection<string, PssQuestion> Questions
		{
			get
			{
				return questions;
			}
		}

		public int NumberUserQuestions
		{
			get
			{
				return numberUserQuestions;
			}
		}

		public int UserQuestionMinLength
		{
			get
			{
				return userQuestionMinLength;
			}
		}

		public int? AnswerMinLength
		{
			get
			{
				return answerMinLength;
			}
		}

		public bool IdenticalAnswersAllowed
		{
			get
			{
				return identicalAnswersAllowed;
			}
		}

		public bool AnswersAreCaseSensitive
		{
			get
			{
				return answersAreCaseSensitive;
			}
		}

		public bool AnswerCannotBePartOfQuestion
		{
			get
			{
				return answerCannotBePartOfQuestion;
			}
		}

		#endregion
	}
}
