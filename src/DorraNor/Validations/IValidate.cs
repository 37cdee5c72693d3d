namespace DorraNor.Validations
{
    /// <summary>
    /// Implemented by objects that check their own state; IsValid reflects the last Validate
    /// result.
    /// </summary>
    public interface IValidate
    {
        bool IsValid { get; }
        bool Validate();
        void ClearValidationRules();
        void ClearErrors();
    }
}
