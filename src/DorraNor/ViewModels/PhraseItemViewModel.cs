/*
 * Copies a PhraseItemModel into this bindable choice with Update, and builds a fresh model from
 * its current values with GetData.
 */
using System;
using RennoNia.Models;

namespace DorraNor.ViewModels
{
    /// <summary>
    /// One choice of a lookup list as shown in a checklist answer; OnSelectionChanged runs when the
    /// choice is ticked or cleared.
    /// </summary>
    public class PhraseItemViewModel : ViewModelBase
    {
        #region Private Members
        private bool _selected;
        #endregion

        #region Properties
        public int Id { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public Action OnSelectionChanged { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                // Notification and the callback run only on a real change, so setting the same
                // value twice reports once.
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged();
                    OnSelectionChanged?.Invoke();
                }
            }
        }
        #endregion

        #region Methods
        public void Update(PhraseItemModel model)
        {
            Id = model.Id;
            Text = model.Text;
            Value = model.Value;
            // Update goes through the Selected setter, so if OnSelectionChanged is already set it
            // fires here whenever the model's choice differs from the current one.
            Selected = model.Selected;
        }

        public PhraseItemModel GetData()
        {
            return new PhraseItemModel
            {
                Id = Id,
                Text = Text,
                Value = Value,
                Selected = Selected
            };
        }
        #endregion
    }
}
