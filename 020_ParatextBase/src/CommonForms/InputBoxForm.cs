using System;
using System.Windows.Forms;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;

namespace Paratext.Base.CommonForms
{
    public class InputBoxForm
    {
        // It shouldn't normally be possible for an input box to be showing at the same time as another one,
        // but some tests (e.g., when typing long strings) fail in ways that make that seem to be happening
        // so we wrap it in a static class which we clear after we are done.
        static bool _inputBoxFormDisplayed;

        /// ------------------------------------------------------------------------------------
        public static string Show(
            Form parent,
            string prompt,
            string title,
            string initialValue,
            ScrText scrText = null,
            InputBoxOptions options = null,
            Func<string, string> validator = null)
        {
            // While the flag is set, a second call returns null without showing anything, the same
            // value a cancel gives.
            if (_inputBoxFormDisplayed)
                return null;

            // Null options fall back to the parameterless constructor, whose UseHtml is true, so
            // the HTML form is chosen.
            options = options ?? new InputBoxOptions();

            // Here is the magic that allows InputBoxForm to display a different form based on the options.
            using (IInputBoxForm inputBoxForm = options.UseHtml ? (IInputBoxForm)new HtmlInputBoxForm() : new TextInputBoxForm())
            {
                inputBoxForm.Validator = validator;
                try
                {
                    inputBoxForm.Text = title;
                    inputBoxForm.PromptText = prompt;
                    inputBoxForm.FieldText = initialValue;
                    inputBoxForm.Options = options;

                    // ScrText is assigned only when one is given, so the form keeps its own value
                    // otherwise.
                    if (scrText != null)
                        inputBoxForm.ScrText = scrText;

                    // Any result other than OK, including closing the window, yields null.
                    return (inputBoxForm.ShowDialog(parent) == DialogResult.OK ? inputBoxForm.FieldText : null);
                }
                finally
                {
                    // This runs in finally so the flag is cleared even if the dialog throws, and a
                    // failure does not block later boxes.
                    _inputBoxFormDisplayed = false;
                }
            }
        }
    }

    /// <summary>
    /// All fields are readonly, so options are fixed once constructed.
    /// </summary>
    public sealed class InputBoxOptions
    {
        public readonly string HelpText = "";

        public readonly string HelpFormName = "";

        public readonly int MaxInputLength;

        public readonly int FieldWidth;

        /// <summary>
        /// Only the bool constructor can turn HTML display off.
        /// </summary>
        public readonly bool UseHtml = true;

        /// <summary>
        /// Default constructor
        /// </summary>
        public InputBoxOptions()
        {
        }

        public InputBoxOptions(string helpText, string helpFormName = "", int maxInputLength = 0, int fieldWidth = 0)
        {
            HelpText = helpText;
            HelpFormName = helpFormName;
            MaxInputLength = maxInputLength;
            FieldWidth = fieldWidth;
        }

        internal readonly ILabelSpan[] WarningMessageSpans;

        /// <summary>
        /// This constructor leaves MaxInputLength and FieldWidth at 0, while the other one leaves
        /// WarningMessageSpans null.
        /// </summary>
        public InputBoxOptions(string helpText, string helpFormName = "", params ILabelSpan[] warningMessageSpans)
        {
            HelpText = helpText;
            HelpFormName = helpFormName;
            WarningMessageSpans = warningMessageSpans;
        }

        /// <summary>
        /// Constructor to create an InputBoxOptions object that says whether to use HTML formatting.
        /// </summary>
        /// <param name="useHtml">Whether or not to use HTML formatting.</param>
        public InputBoxOptions(bool useHtml)
        {
            UseHtml = useHtml;
        }
    }
}
