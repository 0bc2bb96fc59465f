/*
 * Event data carrying a sortition and a SortitionStatusEnum value, both set by the constructor and
 * writable afterwards.
 */
using System;
using ZaldaRel.Sortition.Model;

namespace ZaldaRel.Sortition.Events
{
    public class ManualResultCorrectionArgs : EventArgs
    {
        public global::Sortition.ISortition Sortition { get; set; }
        public SortitionStatusEnum Status { get; set; }

        public ManualResultCorrectionArgs(global::Sortition.ISortition sortition, SortitionStatusEnum status)
            :base()
        {
            this.Sortition = sortition;
            this.Status = status;
        }
    }
}
