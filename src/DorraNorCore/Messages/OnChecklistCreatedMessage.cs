/*
 * Carries an int rather than a string; recipients read it from Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class OnChecklistCreatedMessage : ValueChangedMessage<int>
    {
        public OnChecklistCreatedMessage(int value) : base(value)
        {
        }
    }
}
