/*
 * Flattens a sortition into its weight category caption and its winner list, for printing results.
 */
using System.Collections.Generic;
using Sortition;
using EvidenceTranserObjects;

namespace VelneTra.Dto
{
    public class PrintResultWeightCategoryDto
    {
        public string WeightCategoryCaption { get; set; }
        public List<WinnerOrderDto> Winners { get; set; }
        public PrintResultWeightCategoryDto(ISortition sortition)
        {
            this.WeightCategoryCaption = sortition.WeightCategory.Caption;
            // The cast needs Winners to be a List<WinnerOrderDto> at runtime, or the constructor
            // throws.
            this.Winners = (List<WinnerOrderDto>)sortition.Winners;
        }
    }
}
