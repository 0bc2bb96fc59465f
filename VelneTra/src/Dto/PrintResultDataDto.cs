/*
 * Groups a flat list of sortition infos into a print model: the event, then age categories, then
 * one weight-category entry per sortition. PrintResultDataDto takes the event from the first item.
 * For each item, it appends a weight-category entry to the age-category group with the same parent
 * id. A group is created the first time its id is seen, so groups keep the order in which they
 * first appear.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;
using Sortition;
using Sortition.Model;

namespace VelneTra.Dto
{
    public class PrintResultAgeCategoryDto 
    {
        public int AgeCategoryId { get; set; }
        public string AgeCategoryCaption { get; set; }
        public List<PrintResultWeightCategoryDto> PrintResultWeightCategories { get; set; }

        /// <summary>
        /// Creates the group with this first sortition already added as its only weight-category
        /// entry.
        /// </summary>
        public PrintResultAgeCategoryDto(SortitionInfo wc)
        {
            AgeCategoryId = wc.ParentAgeCategory.Id;
            AgeCategoryCaption = wc.ParentAgeCategory.Caption;

            PrintResultWeightCategories = new List<PrintResultWeightCategoryDto>();
            PrintResultWeightCategories.Add(new PrintResultWeightCategoryDto(wc.Sortition));
        }

        public void AddPrintResultWeightCategory(SortitionInfo wc)
        {
            PrintResultWeightCategories.Add(new PrintResultWeightCategoryDto(wc.Sortition));
        }
    }

    public class PrintResultDataDto 
    {
        public string EventCaption { get; set; }
        public int EventId { get; set; }
        public List<PrintResultAgeCategoryDto> PrintResultAgeCategories { get; set; }

        public PrintResultDataDto(List<SortitionInfo> weghtCategories)
        {
            // An empty list returns early: PrintResultAgeCategories stays null and the event
            // fields keep their defaults.
            if (weghtCategories.Count == 0) return;

            EventId = weghtCategories[0].Sortition.Event.Id;
            EventCaption = weghtCategories[0].Sortition.Event.Caption;

            PrintResultAgeCategories = new List<PrintResultAgeCategoryDto>();

            foreach (SortitionInfo wc in weghtCategories)
            {
                bool found = false;
                // Linear scan by parent age category id; for example, ids 3, 5, 3 give group 3
                // with two entries, then group 5 with one.
                foreach (PrintResultAgeCategoryDto ac in PrintResultAgeCategories)
                {
                    if (ac.AgeCategoryId == wc.ParentAgeCategory.Id)
                    {
                        found = true;
                        ac.AddPrintResultWeightCategory(wc);
                        break;
                    }
                }

                if (!found)
                {
                    PrintResultAgeCategoryDto ac = new PrintResultAgeCategoryDto(wc);
                    PrintResultAgeCategories.Add(ac);
                }
            }
        }
    }
}
