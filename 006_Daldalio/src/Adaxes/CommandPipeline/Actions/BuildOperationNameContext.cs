/*
 * Resolves, once at construction, the display name of the object an operation acts on, and keeps
 * it together with the target object, the flag-decoded name format and a formatter for later name
 * building. The name comes from a caller-supplied name if one is given. Otherwise a specific
 * format takes it from the target object, and a general format uses a generic placeholder. The
 * nested builder applies the same rule on demand, with a general name that subclasses can
 * override. The context owns the formatter it creates and releases it in Dispose, after which
 * Formatter returns null.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.CommandPipeline.Actions
{
	/// <summary>
	/// This context is used for building an object display name and operation name.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class implements IDisposable interface. Don't forget to call Dispose to avoid leaks
	/// on this class' instances.
	/// </para>
	/// </remarks>
	internal class BuildOperationNameContext : IDisposable
	{
		#region Nested Types

		/// <summary>
		/// Builds display names of objects and other items.
		/// </summary>
		protected class ObjectNameBuilder
		{
			/// <summary>
			/// The flag decides what a specific format does without a target object: throw
			/// ArgumentException when true, or yield a null name when false.
			/// </summary>
			public ObjectNameBuilder(bool objectNameIsRequiredForSpecificNames)
			{
				this.objectNameIsRequiredForSpecificNames = objectNameIsRequiredForSpecificNames;
			}

			#region Properties

			protected virtual string GeneralObjectName
			{
				get { return Strings.GeneralObjectName; }
			}

			#endregion

			#region Methods

			/// <summary>
			/// Builds the name on each call, using the same rule as the context constructor, with
			/// formatter options that request a non-XML-specific form (false).
			/// </summary>
			public virtual string BuildObjectName(IAdmTop targetObject,
				OperationNameFormatter formatter,
				ActionNameFormatWrapper formatWrapper)
			{
				if (formatWrapper.IsSpecific)
				{
					if (targetObject != null)
					{
						ObjectNameFormattingOptions options =
							formatter.GetObjectNameFormattingOptions(false);

						return ObjectNameHelper.GetObjectName(targetObject, options);
					}
					// NOTE: Create an instance of the context with null as target
					// object using a constructor overload that explicitly
					// sets objectNameIsRequiredForSpecificNames to false.
					else if (objectNameIsRequiredForSpecificNames)
					{
						throw new ArgumentException(
							Strings.ErrorGetOperationNameInvalidArguments);
					}

					return null;
				}

				// A general format ignores the target object, even when one is supplied.
				return GeneralObjectName;
			}

			#endregion

			#region Member variables

			private bool objectNameIsRequiredForSpecificNames;

			#endregion
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Defaults objectNameIsRequiredForSpecificNames to false, so a specific format with no
		/// name and no target leaves ObjectName null instead of throwing.
		/// </summary>
		public BuildOperationNameContext(string objectName,
			IAdmTop targetObject, ADM_ACTIONNAMEFORMAT_ENUM format, bool formatForXml)
			: this(objectName, targetObject, format, formatForXml, false)
		{ }

		public BuildOperationNameContext(string objectName,
			IAdmTop targetObject, ADM_ACTIONNAMEFORMAT_ENUM format, bool formatForXml,
			bool objectNameIsRequiredForSpecificNames)
		{
			this.targetObject = targetObject;

			formatWrapper = new ActionNameFormatWrapper(format);
			// The formatter is created here and owned by this context; Dispose releases it.
			formatter = OperationNameFormatter.Create(formatForXml);

			// A non-empty caller-supplied name always wins, whatever the format flags and target
			// are.
			if (String.IsNullOrEmpty(objectName))
			{
				if (formatWrapper.IsSpecific)
				{
					if (this.targetObject != null)
					{
						ObjectNameFormattingOptions options =
							formatter.GetObjectNameFormattingOptions(false);
						this.objectName =
							ObjectNameHelper.GetObjectName(this.targetObject, options);
					}
					else if (objectNameIsRequiredForSpecificNames)
					{
						throw new ArgumentException(
							Strings.ErrorGetOperationNameInvalidArguments);
					}
				}
				else
				{
					this.objectName = Strings.GeneralObjectName;
				}
			}
			else
			{
				this.objectName = objectName;
			}
		}
		#endregion

		#region Methods

		// implement IDisposable to release the formatter

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Properties
		public string ObjectName
		{
			get { return objectName; }
		}

		public IAdmTop TargetObject
		{
			get { return targetObject; }
		}

		/// <summary>
		/// Falls back to "top" both when there is no target and when reading Class raises a
		/// COMException.
		/// </summary>
		public string TargetObjectClass
		{
			get
			{
				if (targetObject == null)
				{
					return "top";
				}

				try
				{
					return targetObject.Class;
				}
				catch (COMException)
				{
					return "top";
				}
			}
		}

		public ActionNameFormatWrapper FormatWrapper
		{
			get { return formatWrapper; }
		}

		public OperationNameFormatter Formatter
		{
			get { return formatter; }
		}
		#endregion

		#region Other

		/// <summary>
		/// Setting the field to null makes a second Dispose call do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && formatter != null)
			{
				formatter.Dispose();
				formatter = null;
			}
		}
		#endregion

		#region Member variables

		private string objectName;
		private IAdmTop targetObject;
		private ActionNameFormatWrapper formatWrapper;
		private OperationNameFormatter formatter;
		#endregion
	}
}
