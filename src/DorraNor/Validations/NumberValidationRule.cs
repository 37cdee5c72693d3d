/*
 * Checks that a value's text parses as a decimal number, and can also require a whole number and
 * an inclusive range. Each check runs only if the ones before it passed. Error is left holding a
 * message for the failure found, or empty on success.
 */
using System;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{
    public class NumberValidationRule<T> : IValidationRule<T>
    {
        #region Constructors
        #endregion 

        #region IValidationRule

        public string Error { get; set; }

        public DataTypes DataType { get; set; } = DataTypes.Number;

        public string RangeError { get; set; }
         
        public bool AllowDecimal { get; set; } = true;

        public bool ValidateRange { get; set; }

        public decimal? MinValue { get; set; }

        public decimal? MaxValue { get; set; }


        public bool Validate(T value)
        {
            // Error is reset on every call, so a message from an earlier failing value does not
            // outlive a passing one.
            Error = string.Empty;
            if (value == null) return true;
            bool result = decimal.TryParse(value.ToString(), out decimal number);
            bool decimalValid = true;
            if(result && !AllowDecimal)
            {
                // The whole-number check parses the text again as a long, so "12" passes and
                // "12.5" fails. Text too large for long, such as 100000000000000000000, also fails
                // here although it is a valid decimal.
                decimalValid = long.TryParse(value.ToString(), out long _);
            }

            bool rangeValid = true;
            if (result && decimalValid && ValidateRange)
            {
                // Both bounds are inclusive, and either may be left null to skip it. With MinValue
                // 1 and MaxValue 10, the value 10 passes and 10.01 fails. MaxValue is checked only
                // if MinValue passed.
                if (MinValue != null) rangeValid = number >= (decimal)MinValue;
                if (rangeValid)
                {
                    if (MaxValue != null) rangeValid = number <= (decimal)MaxValue;
                }
            }

            // Only one message is kept. The order is range, then decimal point, then parse
            // failure. Text that fails to parse never reaches the other checks, so it gets
            // "Invalid number value.".
            if(!rangeValid)
            {
                Error = RangeError;
            } 
            else if (!decimalValid)
            {
                Error = "Invalid number value. Decimal point not allowed.";
            }
            else if (!result)
            {
                Error = "Invalid number value.";
            }
            return result && decimalValid && rangeValid;
        }

        #endregion
    }
}
