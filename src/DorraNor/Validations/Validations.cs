/*
 * Declares contracts for an object that validates itself and can clear its rules and errors, and
 * for a typed rule that checks one value.
 */
using RennoNia.Models;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{
    public interface IValidate
    {
        bool IsValid { get; }
        bool Validate();
        void ClearValidationRules();
        void ClearErrors();
    }

    public interface IValidationRule<T>
    {
        DataTypes DataType { get; set; }
        bool Validate(T value);
        string Error { get; set; }
    }
}
