/*
 * Builds a checkbox tree of the current event's age categories with every weight category under
 * each, once, from the constructor. Unlike StartOrganizationModel, it neither filters by sortition
 * status nor catches exceptions. A failure while building a node therefore escapes the
 * constructor.
 */
using System.Linq;
using EvidenceTranserObjects;
using VelneTra.Context;
using AppContext = VelneTra.Context.AppContext;
using VelneTra.Dto;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace VelneTra.Models
{
    public sealed class StartSortitionModel
    {
        private readonly AppContext appContext = AppContext.GetInstance();
        private ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>> data = new ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>>();

        private ICommand cancelCommand;
        private ICommand startSortitionCommand;

        public StartSortitionModel()
        {
            LoadData();
        }

        public ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>> Categories
        {
            get { return data; }
        }
        public ICommand StartSortitionCommand
        {
            get { return startSortitionCommand; }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand; }
        }

        private void LoadData()
        {
            data.Clear();
            // ToList copies the age categories, so the loop runs over the copy rather than the
            // event's own collection.
            foreach (var ageCategory in appContext.CurrentEvent.AgeCategories.ToList())
            {
                TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo> c = new TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>(ageCategory);
                // A category without weight categories gets a whole-category SortitionInfo in
                // DataExtension, so its Caption can show that sortition's status.
                if (ageCategory.WeightCategories.Count == 0) // Všechny řady
                    c.DataExtension = new SortitionInfo(ageCategory, null);
                var r = ageCategory.WeightCategories.Select(wc => new TreeViewCheckedWrapper<SortitionInfo, SortitionInfo>(new SortitionInfo(ageCategory, wc))).ToList();
                // All weight categories become children, whatever their sortition status.
                c.Children = r;
                data.Add(c);
            }
        }
    }
}
