/*
 * Carries one answer in a checklist section together with the question settings needed to show and
 * check it: the answer as text, binary or signature data, a visibility link to another question,
 * required and range limits, photo rules and multi-choice options. Most ids are nullable, so
 * callers must handle absent values.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Checklist
{
    public class ChecklistAnswerModel
    {
        public int? ChecklistAnswerId { get; set; }

        public int? ChecklistSectionId { get; set; }

        public string Answer { get; set; }

        public int? ChecklistMultiChoiceAnswerId { get; set; }
        
        /// <summary>
        /// Raw bytes of the answer, kept beside the text Answer; either may be null.
        /// </summary>
        public byte[] AnswerBinary { get; set; }
        
        public string SignaturePoints { get; set; }
        
        public short? SortOrder { get; set; }
        
        // signature image url should not be used here, outside of server
        public string DrawingStorageUrl { get; set; }

        public int? ChecklistTemplateSectionId { get; set; }

        public int ChecklistQuestionId { get; set; }

        public LinkedItem ChecklistQuestion { get; set; }

        public string QuestionText { get; set; }

        public string AdditionalLabel { get; set; }

        public byte? TextLines { get; set; }

        public byte? ChecklistAnswerTypeId { get; set; }

        public int? ChecklistMultiChoiceId { get; set; }

        public int? VisibleQuestionId { get; set; }

        public string VisibleAnswerValue { get; set; }

        public bool IsRequired { get; set; }

        public bool IsRangeRequired { get; set; }

        /// <summary>
        /// MinimumValue and MaximumValue are nullable decimals, so either bound may be missing and
        /// a range check must handle one-sided limits.
        /// </summary>
        public decimal? MinimumValue { get; set; }

        public decimal? MaximumValue { get; set; }

        public string RangeWarning { get; set; }
        
        public bool AllowDecimal { get; set; }
        
        public bool AllowPhotos { get; set; }

        // Allow the use of the Devices camera roll as a source of photos
        public bool AllowChecklistCameraRoll { get; set; }

        public short? RequiredPhotos { get; set; }

        public string DefaultValue { get; set; }

        public string QuestionDrawingStorageUrl { get; set; }

        public string DrawingColor { get; set; }

        public string DocumentFileName { get; set; }

        public string DescriptionImageUrl { get; set; }

        public List<ChecklistAnswerPhotoModel> Photos { get; set; }
        /// <summary>
        /// Both lists are null until set, since the class never initialises them.
        /// </summary>
        public List<PhraseItemModel> AnswerChoices { get; set; }
    }
}
