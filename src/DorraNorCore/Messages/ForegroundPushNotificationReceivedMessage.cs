/*
 * Messenger message with a string payload that the base class stores and exposes as Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class ForegroundPushNotificationReceivedMessage : ValueChangedMessage<string>
    {
        public ForegroundPushNotificationReceivedMessage(string value) : base(value)
        {
        }
    }
}
