/*
 * Wraps each PrintClubDto of the given list, in order, in a TreeViewSelectedWrapper and exposes
 * the wrappers through an ObservableCollection. The property is named SortitionInfos although it
 * holds the club wrappers. Wrappers start unchecked with no children.
 */
using EvidenceTranserObjects;
using VelneTra.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VelneTra.Models
{
    public class SelectPrintClubsModel
    {
        private ObservableCollection<TreeViewSelectedWrapper<PrintClubDto, PrintClubDto>> data = new ObservableCollection<TreeViewSelectedWrapper<PrintClubDto,PrintClubDto>>();

        public SelectPrintClubsModel(IList<PrintClubDto> list)
        {
            foreach (PrintClubDto club in list)
            {
                TreeViewSelectedWrapper<PrintClubDto, PrintClubDto> newPrintSortitionInfo = new TreeViewSelectedWrapper<PrintClubDto, PrintClubDto>(club);
                data.Add(newPrintSortitionInfo);
            }
        }

        public ObservableCollection<TreeViewSelectedWrapper<PrintClubDto, PrintClubDto>> SortitionInfos
        {
            get { return data; }
        }
       
    }
}
