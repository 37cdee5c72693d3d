/*
 * Messenger message carrying a string payload, read by receivers from the inherited Value
 * property.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class ApproveDocketConfirmationMessage : ValueChangedMessage<string>
    {
        public ApproveDocketConfirmationMessage(string value) : base(value)
        {
        }
    }
}
