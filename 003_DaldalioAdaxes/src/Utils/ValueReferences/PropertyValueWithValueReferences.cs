using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements a directory's property value that contains Adaxes value references. Defines
	/// API for working with the value, particularly for converting the value to its string form
	/// or getting information about invalid value references.
	/// </summary>
	public abstract class PropertyValueWithValueReferences
	{
		#region Class Members

		/// <summary>
		/// Syntax of the directory's property the replacement corresponds to.
		/// </summary>
		private readonly Syntax syntax;

		/// <summary>
		/// Contains names of the invalid adaxes value references found in the directory's
		/// property value.
		/// </summary>
		private readonly List<string> invalidValueReferences = new List<string>();

		/// <summary>
		/// Instance of <see cref="IGeneratedValueModifier"/> that allows to alter property value.
		/// </summary>
		private readonly IGeneratedValueModifier valueModifier;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyValueWithValueReferences"/> class
		/// with the specified property and context.
		/// </summary>
		/// <param name="property">Corresponding property the replacement was found in. Cannot be empty.</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="property"/> is <see langword="null"/> or empty. The
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		protected PropertyValueWithValueReferences(string property, ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(context, "context");
				
			// The syntax and the modifier are fixed when the object is constructed. Changing the
			// context's modifiers or object class afterwards does not affect an existing instance.
			this.syntax = context.SyntaxDetector.DetectSyntax(property);

			this.valueModifier = context.GetValueModifier(property);
		}

		/// <summary>
		/// Converts the directory's property value to its string representation.
		/// </summary>
		/// <returns>The string representation of the value.</returns>
		public abstract override string ToString();

		/// <summary>
		/// Finds all Value References in the directory's property value.
		/// </summary>
		/// <returns>A collection of Value References found in the property value.</returns>
		public abstract ReadOnlyCollection<ValueReference> FindAllValueReferences();

		/// <summary>
		/// Resolves and returns the directory's property value.
		/// </summary>
		/// <param name="expressionResolver"><see cref="IValueReferenceExpressionResolver"/>  object used to resolve all value references in a value reference expression.</param>
		/// <returns>Resolved Value References with all invalid ones removed.</returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="expressionResolver"/> is <see langword="null"/>.
		/// </exception>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Validatation is in derived classes.")]
		public abstract object GetValue(IValueReferenceExpressionResolver expressionResolver);
		#endregion

		/// <summary>
		/// Gets the name of the invalid Value Reference aliases (usually, this refers to the object
		/// property that has this Value Reference).
		/// </summary>
		public ReadOnlyCollection<string> InvalidValueReferences
		{
			// Returns a read-only wrapper around the live list, so later additions become visible
			// through a view that was obtained earlier.
			get { return this.invalidValueReferences.AsReadOnly(); }
		}
		
		#region Methods

		/// <summary>
		/// Adds an <see cref="ValueReferenceExpression"/> invalid expressions to the
		/// <see cref="PropertyValueWithValueReferences"/>.
		/// </summary>
		/// <param name="expression"><see cref="ValueReferenceExpression"/> to add invalid expressions from.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="expression"/> is <see langword="null"/>.
		/// </exception>
		protected void AddExpressionInvalidValueReferences(ValueReferenceExpression expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			// References are appended and never deduplicated. Calling this twice with the same
			// expression lists each reference twice.
			this.invalidValueReferences.AddRange(expression.InvalidReferences);
		}

		/// <summary>
		/// Gets <see cref="Data.Syntax"/> of the directory's property the
		/// <see cref="PropertyValueWithValueReferences"/> corresponds to.
		/// </summary>
		public Syntax Syntax
		{
			get { return this.syntax; }
		}

		/// <summary>
		/// Gets the <see cref="IGeneratedValueModifier"/> for the corresponding property.
		/// </summary>
		protected IGeneratedValueModifier ValueModifier
		{
			get { return this.valueModifier; }
		}

		#endregion
	}
}
