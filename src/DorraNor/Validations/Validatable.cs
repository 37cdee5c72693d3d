using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;

namespace DorraNor.Validations
{
    /// <summary>
    /// A value with its validation rules; Errors holds the messages of the rules that failed at the
    /// last Validate, which the views bind through FirstValidationErrorConverter.
    /// </summary>
    public class Validatable<T> : BindableObject, IValidate
    {
        #region Private Members
        private T _value;
        private List<string> _errors = new List<string>();
        private bool _isValid = true;
        #endregion

        #region Properties
        public List<IValidationRule<T>> ValidationRules { get; } = new List<IValidationRule<T>>();

        /// <summary>
        /// Runs after every set of Value, including a set to null.
        /// </summary>
        public Action OnValueChanged { get; set; }

        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged();
                OnValueChanged?.Invoke();
            }
        }

        public List<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                OnPropertyChanged();
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region IValidate
        public bool Validate()
        {
            Errors = ValidationRules.Where(r => !r.Validate(Value)).Select(r => r.Error).ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }

        public void ClearValidationRules()
        {
            ValidationRules.Clear();
        }

        public void ClearErrors()
        {
            Errors = new List<string>();
            IsValid = true;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Turns the required rules on or off; a rule that is off lets every value pass.
        /// </summary>
        public void SetRequired(bool required)
        {
            foreach (var rule in ValidationRules.OfType<RequiredValidationRule<T>>())
            {
                rule.Enabled = required;
            }
        }
        #endregion
    }
}
