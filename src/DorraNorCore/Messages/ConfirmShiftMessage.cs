/*
 * Message type whose constructor string becomes the inherited Value for anyone receiving it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class ConfirmShiftMessage : ValueChangedMessage<string>
    {
        public ConfirmShiftMessage(string value) : base(value)
        {
        }
    }
}
