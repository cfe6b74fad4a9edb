using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Daldalio.Adaxes.WinForms.Common.Utils;

/// <summary>
/// Checks that a text box holds a well-formed file path; a bad one is shown in a balloon at the
/// text box.
/// </summary>
public static class FileNameEditorValidator
{
    private const string InvalidFileNameTitle = "Invalid file name";

    public static bool Validate(TextBox fileNameTextBox, IContainer components)
    {
        if (fileNameTextBox == null)
            throw new ArgumentNullException(nameof(fileNameTextBox));

        string fileName = fileNameTextBox.Text.Trim();
        string error = null;
        if (fileName.Length == 0)
        {
            error = "Specify a file name.";
        }
        else
        {
            try
            {
                // Throws on invalid characters and malformed paths; a folder alone is not a file.
                if (string.IsNullOrEmpty(Path.GetFileName(Path.GetFullPath(fileName))))
                {
                    error = "Specify a file name.";
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                error = ex.Message;
            }
        }

        if (error == null)
        {
            return true;
        }

        BalloonHelper.ShowBalloon(fileNameTextBox, components, ToolTipIcon.Error, InvalidFileNameTitle, error);
        return false;
    }
}
