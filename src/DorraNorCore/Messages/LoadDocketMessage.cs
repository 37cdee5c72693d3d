/*
 * String-valued messenger message; the constructor forwards its argument to the base Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class LoadDocketMessage : ValueChangedMessage<string>
    {
        public LoadDocketMessage(string value) : base(value)
        {
        }
    }
}
