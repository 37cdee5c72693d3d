/*
 * Carries one string to messenger recipients, exposed through Value from ValueChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class DeclineShiftMessage : ValueChangedMessage<string>
    {
        public DeclineShiftMessage(string value) : base(value)
        {
        }
    }
}
