/*
 * A node of a checkable tree for data binding: it wraps one DTO of type T, holds child nodes of
 * type K, and raises PropertyChanged through ViewModelBase. When the wrapped object is a
 * SortitionInfo, its caption, colour, enabled state and checking depend on that info. A missing
 * Sortition marks the node unprintable in red, and a node with no logged-in users cannot stay
 * checked. Setting IsChecked pushes the resulting state down to all descendants.
 */
using EvidenceTranserObjects;
using System.Collections.Generic;
using System.Windows.Media;

namespace VelneTra.Models
{
    public  class TreeViewSelectedWrapper<T,K> : ViewModelBase where T : BaseDto where K : BaseDto
    {

        private readonly T data = default(T);
        private bool isChecked = false;
        private List<TreeViewSelectedWrapper<K, K>> children = new List<TreeViewSelectedWrapper<K, K>>();

        public TreeViewSelectedWrapper(T data)
        {
            this.data = data;
        }

        public List<TreeViewSelectedWrapper<K, K>> Children
        {
            get
            {
                return children;
            }
            set
            {
                children = value;
                OnPropertyChanged("Children");
            }
        }

        public T Data
        {
            get{ return data;}
        }
        public int Id
        {
            get { return data.Id; }
        }

        public string Caption
        {
            get{
                string result = data.Caption;
                if (data is Dto.SortitionInfo)
                {
                    Dto.SortitionInfo printSortitionInfo = data as Dto.SortitionInfo;
                    result = string.Format("{0}{1}", result, printSortitionInfo.Sortition == null ? " (nelze tisknout)" : "");
                }
                return result;
            }
        }
         
        public bool IsChecked
        {
            get { return  isChecked;  }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        public SolidColorBrush Color
        {
            get 
            {
                if (!(data is Dto.SortitionInfo))
                {
                    return Brushes.Black;
                }
                // The cast through object lets the generic data be converted to SortitionInfo.
                return ((Dto.SortitionInfo)(object)data).Sortition == null ? Brushes.Red : Brushes.Black;
            }
        }

        public bool IsEnabled
        {
            get
            {
                bool isEnabled = true;
                if (data is Dto.SortitionInfo)
                {
                    Dto.SortitionInfo printSortitionInfo = data as Dto.SortitionInfo;
                    // A sortition with no logged-in users, or one whose Sortition does not allow
                    // changes, is shown disabled; any other data type is always enabled.
                    if(printSortitionInfo.LoggedInUsers.Count == 0)
                        isEnabled = false;
                    if (printSortitionInfo.Sortition !=null )
                    {
                        if (!printSortitionInfo.Sortition.ChangesAllowed)
                            isEnabled = false;
                    }
                }
                return isEnabled;
            }
        }

        private void SetIsChecked(bool value, bool updateChildren, bool updateParent)
        {            
            // Returning early on an unchanged value avoids a repeated notification and ends the
            // recursion into children.
            if (value == isChecked)
                return;
            isChecked = value;
            if (isChecked)
            {
                if (data is Dto.SortitionInfo)
                {
                    Dto.SortitionInfo printSortitionInfo = data as Dto.SortitionInfo;
                    // A SortitionInfo without logged-in users refuses the check: isChecked drops
                    // back to false, the children are set to false too, and the notification below
                    // makes the bound checkbox show unchecked again. For example, checking a
                    // category with 0 logged-in users leaves IsChecked false.
                    isChecked = printSortitionInfo.LoggedInUsers.Count == 0 ? false : true;
                }
            }
            if (updateChildren)
                Children.ForEach(c => c.SetIsChecked(isChecked, true, false));            
            OnPropertyChanged("IsChecked");
        }
    }
}
