/*
 * Wraps a string for messenger delivery; receivers read it from Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class DocketConcurrencyErrorMessage : ValueChangedMessage<string>
    {
        public DocketConcurrencyErrorMessage(string value) : base(value)
        {
        }
    }
}
