/*
 * String-carrying messenger message; the base class exposes the constructor argument as Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class ShiftCreatedMessage : ValueChangedMessage<string>
    {
        public ShiftCreatedMessage(string value) : base(value)
        {
        }
    }
}
