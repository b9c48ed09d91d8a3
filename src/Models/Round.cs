/*
 * A review round of a grant, with its due date, ranking settings, groups, submissions, rankings,
 * locks and audit fields.
 */
using System;
using System.Collections.Generic;
using ZalmeTra.App.Helpers;

namespace ZalmeTra.App.Models
{
    public class Round : IHaveAuditInformation
    {
        public virtual int Id { get; set; }
        public virtual int Number { get; set; }
        public virtual DateTime? DueDate { get; set; }
        public virtual RankingMethod RankingMethod { get; set; }
        public virtual int RankingMinimum { get; set; }
        public virtual bool AllowTies { get; set; }
        public virtual bool Active { get; set; }
        public virtual Grant Grant { get; set; }
        public virtual IList<Group> Groups { get; set; }
        public virtual IList<RoundSubmission> Submissions { get; set; }
        public virtual IList<SubmissionRanking> Rankings { get; set; }
        public virtual IList<RankingLock> Locks { get; set; }
        public virtual DateTime CreatedAt { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual DateTime UpdatedAt { get; set; }
        public virtual User UpdatedBy { get; set; }

        /// <summary>
        /// Groups, Submissions and Rankings start as empty lists. Locks is not set here and stays
        /// null until assigned.
        /// </summary>
        public Round()
        {
            Groups = new List<Group>();
            Submissions = new List<RoundSubmission>();
            Rankings = new List<SubmissionRanking>();
        }

        /// <summary>
        /// True for the three Rank methods and false for all other methods.
        /// </summary>
        public virtual bool RankBasedReview
        {
            get { return (RankingMethod == RankingMethod.RankAll || RankingMethod == RankingMethod.RankMinimumNumber || RankingMethod == RankingMethod.RankOpenNumber); }
        }

        /// <summary>
        /// True for the three Score methods. A method outside both sets makes this property and
        /// RankBasedReview both false.
        /// </summary>
        public virtual bool ScoreBasedReview
        {
            get { return (RankingMethod == RankingMethod.ScoreAll || RankingMethod == RankingMethod.ScoreMinimumNumber || RankingMethod == RankingMethod.ScoreOpenNumber); }
        }

    }
}
