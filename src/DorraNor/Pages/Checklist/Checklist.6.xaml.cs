using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using DorraNor.Messages.Checklist;
using DorraNor.Models;
using DorraNor.Popup;
using DorraNor.Popup.Checklist;
using DorraNor.ViewModels.Checklist;
using DorraNor.ViewModels.General;

namespace DorraNor.Pages.Checklist
{
    [QueryProperty(propertyName: "ChecklistId", queryId: "checklistId")]
    [QueryProperty(propertyName: "SupervisorTeamLeaderEdit", queryId: "supervisorTeamLeaderEdit")]
    public partial class Checklist : ContentPage
    {
        public Checklist()
        {
            this.InitializeComponent();

            //main list
            if (BindingContext is ChecklistViewModel checklistViewModel)
            {
                // The collection must be assigned before the queued handlers are attached to its
                // events.
                checklistViewModel.ParentPageCollection = collectionView;

                #region HELPER ANSWER METHODS
                // The handlers are attached inside a queued dispatch, so they are attached only
                // after the constructor returns; an event raised before then is not handled here.
                checklistViewModel.ParentPageCollection.Dispatcher.Dispatch(() =>
                {
                    // Recursive method to hide old triggers which corresponds to the new trigger. Old trigger could consist of any subquestions inside subquestion(
                    // Api doesn't check in subquestions. It could be brackets with many children
                    void HideOldTriggersForOldChoice(ObservableRangeCollection<ChecklistAnswerViewModel> answers, long oldChoiceId)
                    {
                        // Because nothing was choosed (zero phrase item id) no need to handle - any other call would run this
                        if (oldChoiceId == 0)
                        {
                            // Id 0 means that no choice was made, so there are no triggers to
                            // hide.
                            return;
                        }

                        foreach (var answer in answers)
                        {
                            // Handling a trigger matching the given choice ID
                            if (answer.TriggerWhenChoiceId != null)
                            {
                                if (answer.TriggerWhenChoiceId.Any(x => x == oldChoiceId))//There can be multi triggers
                                {
                                    answer.IsVisible = false;
                                }
                            }

                            // Recursively handle children if they exist
                            if (answer.Children != null && answer.Children.Any())
                            {
                                // The new choiceId could be the same but in different children, so we need to check all the children recursively. We cannot be sure they all have new value
                                HideOldTriggersForOldChoice(answer.Children, oldChoiceId);
                            }
                        }
                    }

                    void ActivateNewTriggers(ObservableRangeCollection<ChecklistAnswerViewModel> answers, long newChoiceId)
                    {
                        // Because nothing was choosed (zero phrase item id) no need to handle - any other call would run this
                        if (newChoiceId == 0)
                        {
                            // With id 0 nothing can match, so nothing is shown.
                            return;
                        }

                        // Looping through the answers to should become visible.
                        //The chosen choice can be in any of the children, we loop through all
                        //NOTE !!! It can only work with if it is parent > child > subchild, not parent > child > parent
                        foreach (var answer in answers)
                        {
                            // If the trigger answer's trigger doesn't match the given choice nor is any of the children, we go do recursive
                            if (answer.TriggerWhenChoiceId == null || !answer.TriggerWhenChoiceId.Any(x => x == newChoiceId))
                            {
                                // Recursion only goes into answers whose trigger does not match. A
                                // matching answer is shown, but its children keep their current
                                // visibility.
                                ActivateNewTriggers(answer.Children, newChoiceId);
                            }
                            else //this answer is already active, no need to go to children as we know, that they have inside no trigger, that would match the curren choiceId
                            {
                                answer.IsVisible = true;
                            }
                        }
                    }

                    void CheckValidation(ObservableRangeCollection<ChecklistAnswerViewModel> answers)//Validation is checking currently only if the question is visible
                    {
                        //Checking if all visible answers have answers choiced
                        foreach (var answer in answers)
                        {
                            if (answer.AnswerChoices != null)//should be always
                            {
                                //Each new answer choice should revalidate the given question.
                                //I had a problem with IsVisible. When a question turned to not visible, validation was not revalidated.
                                //When a question turned to visible, the validatem was revalidated instantly due to selected radio etc 
                                //Solution: reset the validation errors if the question has become not visible (the case)
                                if (answer.IsVisible)
                                {
                                    // Errors are cleared only when every top-level choice has a
                                    // selected item among itself and its visible descendants.
                                    // Otherwise the existing errors are kept, not replaced.
                                    answer.AnswerChoices.Errors = answer.AnswerChoices.Value.All(x => x.FlatTree(x => x.Children.Where(z => z.IsVisible)).ToList().Any(z => z.IsSelected)) ? new List<string>() : answer.AnswerChoices.Errors;
                                }
                                else
                                {
                                    // A hidden question is not revalidated later, so its errors
                                    // are cleared here. Otherwise they would stay after it
                                    // disappears.
                                    answer.AnswerChoices.Errors = new List<string>();
                                }
                            }

                            // Only visible children are descended into. Answers under a hidden
                            // child keep whatever errors they had before.
                            var visibleChildren = answer.Children.Where(x => x.IsVisible).ToList();
                            CheckValidation(new ObservableRangeCollection<ChecklistAnswerViewModel>(visibleChildren));
                        }
                    }
                    #endregion

                    void HandleAnswers(ObservableRangeCollection<ChecklistAnswerViewModel> answers, long oldChoiceId, long newChoiceId)
                    {
                        // Hiding runs before activating, so an answer whose triggers list both the
                        // old and the new choice ends up visible. Validation runs last, so it sees
                        // the final visibility.
                        HideOldTriggersForOldChoice(answers, oldChoiceId); //-----Get rid of changes on UI
                        ActivateNewTriggers(answers, newChoiceId); //--------Get rid of changes on UI
                        CheckValidation(answers); //-----Get rid of changes on UI
                    }

                    void HandleAnswerChoiceClicked(ChecklistAnswerViewModel currentAnswer)
                    {
                        if (currentAnswer.AnswerChoices.Value != null)
                        {
                            //Getting phrase item id. Either it had value before (not default, not changed), or it is chosed new one

                            var phraseItemId = currentAnswer.AnswerChoices.Value.Any(x => x.FlatTree(y => y.Children).Any(z => z.IsSelected)) ? currentAnswer.AnswerChoices.Value.FirstOrDefault().FlatTree(x => x.Children).First(x => x.IsSelected).Id : 0;

                            var phraseItem = currentAnswer.AnswerChoices.Value.FirstOrDefault().FlatTree(x => x.Children).FirstOrDefault(x => x.Id == phraseItemId);

                            var oldChoiceId = currentAnswer.AnswerChoiceId;

                            //Check if the phraseitem is zero - nothing was chosen, we choose it to hide old triggers
                            currentAnswer.AnswerChoiceId = phraseItem?.Id ?? 0; //we have to clear not only visual (radio/checkbox) but also dataBindings so that current choices
                                                                                //is reseted. We need to reset value to zero (nothing is choosed)

                            //main list has its own IsVisible=True, therefore no need to handle. but hide technically anything next.
                            var childrenListResult = new ObservableRangeCollection<ChecklistAnswerViewModel>() { currentAnswer };

                            HandleAnswers(childrenListResult, oldChoiceId, phraseItemId);//in case we chose zero (nothing was chosen), start hiding all triggers.
                        }
                    }

                    #region ANSWER CHOICES EVENTS
                    checklistViewModel.ParentPageCollection.ParentAnswerChoiceChoicedEvent += (_, parentCurrentAnswer) =>
                    {
                        var childrenListResult = new ObservableRangeCollection<ChecklistAnswerViewModel>() { parentCurrentAnswer };

                        // The same id is passed as both old and new. The answers triggered by the
                        // current choice are hidden and then shown again, and the subtree is
                        // revalidated, without the stored choice being changed.
                        HandleAnswers(childrenListResult, parentCurrentAnswer.AnswerChoiceId, parentCurrentAnswer.AnswerChoiceId);
                    };

                    checklistViewModel.ParentPageCollection.ChildAnswerChoiceChoicedEvent += (_, child) =>
                    {
                        // This expects at least one selected item in the first choice's tree.
                        // First throws if none is selected.
                        var newPhraseItemId = child.AnswerChoices.Value.FirstOrDefault().FlatTree(x => x.Children).First(x => x.IsSelected).Id;
                        // Only the child's own subtree is hidden, shown and revalidated; its
                        // siblings are left as they are.
                        HandleAnswers(child.Children, child.AnswerChoiceId, newPhraseItemId);//Only its children are affected
                    };
                    #endregion

                    #region HANDLE ANSWER CHOICES
                    checklistViewModel.ParentPageCollection.HandleAnswerChoiceClicked += (_, currentAnswer) => HandleAnswerChoiceClicked((ChecklistAnswerViewModel)currentAnswer);
                });
                #endregion

            }
        }

        protected override async void OnNavigatedTo(NavigatedToEventArgs args)
        {
            // The base call and the keyboard hiding are queued on the main thread, so they run
            // after this method returns.
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                base.OnNavigatedTo(args);
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            });
        }

       
        #region QUERY PROPERTIES
        public string ChecklistId
        {
            set
            {
                var vm = (ChecklistViewModel)BindingContext;
                // A value that is not numeric sends no request, and the checklist is not loaded.
                if (long.TryParse(value, out var jobTypeId))
                {
                    WeakReferenceMessenger.Default.Send(new ChecklistWithChecklistsRequestMessage(vm, id: jobTypeId));
                }
            }
        }

        public string SupervisorTeamLeaderEdit
        {
            set
            {
                var vm = (ChecklistViewModel)BindingContext;
                // A value that cannot be parsed leaves the current edit mode unchanged.
                if (bool.TryParse(value, out var supervisorTeamLeaderEdit)) vm.SupervisorTeamLeaderEdit = supervisorTeamLeaderEdit;
            }
        }
        #endregion
    }
}
