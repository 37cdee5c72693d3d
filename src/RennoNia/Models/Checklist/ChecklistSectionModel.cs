/*
 * One section of a checklist with its template section link, number and text, repeat settings in
 * AllowMultiple and MultiNumber, a visibility link, TC edit flags, creator and its answers.
 */
using System.Collections.Generic;
using RennoNia.Models.Core;

namespace RennoNia.Models.Checklist
{
    public class ChecklistSectionModel
    {
        public int? ChecklistSectionId { get; set; }

        public int ChecklistId { get; set; }

        public int ChecklistTemplateSectionId { get; set; }
        
        public short? SectionNumber { get; set; }

        public string SectionText { get; set; }

        public bool AllowMultiple { get; set; }
        
        public short? MultiNumber { get; set; }
        
        public int? VisibleQuestionId { get; set; }

        public string VisibleAnswerValue { get; set; }

        public bool EditableByTC { get; set; }

        public bool AllowMultiplePerTC { get; set; }

        public int? CreatedByEmployeeID { get; set; }

        /// <summary>
        /// Null unless set, as the class does not create the list.
        /// </summary>
        public List<ChecklistAnswerModel> Answers { get; set; }
    }
}
