/*
 * Holds one fight's outcome: comment, points and result points can be changed at any time, while
 * the finished flag is fixed when the object is created.
 */
namespace VelneTra.Reporting.Dto
{
    public class FightResult
    {
        private readonly bool finished;
        
        public string Comment { get; set; }

        public decimal Points { get; set; }

        public decimal ResultPoints { get; set; }

        public bool Finished{

            get{
                return this.finished;
            }
        }

        public FightResult(bool finished)
        {
            this.finished = finished;
        }
    }
}
