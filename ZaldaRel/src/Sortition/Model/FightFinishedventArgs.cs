/*
 * Event arguments that carry no data beyond the EventArgs base.
 */
using System;

namespace Sortition.Model
{
    public class FightFinishedventArgs : EventArgs
    {
        public FightFinishedventArgs()
        {
           
        }
    }
}
