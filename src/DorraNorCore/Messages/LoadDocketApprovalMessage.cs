/*
 * Sends one string through the messenger; the base class keeps it in Value.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class LoadDocketApprovalMessage : ValueChangedMessage<string>
    {
        public LoadDocketApprovalMessage(string value) : base(value)
        {
        }
    }
}
