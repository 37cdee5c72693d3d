/*
 * Messenger message whose only data is the string held in Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class NoLinkedShiftsMessage : ValueChangedMessage<string>
    {
        public NoLinkedShiftsMessage(string value) : base(value)
        {
        }
    }
}
