using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lorvavex.Solveno.SIExplorer.WPFView
{
    /// <summary>
    /// Marks the text of a text box invalid unless it is a whole number from Minimum to Maximum.
    /// </summary>
    public class RangeValidationRule : ValidationRule
    {
        /// <summary>
        /// The smallest number allowed.
        /// </summary>
        public int Minimum { get; set; }

        /// <summary>
        /// The largest number allowed.
        /// </summary>
        public int Maximum { get; set; }

        /// <summary>
        /// Binds the text of the box, as the user types, to the whole number at path, valid from minimum to maximum, and hands
        /// the box's validation state (Validation.HasError) to hasError each time it changes.
        /// </summary>
        public static void Bind(TextBox box, string path, int minimum, int maximum, Action<bool> hasError)
        {
            Binding binding = new Binding(path) { NotifyOnValidationError = true, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            binding.ValidationRules.Add(new RangeValidationRule { Minimum = minimum, Maximum = maximum });
            box.SetBinding(TextBox.TextProperty, binding);
            Validation.AddErrorHandler(box, (sender, e) => hasError(Validation.GetHasError(box)));
        }

        /// <summary>
        /// Valid when the text is a whole number from Minimum to Maximum.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number;

            return new ValidationResult(int.TryParse(value as string, out number) && number >= this.Minimum && number <= this.Maximum, null);
        }
    }
}
