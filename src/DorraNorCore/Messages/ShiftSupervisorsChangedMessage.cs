/*
 * Messenger message with one string payload, kept by the base class and read through Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class ShiftSupervisorsChangedMessage : ValueChangedMessage<string>
    {
        public ShiftSupervisorsChangedMessage(string value) : base(value)
        {
        }
    }
}
