/*
 * Wraps a DTO as a checkbox tree node whose children wrap the extension type K. When the wrapped
 * data, or failing that DataExtension, is a SortitionInfo with a sortition, the caption gets a
 * Czech status suffix. A SortitionInfo node is disabled when no users are logged in to it or its
 * sortition does not allow changes, and checking it is refused when no users are logged in.
 * Setting IsChecked cascades the resulting state to the children.
 */
using System.Collections.Generic;
using EvidenceTranserObjects;
using VelneTra.Dto;

namespace VelneTra.Models
{
    public class TreeViewCheckedWrapper<T, K> : ViewModelBase where T : BaseDto where K : BaseDto
    {
        private readonly T data = null;
        private bool isChecked = false;
        /// <summary>
        /// Children use K as both their data type and their extension type.
        /// </summary>
        private List<TreeViewCheckedWrapper<K, K>> children = new List<TreeViewCheckedWrapper<K, K>>();

        public TreeViewCheckedWrapper(T data)
        {
            this.data = data;
        }

        public List<TreeViewCheckedWrapper<K, K>> Children
        {
            get { return children; }
            set { children = value; OnPropertyChanged("Children"); }
        }

        public T Data
        {
            get { return data; }
        }

        public int Id
        {
            get
            {
                return data.Id;
            }
        }

        public K DataExtension { get; set; }

        /// <summary>
        /// Appends a status for four values: a Running sortition turns caption X into "X
        /// (Probíhá)". Any other status adds nothing, and the caption is returned unchanged when no
        /// SortitionInfo or sortition is found.
        /// </summary>
        public string Caption
        {
            get
            {
                string caption = data.Caption;
                var info = data as SortitionInfo ?? DataExtension as SortitionInfo;
                if (info != null && info.Sortition != null)
                {
                    string status = string.Empty;
                    switch (info.Sortition.Status)
                    {
                        case ZaldaRel.Sortition.Model.SortitionStatusEnum.Finshed:
                            status = " (Dokončeno)";
                            break;
                        case ZaldaRel.Sortition.Model.SortitionStatusEnum.Running:
                            status = " (Probíhá)";
                            break;
                        case ZaldaRel.Sortition.Model.SortitionStatusEnum.Incomplete:
                            status = " (Nekompletní)";
                            break;
                        case ZaldaRel.Sortition.Model.SortitionStatusEnum.ReadyForRace:
                            status = " (Připraveno na závody)";
                            break;
                    }
                    caption = string.Format("{0}{1}", caption, status);
                }
                return caption;
            }
        }

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                SetIsChecked(value, true, true);
            }
        }

        /// <summary>
        /// Data that is not a SortitionInfo is always enabled. A SortitionInfo is disabled when it
        /// has no logged-in users, and also when its sortition exists and ChangesAllowed is false.
        /// A missing sortition alone does not disable it.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                bool value = true;
                SortitionInfo info = data as SortitionInfo;
                if (info != null)
                {
                    if (info.LoggedInUsers.Count < 1)
                        value = false;
                    if (info.Sortition != null)
                    {
                        if (!info.Sortition.ChangesAllowed)
                            value = false;
                    }
                }
                return value;
            }
        }

        /// <summary>
        /// The change check uses the value from before the logged-in-user rule is applied. Checking
        /// a SortitionInfo with no logged-in users sets isChecked back to false, yet still raises
        /// IsChecked and cascades false, so a bound checkbox snaps back to unchecked. Children
        /// apply the same rule themselves, so checking a parent leaves children without logged-in
        /// users unchecked.
        /// </summary>
        private void SetIsChecked(bool value, bool updateChildren, bool updateParent)
        {
            if (value == isChecked)
                return;
            
            isChecked = value;

            if (isChecked)
            {
                var sortitionInfo = data as SortitionInfo;
                if (sortitionInfo != null) isChecked = (sortitionInfo.LoggedInUsers.Count < 1) ? false : true;
            }

            if (updateChildren)
                Children.ForEach(c => c.SetIsChecked(isChecked, true, false));

            OnPropertyChanged("IsChecked");
        }
    }
}
