/*
 * Checks that a value's text looks like an email address by matching it against a shared pattern,
 * ignoring case.
 */
using System.Text.RegularExpressions;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{
    public class EmailValidationRule<T> : IValidationRule<T>
    {
        #region Constructors
        #endregion 

        #region IValidationRule

        public string Error { get; set; }

        public DataTypes DataType { get; set; } = DataTypes.Text;

        public bool Validate(T value)
        {
            // Null or empty text counts as valid, so this rule checks format only and leaves
            // presence to a separate rule.
            if (value == null) return true;
            if (string.IsNullOrEmpty(value.ToString())) return true;
            return Regex.IsMatch(value.ToString(), Constants.EmailRegex, RegexOptions.IgnoreCase);
        }
        #endregion
    }
}
