/*
 * Decides whether a required value has been supplied, with "supplied" meaning something different
 * for each DataType. Text must be non-blank, and a drop-down must hold a phrase item with a
 * non-empty Value. Option and tick-box lists need at least one selected item. Null fails whenever
 * the rule is enabled, and every value passes when it is disabled.
 */
using System.Linq;
using RennoNia.Models.Enums;
using DorraNor.ViewModels;

namespace DorraNor.Validations
{
    public class RequiredValidationRule<T> : IValidationRule<T>
    {
        #region Constructors
        public RequiredValidationRule()
        {
            // Rules start enabled, so a rule created without further setup always enforces
            // presence.
            Enabled = true;
        }
        #endregion

        #region IValidationRule
        public DataTypes DataType { get; set; }

        public string Error { get; set; }

        public bool Enabled { get; set; }

        public bool Validate(T value)
        {
            if (Enabled)
            {
                if (value == null) return false;
                bool valid = true;
                // Any DataType without a case below accepts every non-null value, because valid
                // starts true.
                switch (DataType)
                {
                    case DataTypes.Text:
                    case DataTypes.TextMultiLine:
                        // The text is trimmed first, so whitespace-only input such as "   " counts
                        // as missing.
                        if (string.IsNullOrEmpty(value.ToString().Trim())) valid = false;
                        break;
                    case DataTypes.DropDownList:
                        string dropDownTextValue = null;
                        // Only the two phrase item types are recognised. For any other T the text
                        // stays null, so the drop-down check fails.
                        if (typeof(T) == typeof(PhraseItemViewModel))
                        {
                            dropDownTextValue = (value as PhraseItemViewModel)?.Value;
                        }
                        else if (typeof(T) == typeof(RennoNia.Models.PhraseItemModel))
                        {
                            dropDownTextValue = (value as RennoNia.Models.PhraseItemModel)?.Value;
                        }
                        if (string.IsNullOrEmpty(dropDownTextValue)) valid = false;
                        break;
                    case DataTypes.OptionButtons:
                    case DataTypes.MultiSelectTickBoxes:
                        // Only an ObservableRangeCollection of PhraseItemViewModel is accepted,
                        // and any other type fails. An empty collection also fails because Any
                        // finds no selected item.
                        if (value is MvvmHelpers.ObservableRangeCollection<PhraseItemViewModel> options)
                        {
                            if (!options.Any(v => v.Selected)) valid = false;
                        }
                        else
                        {
                            valid = false;
                        }
                        break;
                }
                return valid;
            }
            else
            {
                return true;
            }
        }
        #endregion
    }
}
