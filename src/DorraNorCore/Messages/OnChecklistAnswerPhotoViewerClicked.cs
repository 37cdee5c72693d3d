/*
 * Messenger message whose payload is a ChecklistAnswerViewModel instead of a string, so recipients
 * get that view model from Value.
 */
using DorraNor.ViewModels.Checklist;
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace DorraNorCore.Messages
{
    public class OnChecklistAnswerPhotoViewerClicked : ValueChangedMessage<ChecklistAnswerViewModel>
    {
        public OnChecklistAnswerPhotoViewerClicked(ChecklistAnswerViewModel value) : base(value)
        {
        }
    }
}
