using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Provides context used when resolving value references.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "We do nothing more than disposing of nested disposable objects.")]
	public class ResolveValueReferenceContext
	{
		#region Private Variables

		/// <summary>
		/// Instance of <see cref="IPropertyValueFormatter"/>.
		/// </summary>
		private IPropertyValueFormatter valueFormatter;

		/// <summary>
		/// Instance of class <see cref="IPropertyAliasResolver"/>
		/// </summary>
		private IPropertyAliasResolver aliasResolver;

		/// <summary>
		/// Instance of class <see cref="IPropertyValueRetriever"/>
		/// </summary>
		private IPropertyValueRetriever valueRetriever;

		/// <summary>
		/// Instance of class <see cref="IPropertySyntaxDetector"/>
		/// </summary>
		private IPropertySyntaxDetector syntaxDetector;

		/// <summary>
		/// Value of the "objectClass" attribute.
		/// </summary>
		private string objectClass;

		/// <summary>
		/// Instance of <see cref="DirectoryTypes"/>
		/// </summary>
		private DirectoryTypes directoryTypes;

		/// <summary>
		/// Instances of <see cref="IGeneratedValueModifier"/>.
		/// </summary>
		private Dictionary<string, IGeneratedValueModifier> valueModifiers;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ResolveValueReferenceContext"/> class with
		/// the specified arguments.
		/// </summary>
		/// <param name="aliasResolver">Instance of <see cref="IPropertyAliasResolver"/>. Cannot be <see langword="null"/>.</param>
		/// <param name="valueRetriever">Instance of <see cref="IPropertyValueRetriever"/>. Cannot be <see langword="null"/>.</param>
		/// <param name="syntaxDetector">Instance of <see cref="IPropertySyntaxDetector"/>. Cannot be <see langword="null"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="aliasResolver"/>, <paramref name="valueRetriever"/> or
		/// <paramref name="syntaxDetector"/> is <see langword="null"/>.
		/// </exception>
		public ResolveValueReferenceContext(IPropertyAliasResolver aliasResolver, IPropertyValueRetriever valueRetriever, IPropertySyntaxDetector syntaxDetector)
		{
			// These checks are performed only in the public constructor. A derived class that uses
			// the protected constructor has to call Init itself.
			ExceptionHelper.ThrowIfNull(aliasResolver, "aliasResolver");
			ExceptionHelper.ThrowIfNull(valueRetriever, "valueRetriever");
			ExceptionHelper.ThrowIfNull(syntaxDetector, "syntaxDetector");

			this.Init(aliasResolver, valueRetriever, syntaxDetector);
		}

		/// <summary>
		/// Used from derived classes.
		/// </summary>
		protected ResolveValueReferenceContext()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the instance of <see cref="IPropertyAliasResolver"/>, with the help of which property
		/// aliases can be resolved.
		/// </summary>
		public IPropertyAliasResolver AliasResolver
		{
			get { return this.aliasResolver; }
		}

		/// <summary>
		/// Gets the instance of <see cref="IPropertyValueRetriever"/>, with the help of which directory
		/// property values can be retrieved.
		/// </summary>
		public IPropertyValueRetriever ValueRetriever
		{
			get { return this.valueRetriever; }
		}

		/// <summary>
		/// Gets the instance of <see cref="IPropertySyntaxDetector"/>, with the help of which directory
		/// property syntax can be detected.
		/// </summary>
		public IPropertySyntaxDetector SyntaxDetector
		{
			get { return this.syntaxDetector; }
		}

		/// <summary>
		/// Gets or sets the instance of <see cref="IPropertyValueFormatter"/> or if it is not specified returns the default instance of the <see cref="PropertyValueFormatter"/>.
		/// </summary>
		public IPropertyValueFormatter ValueFormatter
		{
			// If no formatter is set, or it is set back to null, the shared default formatter is
			// used.
			get { return this.valueFormatter ?? PropertyValueFormatter.Default; }
			set { this.valueFormatter = value; }
		}

		/// <summary>
		/// Gets or sets the string representation of the "objectClass" attribute value.
		/// </summary>
		public string ObjectClass
		{
			get { return this.objectClass; }
			set { this.objectClass = value; }
		}

		/// <summary>
		/// Gets or sets the Directory Type.
		/// </summary>
		public DirectoryTypes DirectoryTypes
		{
			get { return this.directoryTypes; }
			set { this.directoryTypes = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Registers a custom value modifier for a specific directory property.
		/// </summary>
		/// <param name="property">Property name that the modifier should apply to. Neither
		/// <see langword="case"/> nor <see langword="null"/> nor empty.</param>
		/// <param name="modifier">A modifier that will alter the values of the property.</param>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="property"/> if <see langword="null"/> or empty or
		/// <paramref name="modifier"/> is <see langword="null"/>.
		/// </exception>
		public void RegisterValueModifier(string property, IGeneratedValueModifier modifier)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");
			ExceptionHelper.ThrowIfNull(modifier, "modifier");

			if (this.valueModifiers == null)
			{
				// The dictionary is created lazily and ignores case, matching the case-insensitive
				// names used in GetValueModifier.
				this.valueModifiers = new Dictionary<string, IGeneratedValueModifier>(StringComparer.OrdinalIgnoreCase);
			}
			// Uses Add, so registering a second modifier for the same property, in any letter
			// case, throws. Unregister the existing one first.
			this.valueModifiers.Add(property, modifier);
		}

		/// <summary>
		/// Removes a custom generated property value modifier from the context.
		/// </summary>
		/// <param name="property">Property name that the modifier should apply to. Cannot be empty.</param>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="property"/> is <see langword="null"/> or empty.
		/// </exception>
		public void UnregisterValueModifier(string property)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");

			if (this.valueModifiers != null)
			{
				this.valueModifiers.Remove(property);
			}
		}

		/// <summary>
		/// Gets the instance of <see cref="IGeneratedValueModifier"/> for the specified property.
		/// </summary>
		/// <param name="property">Name of the property to look for the modifier. Cannot be empty.</param>
		/// <returns>An instance of <see cref="IGeneratedValueModifier"/>.</returns>
		/// <exception cref="ArgumentNullException">
		/// If <paramref name="property"/> is <see langword="null"/> or empty.
		/// </exception>
		public IGeneratedValueModifier GetValueModifier(string property)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(property, "property");

			IGeneratedValueModifier modifier;
			// A registered modifier takes precedence over all of the built-in defaults below.
			if (this.valueModifiers != null && this.valueModifiers.TryGetValue(property, out modifier))
			{
				return modifier;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(property, "userPrincipalName"))
			{
				// A new default modifier is created on every call. The directory type and object
				// class are read at call time, so they must be set before values are created.
				return new UpnGeneratedValueModifier(this.directoryTypes, null, null);
			}
		  
			if (StringComparer.OrdinalIgnoreCase.Equals(property, "mailNickname"))
			{
				return new MailNicknameGeneratedValueModifier(this.directoryTypes, this.objectClass);
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(property, "sAMAccountName"))
			{
				return new SamAccountNameGeneratedValueModifier(this.objectClass);
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(@"displayName", property)
				|| StringComparer.OrdinalIgnoreCase.Equals(@"cn", property)
				|| StringComparer.OrdinalIgnoreCase.Equals(@"ou", property))
			{
				return new TrimSpacesGeneratedValueModifier();
			}
			// Properties that have no registered or built-in modifier are left unmodified.
			return null;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Gives a derived class a chance to initialize dependant instance variables properly before
		/// the instance of the class gets fully initialized.
		/// </summary>
		/// <param name="aliasResolverArg">The instance of the <see cref="IPropertyAliasResolver"/>.</param>
		/// <param name="valueRetrieverArg">Instance of the <see cref="IPropertyValueRetriever"/>.</param>
		/// <param name="syntaxDetectorArg">Instance of the <see cref="IPropertySyntaxDetector"/>.</param>
		protected void Init(IPropertyAliasResolver aliasResolverArg, IPropertyValueRetriever valueRetrieverArg, IPropertySyntaxDetector syntaxDetectorArg)
		{
			this.aliasResolver = aliasResolverArg;
			this.valueRetriever = valueRetrieverArg;
			this.syntaxDetector = syntaxDetectorArg;
		}

		#endregion
	}
}
