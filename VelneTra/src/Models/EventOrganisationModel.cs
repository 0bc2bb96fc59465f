/*
 * Serves the event organisation view with the selected weight category sortition and the diploma
 * chosen for each finishing place. DiplomaContent and DiplomaText apply the same range filter and
 * ordering to the event's diploma definitions, so for a given place they pick the same diploma.
 * CountDiplomaOrder says how many places get one. All three read CurrentWeightCategorySortition,
 * which the parameterless constructor leaves null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Dto;
using VelneTra.Sortition;

namespace VelneTra.Models
{
    public class EventOrganisationModel
    {
        private readonly AppContext appContext = AppContext.GetInstance();

        private readonly IList<SortitionInfo> weightCategoryList = new List<SortitionInfo>();

        private ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>> data =
            new ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>>();

        public EventOrganisationModel()
        {
        }

        public EventOrganisationModel(List<SortitionInfo> weightCategories, SortitionInfo weightCategorySortitonDto)
        {
            WeightCategoryList = weightCategories;
            CurrentWeightCategorySortition = weightCategorySortitonDto;
        }

        public IList<SortitionInfo> WeightCategoryList { get; set; }
        public SortitionInfo CurrentWeightCategorySortition { get; set; }

        public ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>> Categories
        {
            get { return data; }
        }

        /// <summary>
        /// A diploma matches place order when OrderFrom is 0 or at most order, and OrderTo is 0 or
        /// at least order, so zero leaves that end open. Among the matches, the one with the
        /// highest OrderFrom wins. With ranges 0–3 and 2–2, place 2 gets the 2–2 diploma and place
        /// 3 the 0–3 one. With no match, the default id goes to GetDiploma.
        /// </summary>
        public byte[] DiplomaContent(int order)
        {
            var diplomaId =
                CurrentWeightCategorySortition.Sortition.Event.Diplomas.Where(d => (d.OrderFrom.Value == 0 || d.OrderFrom.Value <= order) && (d.OrderTo.Value == 0 || d.OrderTo.Value >= order)).OrderByDescending(d=>d.OrderFrom).Select(d => d.DiplomaId).FirstOrDefault();
            return appContext.EvidenceFacade.GetDiploma(diplomaId);
        }

        /// <summary>
        /// Makes the same choice as DiplomaContent and returns null when no diploma matches.
        /// </summary>
        public string DiplomaText(int order)
        {
            var text =
                CurrentWeightCategorySortition.Sortition.Event.Diplomas.Where(d => (d.OrderFrom.Value == 0 || d.OrderFrom.Value <= order) && (d.OrderTo.Value == 0 || d.OrderTo.Value >= order)).OrderByDescending(d => d.OrderFrom).Select(d => d.Text).FirstOrDefault();
            return text;
        }

        /// <summary>
        /// Returns 0 without a current sortition. If any diploma range has no upper end (OrderTo
        /// 0), the count is the sortition's number of winners. Otherwise it is the largest OrderTo,
        /// or 0 when the event has no diplomas.
        /// </summary>
        public int CountDiplomaOrder
        {
            get
            {
                if (CurrentWeightCategorySortition == null) return 0;
                if (CurrentWeightCategorySortition.Sortition.Event.Diplomas.Count(d => d.OrderTo.Value == 0) > 0) return CurrentWeightCategorySortition.Sortition.Winners.Count;
                return CurrentWeightCategorySortition.Sortition.Event.Diplomas.Select(d => d.OrderTo.Value).DefaultIfEmpty().Max();
            }
        }
    }
}
