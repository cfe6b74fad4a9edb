using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// A value of the userParameters property: its Terminal Services text settings (profile path,
	/// home directory, working directory, initial program) may hold value references, which are
	/// resolved one by one; the other settings are kept as they are.
	/// </summary>
	public class UserParametersPropertyValueWithValueReferences : PropertyValueWithValueReferences
	{
		#region Class Members

		private readonly UserParamsValue userParameters;

		private readonly ValueReferenceExpression profilePath;

		private readonly ValueReferenceExpression homeDirectory;

		private readonly ValueReferenceExpression workDirectory;

		private readonly ValueReferenceExpression initialProgram;

		/// <summary>
		/// Reads the userParameters value in its directory form.
		/// </summary>
		public UserParametersPropertyValueWithValueReferences(object propertyValue, string property, ResolveValueReferenceContext context)
			: base(property, context)
		{
			if (propertyValue == null)
			{
				throw new ArgumentNullException("propertyValue");
			}

			this.userParameters = UserParamsValue.CreateFromLdapValue(propertyValue);

			this.profilePath = CreateExpression(this.userParameters.ProfilePath);
			this.homeDirectory = CreateExpression(this.userParameters.HomeDirectory);
			this.workDirectory = CreateExpression(this.userParameters.WorkDirectory);
			this.initialProgram = CreateExpression(this.userParameters.InitialProgram);
		}

		#endregion

		#region PropertyValueWithValueReferences members

		public override string ToString()
		{
			return this.userParameters.ToLdapValue();
		}

		public override ReadOnlyCollection<ValueReference> FindAllValueReferences()
		{
			var references = new List<ValueReference>();
			foreach (ValueReferenceExpression expression in GetExpressions())
			{
				references.AddRange(expression.FindAllValueReferences());
			}

			return references.AsReadOnly();
		}

		/// <summary>
		/// Returns the directory form of the value with each text setting replaced by its resolved
		/// text; a setting that resolves to null is left empty.
		/// </summary>
		public override object GetValue(IValueReferenceExpressionResolver expressionResolver)
		{
			if (expressionResolver == null)
			{
				throw new ArgumentNullException("expressionResolver");
			}

			string ldapValue = this.userParameters.ToLdapValue();
			UserParamsValue result = UserParamsValue.CreateFromLdapValue(ldapValue);

			if (this.profilePath != null)
			{
				result.ProfilePath = expressionResolver.ResolveExpression(this.profilePath);
			}

			if (this.homeDirectory != null)
			{
				result.HomeDirectory = expressionResolver.ResolveExpression(this.homeDirectory);
			}

			if (this.workDirectory != null)
			{
				result.WorkDirectory = expressionResolver.ResolveExpression(this.workDirectory);
			}

			if (this.initialProgram != null)
			{
				result.InitialProgram = expressionResolver.ResolveExpression(this.initialProgram);
			}

			object value = result.ToLdapValue();
			if (this.ValueModifier != null)
			{
				value = this.ValueModifier.Modify(value);
			}

			return value;
		}

		#endregion

		#region Methods

		private ValueReferenceExpression CreateExpression(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}

			var expression = new ValueReferenceExpression(text);
			this.AddExpressionInvalidValueReferences(expression);
			return expression;
		}

		private IEnumerable<ValueReferenceExpression> GetExpressions()
		{
			foreach (ValueReferenceExpression expression in new[] { this.profilePath, this.homeDirectory, this.workDirectory, this.initialProgram })
			{
				if (expression != null)
				{
					yield return expression;
				}
			}
		}

		#endregion
	}
}
