/*
 * One template question paired with its answer slot: ids, answer type as a byte, question text,
 * default and current value, a visibility link, required and range settings, photo rules and
 * multi-choice options.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Checklist
{
    public class ChecklistQuestionAnswerModel
    {
        public int ChecklistQuestionId { get; set; }

        public int ChecklistTemplateSectionId { get; set; }

        /// <summary>
        /// Non-nullable byte, so an unset value reads as 0 rather than null.
        /// </summary>
        public byte ChecklistAnswerTypeID { get; set; }

        // Returned as blank (nothing yet submitted)
        public int? ChecklistAnswerId { get; set; }

        public string QuestionText { get; set; }

        public string AdditionalLabel { get; set; }

        public string DefaultValue { get; set; }

        // Old appipad Value field - used in different formats
        public string Value { get; set; }

        public int? ChecklistMultiChoiceAnswerId { get; set; } //Is Answer Id for Multi Choice List Answer

        public int? VisibleQuestionId { get; set; }

        public string VisibleAnswerValue { get; set; }

        /// <summary>
        /// Unlike ChecklistAnswerModel, the range bounds are strings here, so they must be parsed
        /// before any numeric comparison.
        /// </summary>
        public string MinimumValue { get; set; }

        public string MaximumValue { get; set; }

        public bool IsRequired { get; set; }

        public bool IsRangeRequired { get; set; }

        public string RangeWarning { get; set; }

        public bool AllowPhotos { get; set; }

        public short? RequiredPhotos { get; set; }

        public List<PhraseItemModel> AnserChoices { get; set; }
    }
}
