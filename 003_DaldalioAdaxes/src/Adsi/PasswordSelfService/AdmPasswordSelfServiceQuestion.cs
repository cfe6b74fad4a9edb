/*
 * Represents one security question and whether answering it is required. It can be created empty
 * through COM, copied from any implementation of the question interface, or built from a text and
 * a flag.
 */
using System;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.PasswordSelfService
{
	[Guid("61ECC9BD-8386-488A-A539-1FE8F60DA71C"), ComVisible(true), ProgId("Adaxes.AdmPasswordSelfServiceQuestion")]
	[Serializable]
	public class AdmPasswordSelfServiceQuestion : IAdmPasswordSelfServiceQuestion
	{
		private string question;
		private bool required;

		/// <summary>
		/// Leaves the question text null and required false until the properties are set.
		/// </summary>
		public AdmPasswordSelfServiceQuestion()
		{ }

		/// <summary>
		/// Copies both values from the prototype into a new object. A null prototype throws before
		/// anything is copied.
		/// </summary>
		public AdmPasswordSelfServiceQuestion(IAdmPasswordSelfServiceQuestion prototype)
		{
			if (prototype == null)
			{
				throw new ArgumentNullException("prototype");
			}
			this.question = prototype.Question;
			this.required = prototype.Required;
		}

		public AdmPasswordSelfServiceQuestion(string question, bool required)
		{
			this.question = question;
			this.required = required;
		}

		public string Question
		{
			get
			{
				return this.question;
			}
			set
			{
				this.question = value;
			}
		}

		public bool Required
		{
			get
			{
				return this.required;
			}
			set
			{
				this.required = value;
			}
		}
	}
}
