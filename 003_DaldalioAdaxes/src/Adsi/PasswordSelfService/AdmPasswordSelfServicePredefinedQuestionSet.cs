/*
 * Represents a named set of predefined security questions split into default and non-default
 * lists, with a flag marking whether the set is the default one. The lists are taken as given by
 * the constructor, and each GetQuestions call returns a new array.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	[Serializable]
	public class AdmPasswordSelfServicePredefinedQuestionSet : IAdmPasswordSelfServicePredefinedQuestionSet
	{
		private string name;
		private bool isDefault;
		private string[] defaultQuestions;
		private string[] nonDefaultQuestions;

		internal AdmPasswordSelfServicePredefinedQuestionSet(string name, bool isDefault,
			string[] defaultQuestions, string[] nonDefaultQuestions)
		{
			this.name = name;
			this.isDefault = isDefault;
			this.defaultQuestions = defaultQuestions;
			this.nonDefaultQuestions = nonDefaultQuestions;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		/// <summary>
		/// Both lists must be non-null. With defaultOnly, the result is a copy of the default list.
		/// Otherwise, default questions come first, followed by non-default ones. For example, 2
		/// default and 3 non-default questions give 5 entries, with the defaults at indexes 0–1 and
		/// the rest at 2–4.
		/// </summary>
		public string[] GetQuestions(bool defaultOnly)
		{
			string[] questions;
			if (defaultOnly)
			{
				questions = (string[])defaultQuestions.Clone();
			}
			else
			{
				questions = new string[defaultQuestions.Length + nonDefaultQuestions.Length];
				defaultQuestions.CopyTo(questions, 0);
				nonDefaultQuestions.CopyTo(questions, defaultQuestions.Length);
			}
            return questions;
		}
	}
}
