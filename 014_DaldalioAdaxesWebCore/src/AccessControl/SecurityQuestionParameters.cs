/*
 * Immutable pair of a user's security answer and its answer template, with value equality over
 * both strings.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	using System;

	public class SecurityQuestionParameters
	{
		private string securityUserAnswer;
		private string securityAnswerTemplate;

		public SecurityQuestionParameters(string securityUserAnswer, string securityAnswerTemplate)
		{
			this.securityUserAnswer = securityUserAnswer;
			this.securityAnswerTemplate = securityAnswerTemplate;
		}

		#region Object.Equals and GetHashCode implementation

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			SecurityQuestionParameters other = obj as SecurityQuestionParameters;

			if (other == null)
			{
				return false;
			}

			// Both strings are compared ordinally, so case matters, and two nulls count as equal.
			if (!StringComparer.Ordinal.Equals(this.securityUserAnswer, other.securityUserAnswer))
			{
				return false;
			}

			if (!StringComparer.Ordinal.Equals(this.securityAnswerTemplate, other.securityAnswerTemplate))
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Each non-null field is mixed in as hash * 397 xor its own hash, so with both
				// fields null the result is the seed 1317185181. Null fields are skipped, so ("x",
				// null) and (null, "x") share a hash without being equal.
				int hash = 1317185181;

				if (this.securityUserAnswer != null)
				{
					hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(this.securityUserAnswer);
				}

				if (this.securityAnswerTemplate != null)
				{
					hash = (hash * 397) ^ StringComparer.Ordinal.GetHashCode(this.securityAnswerTemplate);
				}

				return hash;
			}
		}

		#endregion

		public string SecurityUserAnswer
		{
			get { return this.securityUserAnswer; }
		}

		public string SecurityAnswerTemplate
		{
			get { return this.securityAnswerTemplate; }
		}
	}
}
