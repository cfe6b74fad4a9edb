using System;
using System.Globalization;
using System.Windows.Forms;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Utils
{
	/// <summary>
	/// Validator of DN editors.
	/// </summary>
	internal static class DNEditorValidator
	{
		/// <summary>
		/// Validates DN editor.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="emptyDNErrorMessage">The empty DN error message.</param>
		/// <returns></returns>
		public static bool Validate(TextBox editor, string emptyDNErrorMessage)
		{
			return Validate(editor, null, emptyDNErrorMessage);
		}

		/// <summary>
		/// Validates DN editor; the balloons belong to the given components (none: the editor's own).
		/// </summary>
		public static bool Validate(this TextBox editor, System.ComponentModel.IContainer components, string emptyDNErrorMessage)
		{
			// Text made only of whitespace counts as empty.
			if (String.IsNullOrEmpty(editor.Text.Trim()))
			{
				ShowBalloon(editor, components, Strings.UnspecifiedParameter, emptyDNErrorMessage);
				return false;
			}

			// Checks run in order: empty text, then invalid references, then DN syntax. Each
			// failure shows a balloon on the editor and returns false.
			var expression = new ValueReferenceExpression(editor.Text);

			if (expression.InvalidReferences.Count > 0)
			{
				// Only the first invalid reference is reported.
				ShowBalloon(editor, components, Strings.InvalidExpression,
					String.Format(CultureInfo.CurrentCulture, Strings.ValueReferenceErrorTemplate, expression.InvalidReferences[0]));
				return false;
			}

			if (expression.FindAllValueReferences().Count > 0)
			{
				//value references cannot be validated, skipping
				return true;
			}

			// The parsed DN is thrown away; building it only checks the syntax of the untrimmed
			// text.
			try
			{
				new DN(editor.Text);
			}
			catch (InvalidDNException)
			{
				ShowBalloon(editor, components, Strings.InvalidValue, Strings.InvalidDN);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Determines whether the text in the specified editor contains value references.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <returns>
		/// 	<c>true</c> if text contains value references; otherwise, <c>false</c>.
		/// </returns>
		public static bool ContainsValueReferences(this TextBox editor)
		{
			// Invalid references are not checked here; only valid ones are counted.
			var expression = new ValueReferenceExpression(editor.Text);
			return expression.FindAllValueReferences().Count > 0;
		}

		/// <summary>
		/// The position of the first invalid value reference in the text; -1 when there is none.
		/// </summary>
		public static int GetFirstValueRefErrorPos(string text)
		{
			if (String.IsNullOrEmpty(text))
			{
				return -1;
			}
			foreach (var item in new LowLevelValueReferenceExpression(text).GetItems())
			{
				if (item.IsValueReference && !item.IsValid)
				{
					return item.StartIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// Determines whether the text contains value references.
		/// </summary>
		public static bool ContainsValueReferences(string text)
		{
			return !String.IsNullOrEmpty(text) && new ValueReferenceExpression(text).FindAllValueReferences().Count > 0;
		}

		private static void ShowBalloon(TextBox editor, System.ComponentModel.IContainer components, string title, string message)
		{
			if (components == null)
			{
				BalloonHelper.ShowBalloon(editor, ToolTipIcon.Error, title, message);
			}
			else
			{
				BalloonHelper.ShowBalloon(editor, components, ToolTipIcon.Error, title, message);
			}
		}
	}
}
