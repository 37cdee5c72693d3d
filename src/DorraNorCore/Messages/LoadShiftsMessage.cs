/*
 * Carries a string through the messenger, stored by the base as Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class LoadShiftsMessage : ValueChangedMessage<string>
    {
        public LoadShiftsMessage(string value) : base(value)
        {
        }
    }
}
