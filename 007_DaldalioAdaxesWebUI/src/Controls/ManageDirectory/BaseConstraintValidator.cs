#region Imports

using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Controls;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System.Collections.Generic;
using Resources;
using System.Globalization;

#endregion

namespace Daldalio.Adaxes.Web.UI.Controls.ManageDirectory
{
	/// <summary>
	/// A base class for all the <see cref="Daldalio.Adaxes.Web.UI.Core.BaseValidator"/> based constraint validators.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level=AspNetHostingPermissionLevel.Minimal)]
	public abstract class BaseConstraintValidator : Daldalio.Adaxes.Web.UI.Core.BaseValidator
	{
		#region Constants

		/// <summary>
		/// Codes sent to the client script as "propertytype"; the numbers must match what that
		/// script expects.
		/// </summary>
		private const int ClientSideCaseExactString = 1;
		private const int ClientSideCaseIgnoreString = 2;
		private const int ClientSideInteger = 3;
		private const int ClientSideBoolean = 4;
		private const int ClientSideOther = 5;

		#endregion

		#region Fields

		private ADSTYPEENUM adsType;
		private string constraintDescription;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseConstraintValidator"/> class.
		/// </summary>
		/// <param name="constraint">The constraint.</param>
		/// <param name="propertyType">The ADS type.</param>
		protected BaseConstraintValidator(IAdmPropertyPatternConstraint constraint,
			ADSTYPEENUM propertyType)
		{
			if (constraint == null)
			{
				throw new ArgumentNullException("constraint");
			}
			this.adsType = propertyType;
			// Sets a generic message for every constraint; the constraint's own text appears only
			// through ErrorDescription.
			ErrorMessage = Strings.ConstraintViolation;
			this.constraintDescription = constraint.Description;
		}
		#endregion
		#region Properties

		/// <summary>
		/// Gets the error description.
		/// </summary>
		/// <value>The error description.</value>
		public virtual string ErrorDescription
		{
			get
			{
				return string.Format(CultureInfo.CurrentCulture,
					ManageDirectoryStrings.ConstraintViolatedTemplate,
					constraintDescription);
			}
		}

		/// <summary>
		/// Gets the type of the ADS property.
		/// </summary>
		/// <value>The type of the ADS property.</value>
		protected ADSTYPEENUM PropertyType
		{
			get
			{
				return this.adsType;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Creates the validator.
		/// </summary>
		/// <param name="constraint">The constraint.</param>
		/// <param name="propertyType">Type of the property.</param>
		/// <returns>Newly created validator</returns>
		public static BaseConstraintValidator CreateValidator(
			IAdmPropertyPatternConstraint constraint,
			ADSTYPEENUM propertyType)
		{
			if (constraint == null)
			{
				throw new ArgumentNullException("constraint");
			}
			switch (constraint.Type)
			{
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_E_CONSTRAINT_REGEXP:
					return new RegexpConstraintValidator(constraint, propertyType);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_E_CONSTRAINT_VALUE_LENGTH:
					return new ValueLengthConstraintValidator(constraint, propertyType);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_E_CONSTRAINT_VALUE_RANGE:
					return new ValueRangeConstraintValidator(constraint, propertyType);
				case ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_E_CONSTRAINT_VALUE:
					return new StringValueConstraintValidator(constraint, propertyType);
				default:
					// The exception names propertyType, but it is thrown for an unknown
					// constraint.Type; propertyType is not checked here.
					throw new ArgumentOutOfRangeException("propertyType");
			}
		}

		/// <summary>
		/// Adds client script parameters based on the specified dictionary.
		/// </summary>
		/// <param name="initParameters">The dictionary to add parameters to.</param>
		protected override void AddClientScriptParameters(
			IDictionary<string, object> initParameters)
		{
			if (initParameters == null)
			{
				throw new ArgumentNullException("initParameters");
			}

			base.AddClientScriptParameters(initParameters);

			initParameters.Add("propertytype", ConvertToClientSidePropertyType(this.PropertyType));
		}

		/// <summary>
		/// Gets the value of a control with the specified ID for validate purpose.
		/// </summary>
		/// <param name="controlID">The ID of the control.</param>
		protected object GetControlValueForValidate(string controlID)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(controlID, "controlID");

			// Looks in this validator's naming container, so the control to validate must share
			// that container.
			System.Web.UI.Control c = NamingContainer.FindControl(controlID);

			if (c == null)
			{
				// An unknown control ID gives null instead of an exception.
				return null;
			}

			System.Web.UI.WebControls.FileUpload fileUpload = c as System.Web.UI.WebControls.FileUpload;
			if (fileUpload != null)
			{
				// File inputs are checked against the posted file, because their validation value
				// is not the uploaded content.
				return fileUpload.PostedFile;
			}

			System.Web.UI.HtmlControls.HtmlInputFile inputFile = c as System.Web.UI.HtmlControls.HtmlInputFile;
			if (inputFile != null)
			{
				return inputFile.PostedFile;
			}

			return this.GetControlValidationValue(controlID);
		}

		/// <summary>
		/// Converts the property type code to client-side representation.
		/// </summary>
		/// <param name="propertyType">Type of the property.</param>
		/// <returns>The client-side property type code.</returns>
		protected static int ConvertToClientSidePropertyType(ADSTYPEENUM propertyType)
		{
			switch (propertyType)
				{
					case ADSTYPEENUM.ADSTYPE_CASE_EXACT_STRING:
					case ADSTYPEENUM.ADSTYPE_PRINTABLE_STRING:
					case ADSTYPEENUM.ADSTYPE_NUMERIC_STRING:
						return ClientSideCaseExactString;
					// Distinguished names are compared without case on the client, along with
					// case-ignore strings.
					case ADSTYPEENUM.ADSTYPE_DN_STRING:
					case ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING:
						return ClientSideCaseIgnoreString;
					case ADSTYPEENUM.ADSTYPE_BOOLEAN:
						return ClientSideBoolean;
					case ADSTYPEENUM.ADSTYPE_INTEGER:
						return ClientSideInteger;
					default:
						// Any type not listed, including large integers and dates, is sent as the
						// generic "other" code.
						return ClientSideOther;
				}
		}

		#endregion
	}
}
