/*
 * Holds the input for ranking one submission within a round and group: the chosen rank, a comment,
 * the rank options and a rank-based review flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class NewSubmissionRankingVm
    {
        public string RoundId { get; set; }
        public string GroupId { get; set; }
        public string SubmissionId { get; set; }
        public string ActsAsUserId { get; set; }
        public string SelectedRank { get; set; }
        public string Comment { get; set; }
        public List<SelectListItem> AvailableRanks { get; set; }
        public bool RankBasedReview { get; set; }

        /// <summary>
        /// Starts AvailableRanks as an empty list, so callers can add or enumerate items without a
        /// null check.
        /// </summary>
        public NewSubmissionRankingVm()
        {
            AvailableRanks = new List<SelectListItem>();
        }
    }
}
