/*
 * Holds a fixed set of drop labels, pre-filled with Ids 1 to 8, which can be replaced by Id and
 * enumerated in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZaldaRel.Sortition.Model
{
    public class DropLabelCollection : IEnumerable<DropLabelInfo>
    {
		private List<DropLabelInfo> dropLabels = new List<DropLabelInfo>(8);
        
        public DropLabelCollection()
		{
			dropLabels.Add( new DropLabelInfo(1) );
			dropLabels.Add( new DropLabelInfo(2) );
			dropLabels.Add( new DropLabelInfo(3) );
			dropLabels.Add( new DropLabelInfo(4) );
			dropLabels.Add( new DropLabelInfo(5) );
			dropLabels.Add( new DropLabelInfo(6) );
			dropLabels.Add( new DropLabelInfo(7) );
			dropLabels.Add( new DropLabelInfo(8) );
		}

		/// <summary>
		/// Replaces rather than appends, so a label with Id 3 overwrites index 2. A null label, or
		/// an Id outside 1 to the current count, throws, so the list never grows here.
		/// </summary>
		public void Add(DropLabelInfo dropLabel)
		{
			if (dropLabel == null)
				throw new InvalidOperationException("DropLabelInfo cannot be null");
			if (dropLabel.Id < 1 || dropLabel.Id > dropLabels.Count)
				throw new InvalidOperationException("Wrong DropLabel Id");

			dropLabels[dropLabel.Id - 1] = dropLabel;
		}

		/// <summary>
		/// Zero-based, so this[0] holds the label with Id 1 as long as only Add has changed the
		/// list.
		/// </summary>
		public DropLabelInfo this[int index]
		{
			get
			{
				return dropLabels[index];
			}
		}

		public List<DropLabelInfo> DropLabels
		{
			get { return dropLabels; }
			set { dropLabels = value; }
		}

		public IEnumerator<DropLabelInfo> GetEnumerator()
		{
			return dropLabels.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return dropLabels.GetEnumerator();
		}
	}
}
