/*
 * Holds one placing in a result list: the order, points, the user, win, loss and match counts, and
 * a flag for manual ordering. Only ManualWeight raises PropertyChanged, so bound views see changes
 * to it but not to the other properties.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace EvidenceTranserObjects
{
    public class WinnerOrderDto : BaseDto, INotifyPropertyChanged
    {
        [DataMember]
        public int Order { get; set; }

        [DataMember]
        public decimal Points { get; set; }

        [DataMember]
        public UserDto Racer { get; set; }

        public int Wins { get; set; }

        public int Looses { get; set; }

        public int Matches { get; set; }

        public bool NeedsManualOrdering { get; set; }

        private double manualWeight;
        /// <summary>
        /// The event fires on every set, even when the value is unchanged.
        /// </summary>
        public double ManualWeight { get { return manualWeight; } set { manualWeight = value; PropChanged("ManualWeight"); } }

        public override string Caption
        {
            // Caption is always empty for this type.
            get { return string.Empty ; }
        }

        public WinnerOrderDto()
        {

        }

        public WinnerOrderDto(int order, UserDto racer, decimal points)
        {
            this.Order = order;
            this.Racer = racer;
            this.Points = points;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void PropChanged(string prop)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
