/*
 * Places a submission in a round, with its average and overall ranking and a list of groups.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.Models
{
    public class RoundSubmission
    {
        /// <summary>
        /// All members are virtual, so proxy subclasses can override them.
        /// </summary>
        public virtual int Id { get; set; }
        public virtual decimal AverageRanking { get; set; }
        public virtual int OverallRanking { get; set; }
        public virtual Round Round { get; set; }
        public virtual Submission Submission { get; set; }
        public virtual IList<Group> Groups { get; set; }
    }
}
