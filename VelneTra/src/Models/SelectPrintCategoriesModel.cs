/*
 * Wraps each SortitionInfo of the given list, in list order, in a TreeViewSelectedWrapper and
 * keeps the wrappers in an ObservableCollection that SortitionInfos exposes for binding. The
 * wrappers start unchecked with no children, and a null list makes the constructor throw.
 */
using EvidenceTranserObjects;
using VelneTra.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelneTra.Models
{
    public class SelectPrintCategoriesModel
    {
        private ObservableCollection<TreeViewSelectedWrapper<SortitionInfo, SortitionInfo>> data = new ObservableCollection<TreeViewSelectedWrapper<SortitionInfo, SortitionInfo>>();

        public SelectPrintCategoriesModel(IList<SortitionInfo> list)
        {
            foreach (SortitionInfo info in list)
            {
                TreeViewSelectedWrapper<SortitionInfo, SortitionInfo> newPrintSortitionInfo = new TreeViewSelectedWrapper<SortitionInfo, SortitionInfo>(info);
                data.Add(newPrintSortitionInfo);
            }
        }

        public ObservableCollection<TreeViewSelectedWrapper<SortitionInfo, SortitionInfo>> SortitionInfos
        {
            get { return data; }
        }
       
    }
}
