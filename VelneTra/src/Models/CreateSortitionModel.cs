/*
 * Holds the sortition infos offered for creating sortitions, the currently selected one, and the
 * event open in the application context.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Dto;
using VelneTra.Exceptions;
using VelneTra.Helpers;
using VelneTra.Localization;
using VelneTra.Sortition;
using Sortition;
using Sortition.Dto;
using Sortition.Implementation;
using Sortition.Implementation.SingleElimination;

namespace VelneTra.Models
{
    public class CreateSortitionModel
    {
        private readonly IList<SortitionInfo> sortitionInfoList = new List<SortitionInfo>();
        private readonly AppContext appContext = AppContext.GetInstance();
        private SortitionInfo currentCategorySortiton;
        private ISortition sortition;

        /// <summary>
        /// The list passed in replaces the one from the field initializer, so a null argument
        /// leaves SortitionInfoList null.
        /// </summary>
        public CreateSortitionModel(IList<SortitionInfo> sortitionInfoList, SortitionInfo currentCategory)
        {
            this.sortitionInfoList = sortitionInfoList;
            currentCategorySortiton = currentCategory;
        }

        public IList<SortitionInfo> SortitionInfoList
        {
            get { return sortitionInfoList; }
        }

        public SortitionInfo CurrentSortitionInfo
        {
            get { return currentCategorySortiton; }

            // The selection can change without touching the list, and nothing checks that the new
            // value belongs to it.
            set { currentCategorySortiton = value; }
        }

        public EventDto CurrentEventDto
        {
            get { return appContext.CurrentEvent; }
        }
    }
}
