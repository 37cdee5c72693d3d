using RennoNia.Models;
using RennoNia.Models.Enums;

namespace DorraNor.Validations
{
    public interface IValidationRule<T>
    {
        DataTypes DataType { get; set; }
        /// <summary>
        /// Returns false when the value fails this rule; Error holds the message to show.
        /// </summary>
        bool Validate(T value);
        string Error { get; set; }
    }
}
