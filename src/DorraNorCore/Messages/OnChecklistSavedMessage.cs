/*
 * Messenger message holding a string, handed to the base and read back as Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class OnChecklistSavedMessage : ValueChangedMessage<string>
    {
        public OnChecklistSavedMessage(string value) : base(value)
        {
        }
    }
}
