/*
 * Posts a string through the messenger; the ValueChangedMessage base stores it and exposes it as
 * Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class PushNotificationRegistrationCompletedMessage : ValueChangedMessage<string>
    {
        public PushNotificationRegistrationCompletedMessage(string value) : base(value)
        {
        }
    }
}
