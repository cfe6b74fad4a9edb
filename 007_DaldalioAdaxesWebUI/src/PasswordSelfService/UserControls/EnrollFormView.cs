using System;
using System.Web.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.UserControls;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;

using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using HiddenField = Daldalio.Adaxes.Web.UI.Common.Controls.HiddenField;
using BaseValidator = Daldalio.Adaxes.Web.UI.Common.Controls.BaseValidator;


namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls
{
	/// <summary>
	/// A user control which renders the view for enrolling the password self-service service.
	/// </summary>
	[ClientScriptComponentType("Daldalio.Adaxes.EnrollFormView")]
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/PasswordSelfService/EnrollFormView.js")]
	public class EnrollFormView : ViewScriptUserControlBase, EnrollFormViewPresenter._IEnrollFormView
	{
		#region Private consts

		private const string defaultCssClass			= "pssEnrollFormView";

		private const string requiredQuestionPanelId	= "RQuestionPnl";
		private const string requiredQuestionHiddenFieldId	= "RQuestionHField";

		private const string optionalQuestionPanelId	= "OQuestionPnl";
		private const string optionalQuestionCBoxId		= "OQuestionCBox";

		private const string answerTextBoxId			= "AnswerTBox";

		#endregion

		#region Controls

		protected HiddenField PolicyGuidFld;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Label GDescrLbl;
		protected Panel AnswersDescrPnl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Label AnswersDescrLbl;
		protected Panel QAndAPnl;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Repeater QAndARepeater;
		protected Panel MobileFViewPnl;
		protected DirectoryObjectFormView MobileFView;
		protected Panel EmailFViewPnl;
		protected DirectoryObjectFormView EmailFView;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button SaveBtn;
		protected Daldalio.Adaxes.Web.UI.Common.Controls.Button CancelBtn;
		protected FormSubmitComponent FSubmitComponent;

		#endregion

		#region _IEnrollFormView members

		ILabel EnrollFormViewPresenter._IEnrollFormView.GeneralDescriptionLabel
		{
			get
			{
				return GDescrLbl;
			}
		}

		ILabel EnrollFormViewPresenter._IEnrollFormView.AnswersDescriptionLabel
		{
			get
			{
				return AnswersDescrLbl;
			}
		}

		IPanel EnrollFormViewPresenter._IEnrollFormView.AnswersDescriptionPanel
		{
			get
			{
				return AnswersDescrPnl;
			}
		}

		IHiddenField EnrollFormViewPresenter._IEnrollFormView.PolicyGuidField
		{
			get
			{
				return PolicyGuidFld;
			}
		}

		IPanel EnrollFormViewPresenter._IEnrollFormView.QuestionsAndAnswersPanel
		{
			get
			{
				return QAndAPnl;
			}
		}

		IRepeater EnrollFormViewPresenter._IEnrollFormView.QuestionsAndAnswersRepeater
		{
			get
			{
				return QAndARepeater;
			}
		}

		int EnrollFormViewPresenter._IEnrollFormView.NumberAllowedUserQuestions
		{
			get
			{
				return NumberAllowedUserQuestions;
			}
			set
			{
				NumberAllowedUserQuestions = value;
			}
		}

		string[] EnrollFormViewPresenter._IEnrollFormView.OptionalQuestions
		{
			get
			{
				return OptionalQuestions;
			}
			set
			{
				OptionalQuestions = value;
			}
		}

		IPanel EnrollFormViewPresenter._IEnrollFormView.MobileNumberFormViewPanel
		{
			get
			{
				return MobileFViewPnl;
			}
		}

		IPanel EnrollFormViewPresenter._IEnrollFormView.EmailFormViewPanel
		{
			get
			{
				return EmailFViewPnl;
			}
		}

		IDirectoryObjectFormView EnrollFormViewPresenter._IEnrollFormView.EmailFormView
		{
			get
			{
				return EmailFView;
			}
		}

		IDirectoryObjectFormView EnrollFormViewPresenter._IEnrollFormView.MobileNumberFormView
		{
			get
			{
				return MobileFView;
			}
		}

		IButton EnrollFormViewPresenter._IEnrollFormView.SaveButton
		{
			get
			{
				return SaveBtn;
			}
		}

		string EnrollFormViewPresenter._IEnrollFormView.CancelButtonUrl
		{
			get
			{
				return FSubmitComponent.CancelButtonUrl;
			}
			set
			{
				FSubmitComponent.CancelButtonUrl = value;
			}
		}

		string EnrollFormViewPresenter._IEnrollFormView.PssEnrolledMsg
		{
			get
			{
				return global::Resources.PasswordSelfServiceStrings.PssResetPasswordEnrolled;
			}
		}

		string EnrollFormViewPresenter._IEnrollFormView.PssAndUnlockAccountEnrolledMsg
		{
			get
			{
				return global::Resources.PasswordSelfServiceStrings.PssResetPasswordUnlockAccountEnrolled;
			}
		}

		/// <summary>
		/// The first occurrence of a question wins and later repeats are dropped with their
		/// answers. Without this check, Dictionary.Add would throw on a repeated question.
		/// </summary>
		IDictionary<string, string> EnrollFormViewPresenter._IEnrollFormView.GetAnsweredQuestions()
		{
			IDictionary<string, string> dict = new Dictionary<string, string>();
			string question;
			string answer;
			foreach (RepeaterItem ri in QAndARepeater.Items)
			{
				question = GetQuestion(ri);
				answer = GetAnswer(ri);
				// Keys are compared with the default case-sensitive comparer, so questions that
				// differ only in case are both kept here.
				if (dict.ContainsKey(question))
				{
					//	skipping possible duplicates...
				}
				else
				{
					dict.Add(question, answer);
				}
			}
			return dict;
		}

		#endregion
		
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// The handler must be attached before the repeater is data-bound, because
			// ItemDataBound is where each item's controls and validators are set up.
			QAndARepeater.ItemDataBound += new RepeaterItemEventHandler(QAndARepeater_ItemDataBound);

			FSubmitComponent.SubmitButton = SaveBtn;
			FSubmitComponent.CancelButton = CancelBtn;
			FSubmitComponent.FormParentElement = this;
		}

		/// <summary>
		/// Creates a component descriptor that defines the details of a client component that is associated to the control.
		/// </summary>
		/// <param name="descriptor">The <see cref="ScriptControlDescriptor"/> that will be used to create the control client component.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}
			base.BuildScriptDescriptor(descriptor);
			descriptor.AddProperty("numberAllowedUserQuestions", NumberAllowedUserQuestions);
			// OptionalQuestions is copied into an ArrayList so that the descriptor serializes it
			// as a client-side array.
			ArrayList optionalQuestions = new ArrayList(OptionalQuestions);
			descriptor.AddProperty("optionalQuestions", optionalQuestions);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}
			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		protected override IPresenter CreatePresenter()
		{
			return new EnrollFormViewPresenter(this);
		}

		/// <summary>
		/// This value is kept in view state so that it survives postbacks after the presenter has
		/// set it.
		/// </summary>
		private int NumberAllowedUserQuestions
		{
			get
			{
				return ViewStateAccessor.GetValue<int>("NumberAllowedUserQuestions", 0);
			}
			set
			{
				ViewStateAccessor.SetValue<int>("NumberAllowedUserQuestions", value);
			}
		}

		private string[] OptionalQuestions
		{
			get
			{
				return ViewStateAccessor.GetArrayValue<string>("OptionalQuestions");
			}
			set
			{
				ViewStateAccessor.SetArrayValue<string>("OptionalQuestions", value);
			}
		}


		private void QAndARepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Only data rows are configured. Header, footer and separator items have none of the
			// controls looked up below.
			if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem)
			{
				return;
			}

			EnrollDataItem di = e.Item.DataItem as EnrollDataItem;
			// An item with no EnrollDataItem is hidden rather than shown with empty controls.
			if (di == null)
			{
				e.Item.Visible = false;					
				return;
			}
			
			HtmlGenericControl stitle = (HtmlGenericControl)e.Item.FindControl("STitle");
			// ItemIndex is zero-based, so the first question is titled with number 1.
			stitle.InnerText = string.Format(CultureInfo.CurrentCulture,
				global::Resources.PasswordSelfServiceStrings.QuestionNumberTemplate,
				e.Item.ItemIndex + 1);

			string ofsName;
			Panel QPnl;
			System.Web.UI.WebControls.Label QLbl;
			HiddenField QHField;
			Panel OQPnl;
			ComboBox OQCBox;
			
			// A required question is fixed: it is shown as a label and posted back through a
			// hidden field. An optional question is picked in a combo box. GetQuestion relies on
			// the required panel's Visible flag to tell the two apart.
			if (di.IsQuestionRequired)
			{
				QPnl = (Panel)e.Item.FindControl(requiredQuestionPanelId);
				QPnl.Visible = true;
				QLbl = (System.Web.UI.WebControls.Label)e.Item.FindControl("RQuestionLbl");
				QLbl.Text = di.SelectedQuestion;

				// ofsName records which control holds the question, so the answer-overlap
				// validator below can read the question from it.
				ofsName = requiredQuestionHiddenFieldId;
				QHField = (HiddenField)e.Item.FindControl(ofsName);
				QHField.Value = di.SelectedQuestion;
			}
			else
			{
				OQPnl = (Panel)e.Item.FindControl(optionalQuestionPanelId);
				OQPnl.Visible = true;
				
				ofsName = optionalQuestionCBoxId;
				OQCBox = (ComboBox)e.Item.FindControl(ofsName);
				OQCBox.Value = di.SelectedQuestion;

				
				// Only optional questions get the duplicate check, because the user does not
				// choose required ones.
				IdenticalQuestionNotAllowedValidator iqnaVal = new IdenticalQuestionNotAllowedValidator(this);
				iqnaVal.ID = "SameQuestionsVal";
				OQPnl.Controls.Add(iqnaVal);
				InitValidatorCommonProperties(iqnaVal, OQCBox.ID, global::Resources.PasswordSelfServiceStrings.InvalidQuestion, global::Resources.PasswordSelfServiceStrings.IdenticalQuestionsAreNotAllowed);
				
				// When no user questions are allowed, the user may pick only from the list, so no
				// length check is added.
				if (NumberAllowedUserQuestions == 0)
				{
					//	User cannot customize question
					OQCBox.Editable = false;
				}
				else if (di.UserQuestionMinLength > 1)
				{
					UserQuestionLengthValidator qlVal = new UserQuestionLengthValidator(this);
					qlVal.ID = "QLengthVal";
					OQPnl.Controls.Add(qlVal);
					qlVal.CssClass = "pssEnrollFormView-qLengthVal";
					qlVal.MinLength = di.UserQuestionMinLength;
					InitValidatorCommonProperties(qlVal, OQCBox.ID, global::Resources.PasswordSelfServiceStrings.InvalidQuestion,
						string.Format(CultureInfo.CurrentCulture, global::Resources.PasswordSelfServiceStrings.QuestionMinLengthDescription, di.UserQuestionMinLength));
				}
			}
			
			Panel answerPnl = (Panel)e.Item.FindControl("AnswerPnl");

			// As with the question, a minimum of 0 or 1 adds no validator.
			if (di.AnswerMinLength > 1)
			{
				ValueLengthValidator aLenVal = new ValueLengthValidator();
				aLenVal.ID = "AnswerTBoxLengthVal";
				answerPnl.Controls.Add(aLenVal);
				aLenVal.MinLength = di.AnswerMinLength;
				InitValidatorCommonProperties(aLenVal, answerTextBoxId, global::Resources.PasswordSelfServiceStrings.InvalidAnswer,
					string.Format(CultureInfo.CurrentCulture, global::Resources.PasswordSelfServiceStrings.AnswerTooShortDescription, di.AnswerMinLength));
			}

			if (di.AnswerCannotBePartOfQuestion)
			{
				AnswerNotPartQuestionValidator anpqVal = new AnswerNotPartQuestionValidator();
				anpqVal.ID = "AnswerNotPartVal";
				answerPnl.Controls.Add(anpqVal);
				anpqVal.QuestionEditorID = ofsName;
				InitValidatorCommonProperties(anpqVal, answerTextBoxId, global::Resources.PasswordSelfServiceStrings.InvalidAnswer, global::Resources.PasswordSelfServiceStrings.AnswerCannotPartQuestion);
			}

			if (!di.IdenticalAnswersAllowed)
			{
				IdenticalAnswerNotAllowedValidator inavVal = new IdenticalAnswerNotAllowedValidator(this);
				inavVal.ID = "AnswerNotIdenticalVal";
				answerPnl.Controls.Add(inavVal);
				InitValidatorCommonProperties(inavVal, answerTextBoxId, global::Resources.PasswordSelfServiceStrings.InvalidAnswer, global::Resources.PasswordSelfServiceStrings.IdentialAnswersNotAllowed);
			}
		}

		/// <summary>
		/// The validator must already be in the control tree when this is called, because the
		/// callout extender is added to validator.Parent.
		/// </summary>
		private static void InitValidatorCommonProperties(BaseValidator validator, string controlToValidateId, string errorMessage, string errorDescription)
		{
			validator.ControlToValidate = controlToValidateId;
			validator.ErrorMessage = errorMessage;
			// Validators show no inline text; errors appear only in the callout. All of them share
			// the "EnrollForm" group, so the Save button validates them together.
			validator.Display = ValidatorDisplay.None;
			validator.ValidationGroup = "EnrollForm";
			validator.SetFocusOnError = true;
			validator.PerformValidationOnlyOnSubmit = true;
			ValidatorCalloutExtender vce = new ValidatorCalloutExtender();
			vce.ID = validator.ID + "Ex";
			validator.Parent.Controls.Add(vce);
			vce.TargetControlID = validator.ID;
			vce.ErrorDescription = errorDescription;
		}

		#region Utilites

		/// <summary>
		/// Visible here is the value set during data binding, so the required panel is visible only
		/// for required questions.
		/// </summary>
		private static string GetQuestion(RepeaterItem repeaterItem)
		{
			string question;
			Control ctrl = repeaterItem.FindControl(requiredQuestionPanelId);
			if (ctrl.Visible)
			{
				//	Question is set in a hidden field
				HiddenField hf = (HiddenField)repeaterItem.FindControl(requiredQuestionHiddenFieldId);
				question = hf.Value;
			}
			else
			{
				//	Question is set in a combo box
				ComboBox cbox = (ComboBox)repeaterItem.FindControl(optionalQuestionCBoxId);
				question = cbox.Value;
			}
			return question;
		}

		private static string GetAnswer(RepeaterItem repeaterItem)
		{
			SecurePasswordBox spb = (SecurePasswordBox)repeaterItem.FindControl(answerTextBoxId);
			return spb.Text;
		}

		#endregion

		#region Validators

		/// <summary>
		/// Checks the length of a user-defined question; predefined questions are always accepted.
		/// </summary>
		private class UserQuestionLengthValidator : ValueLengthValidator
		{
			private EnrollFormView formView;

			/// <summary>
			/// Initializes a new instance of <see cref="EnrollFormView.UserQuestionLengthValidator"/> with a specified reference to an enroll form view.
			/// </summary>
			/// <param name="formView">The reference to the enroll form view.</param>
			public UserQuestionLengthValidator(EnrollFormView formView)
			{
				this.formView = formView;
			}

			/// <summary>
			/// Checks the value of the specified <see cref="ControlToValidate"/>  and determines whether it is valid.
			/// </summary>
			/// <returns>
			/// <strong>true</strong> if the control's value is valid, otherwise – <strong>false</strong>.
			/// </returns>
			protected override bool EvaluateIsValid()
			{
				string value = base.GetControlValidationValue(ControlToValidate);
				// Any case-insensitive match with a predefined question passes, whatever the
				// MinLength.
				if (Array.Exists<string>(formView.OptionalQuestions, delegate (string question)
				{
					return StringComparer.OrdinalIgnoreCase.Equals(value, question);
				}))
				{
					//	Predefined questions can be any length
					return true;
				}
				return base.EvaluateIsValid();
			}

			/// <summary>
			/// Gets a reference to the client side validation function.
			/// </summary>
			protected override string ClientScriptValidationFunction
			{
				get
				{
					return "Daldalio.Adaxes.UserQuestionLengthValidator._validate";
				}
			}

			/// <summary>
			/// Adds client script parameters to the client script component during the first initialization.
			/// </summary>
			/// <param name="initParameters">The dictionary, where init parameters will be added.</param>
			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}
				base.AddClientScriptParameters(initParameters);
				// The client script receives the form view's client ID so it can reach the
				// predefined question list there.
				initParameters.Add("enrollFormViewId", formView.ClientID);
			}
		}

		/// <summary>
		/// Checks that the answer is not a part of the question.
		/// </summary>
		private class AnswerNotPartQuestionValidator : BaseValidator
		{
			/// <summary>
			/// Gets or sets an ID of the editor, storing a question.
			/// </summary>
			public string QuestionEditorID
			{
				get
				{
					return ViewStateAccessor.GetValue<string>("QuestionEditorID", string.Empty);
				}
				set
				{
					ViewStateAccessor.SetValue<string>("QuestionEditorID", value);
				}
			}

			/// <summary>
			/// Checks the value of the specified <see cref="ControlToValidate"/>  and determines whether it is valid.
			/// </summary>
			/// <returns>
			/// <strong>true</strong> if the control's value is valid, otherwise – <strong>false</strong>.
			/// </returns>
			protected override bool EvaluateIsValid()
			{
				//	Do not do case sensitive comparison because Active Directory Services ignore case,
				//	so the same answers with different cases are actually the same answers
				string value = base.GetControlValidationValue(ControlToValidate);
				if (string.IsNullOrEmpty(value))
				{
					//	just let a RequiredFieldValidator check for an empty value
					return true;
				}
				string questionEditorValue = base.GetControlValidationValue(QuestionEditorID);
				// When no question has been chosen yet, the answer cannot overlap it, so this
				// check passes.
				if (string.IsNullOrEmpty(questionEditorValue))
				{
					return true;
				}
				// Any case-insensitive substring match fails. For example, the answer "dog" fails
				// against the question "Your dog's name?".
				if (questionEditorValue.IndexOf(value, StringComparison.CurrentCultureIgnoreCase) >= 0)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// Gets a reference to the client side validation function.
			/// </summary>
			protected override string ClientScriptValidationFunction
			{
				get
				{
					return "Daldalio.Adaxes.AnswerNotPartQuestionValidator._validate";
				}
			}
			
			/// <summary>
			/// Adds client script parameters to the client script component during the first initialization.
			/// </summary>
			/// <param name="initParameters">The dictionary, where init parameters will be added.</param>
			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}
				base.AddClientScriptParameters(initParameters);
				initParameters.Add("questionEditorID", GetControlRenderID(QuestionEditorID));
			}
		}

		/// <summary>
		/// Checks if identical answers are allowed.
		/// </summary>
		private class IdenticalAnswerNotAllowedValidator : BaseValidator
		{
			private EnrollFormView formView;

			/// <summary>
			/// Initializes a new instance of <see cref="EnrollFormView.IdenticalAnswerNotAllowedValidator"/> with a specified reference to an enroll form view.
			/// </summary>
			/// <param name="formView">The reference to the enroll form view.</param>
			public IdenticalAnswerNotAllowedValidator(EnrollFormView formView)
			{
				this.formView = formView;
			}

			/// <summary>
			/// Checks the value of the specified <see cref="ControlToValidate"/>  and determines whether it is valid.
			/// </summary>
			/// <returns>
			/// <strong>true</strong> if the control's value is valid, otherwise – <strong>false</strong>.
			/// </returns>
			protected override bool EvaluateIsValid()
			{
				//	Do not do case sensitive comparison because Active Directory Services ignore case,
				//	so the same answers with different cases are actually the same answers
				string value = base.GetControlValidationValue(ControlToValidate);
				if (string.IsNullOrEmpty(value))
				{
					//	just let a RequiredFieldValidator check for an empty value
					return true;
				}
				int sameValuesCount = 0;
				string answer;
				foreach (RepeaterItem ri in formView.QAndARepeater.Items)
				{
					//	We are checking all previous questions
					//	If answer was found, the answer is to be marked not valid.
					//	Otherwise, the answer is valid.
					if (ri == NamingContainer)
					{
						break;
					}
					answer = GetAnswer(ri);
					if (StringComparer.CurrentCultureIgnoreCase.Equals(value, answer))
					{
						sameValuesCount++;
					}
				}

				return (sameValuesCount == 0);
			}

			/// <summary>
			/// Gets a reference to the client side validation function.
			/// </summary>
			protected override string ClientScriptValidationFunction
			{
				get
				{
					return "Daldalio.Adaxes.IdenticalAnswerNotAllowedValidator._validate";
				}
			}
			
			/// <summary>
			/// Adds client script parameters to the client script component during the first initialization.
			/// </summary>
			/// <param name="initParameters">The dictionary, where init parameters will be added.</param>
			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}
				base.AddClientScriptParameters(initParameters);
				initParameters.Add("answersContainerPanelId", formView.QAndAPnl.ClientID);
			}
		}

		/// <summary>
		/// Checks if identical questions are allowed.
		/// </summary>
		private class IdenticalQuestionNotAllowedValidator : BaseValidator
		{
			private EnrollFormView formView;

			/// <summary>
			/// Initializes a new instance of <see cref="EnrollFormView.IdenticalQuestionNotAllowedValidator"/> with a specified reference to an enroll form view.
			/// </summary>
			/// <param name="formView">The reference to the enroll form view.</param>
			public IdenticalQuestionNotAllowedValidator(EnrollFormView formView)
			{
				this.formView = formView;
			}

			/// <summary>
			/// Checks the value of the specified <see cref="ControlToValidate"/>  and determines whether it is valid.
			/// </summary>
			/// <returns>
			/// <strong>true</strong> if the control's value is valid, otherwise – <strong>false</strong>.
			/// </returns>
			protected override bool EvaluateIsValid()
			{
				//	Do not do case sensitive comparison because Active Directory Services ignore case,
				//	so the same questions with different cases are actually the same questions
				string value = base.GetControlValidationValue(ControlToValidate);
				if (string.IsNullOrEmpty(value))
				{
					//	just let a RequiredFieldValidator check for an empty value
					return true;
				}
				int sameValuesCount = 0;
				string question;
				foreach (RepeaterItem ri in formView.QAndARepeater.Items)
				{
					//	We are checking all previous questions
					//	If question has been found, the question is to be marked not valid.
					//	Otherwise, the question is valid.
					if (ri == NamingContainer)
					{
						break;
					}
					question = GetQuestion(ri);
					if (StringComparer.CurrentCultureIgnoreCase.Equals(value, question))
					{
						sameValuesCount++;
					}
				}

				return (sameValuesCount == 0);
			}
			
			/// <summary>
			/// Gets a reference to the client side validation function.
			/// </summary>
			protected override string ClientScriptValidationFunction
			{
				get
				{
					return "Daldalio.Adaxes.IdenticalQuestionNotAllowedValidator._validate";
				}
			}
			
			/// <summary>
			/// Adds client script parameters to the client script component during the first initialization.
			/// </summary>
			/// <param name="initParameters">The dictionary, where init parameters will be added.</param>
			protected override void AddClientScriptParameters(IDictionary<string, object> initParameters)
			{
				if (initParameters == null)
				{
					throw new ArgumentNullException("initParameters");
				}
				base.AddClientScriptParameters(initParameters);
				initParameters.Add("questionsContainerPanelId", formView.QAndAPnl.ClientID);
			}
		}

		#endregion

	}
}
