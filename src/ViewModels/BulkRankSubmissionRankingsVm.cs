using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{

    /// <summary>
    /// Ids are strings as they come from the form. AllowTies travels with the rankings so the bulk
    /// editor can apply the round's tie rule.
    /// </summary>
    public class BulkRankSubmissionRankingsVm

    {

        public string RoundId { get; set; }

        public string GroupId { get; set; }

        public string ActsAsUserId { get; set; }

        public bool AllowTies { get; set; }

        public bool RankBasedReview { get; set; }

        public bool ScoreBasedReview { get; set; }

        public List<BulkRankSubmissionRankingItemVm> Rankings { get; set; }



        public BulkRankSubmissionRankingsVm()

        {

            Rankings = new List<BulkRankSubmissionRankingItemVm>();

        }

    }
}
