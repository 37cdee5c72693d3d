/*
 * Messenger message type holding a single string; its constructor hands the value to the
 * ValueChangedMessage base.
 */
using DorraNor.ViewModels.Checklist;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class DeleteChecklistSectionConfirmationMessage : ValueChangedMessage<string>
    {
        public DeleteChecklistSectionConfirmationMessage(string value) : base(value)
        {
        }
    }
}
