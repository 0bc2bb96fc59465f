/*
 * Builds a checkbox tree of the current event's age categories. Under each it lists only the
 * weight categories whose sortition exists and has a non-zero status. The tree is filled once,
 * from the constructor, and an age category whose processing throws is left out rather than
 * stopping the load.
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
    public class StartOrganizationModel
    {
        private readonly AppContext appContext = AppContext.GetInstance();
        private ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>> data = new ObservableCollection<TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>>();

        private ICommand cancelCommand;
        private ICommand startSortitionCommand;

        public StartOrganizationModel()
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
            foreach (var ageCategory in appContext.CurrentEvent.AgeCategories)
            {
                // An exception while wrapping this age category is swallowed. The category is then
                // missing from the tree, since data.Add comes last.
                try
                {
                    var c = new TreeViewCheckedWrapper<AgeCategoryDto, SortitionInfo>(ageCategory);
                    // An age category without weight categories carries a SortitionInfo for the
                    // whole category in DataExtension, which the wrapper's Caption uses for the
                    // status text.
                    if (ageCategory.WeightCategories.Count == 0) // Všechny řady
                        c.DataExtension = new SortitionInfo(ageCategory, null);
                    var r = ageCategory.WeightCategories.Select(wc => new TreeViewCheckedWrapper<SortitionInfo, SortitionInfo>(new SortitionInfo(ageCategory, wc))).ToList();
                    // Only children with an existing sortition whose status is not the enum's zero
                    // value stay; the others are built and then dropped.
                    c.Children = r.Where(wc => wc.Data.Sortition != null && wc.Data.Sortition.Status != 0).ToList();
                    data.Add(c);
                }
                catch
                {
                }
            }
        }
    }
}
