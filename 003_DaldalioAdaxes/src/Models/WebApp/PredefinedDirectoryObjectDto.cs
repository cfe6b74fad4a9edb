using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp
{
	/// <summary>
	/// In pair with <see cref="IAdmPredefinedObject"/>.
	/// </summary>
	public class PredefinedDirectoryObjectDto
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PredefinedDirectoryObjectDto"/> class.
		/// </summary>
		/// <param name="displayText"><inheritdoc cref="DisplayText"/></param>
		/// <param name="objectReference"><inheritdoc cref="ObjectReference"/></param>
		/// <param name="useByDefault"><inheritdoc cref="UseByDefault"/></param>
		[JsonConstructor]
		public PredefinedDirectoryObjectDto(string displayText, DirectoryObjectReferenceDto objectReference, bool useByDefault)
		{
			DisplayText = displayText;
			ObjectReference = objectReference;
			UseByDefault = useByDefault;
		}

		/// <summary>
		/// <inheritdoc cref="IAdmPredefinedObject.DisplayText"/>
		/// </summary>
		public string DisplayText { get; }

		/// <summary>
		/// <inheritdoc cref="IAdmPredefinedObject.ObjectReference"/>
		/// </summary>
		public DirectoryObjectReferenceDto ObjectReference { get; }

		/// <summary>
		/// <inheritdoc cref="IAdmPredefinedObject.UseByDefault"/>
		/// </summary>
		public bool UseByDefault { get; }

		/// <summary>
		/// Creates a new instance of the <see cref="PredefinedDirectoryObjectDto"/> class.
		/// </summary>
		/// <param name="admPredefineObject">The source COM object.</param>
		/// <param name="valueRefsAllowed">If value references are allowed in the current context.</param>
		/// <param name="context">Data context.</param>
		/// <returns>A new instance of the <see cref="PredefinedDirectoryObjectDto"/> class if owns object was retrieved successfully, otherwise null.</returns>
		public static PredefinedDirectoryObjectDto Create(IAdmPredefinedObject admPredefineObject, bool valueRefsAllowed, IAdmServiceContext context)
		{
			// A null source is a caller error, unlike a reference that fails to convert, which
			// yields null instead.
			if (admPredefineObject == null)
			{
				throw new ArgumentNullException(nameof(admPredefineObject));
			}
			// A null reference stays null in the DTO; only a reference that exists but cannot be
			// converted drops the whole entry.
			DirectoryObjectReferenceDto objectRefDto = null;
			if (admPredefineObject.ObjectReference != null)
			{
				objectRefDto = admPredefineObject.ObjectReference.ToDto(valueRefsAllowed);
				// Returning null instead of a partial DTO lets callers filter out entries whose
				// reference could not be turned into a DTO, as FromRawPredefinedObjects does.
				if (objectRefDto == null)
				{
					return null;
				}
			}
			// The context argument is accepted but not read here; the conversion depends only on
			// valueRefsAllowed.
			return new PredefinedDirectoryObjectDto(admPredefineObject.DisplayText, objectRefDto, admPredefineObject.UseByDefault);
		}
	}
}
