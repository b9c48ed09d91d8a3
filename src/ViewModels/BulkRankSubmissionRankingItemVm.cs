/*
 * Carries one submission's row in a bulk ranking form, with the chosen rank and the comment kept
 * as strings.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class BulkRankSubmissionRankingItemVm
    {
        public string Id { get; set; }
        public string SubmissionId { get; set; }
        public string CreatedForFullName { get; set; }
        public string SelectedRank { get; set; }
        public string Comment { get; set; }
        public bool RankBasedReview { get; set; }
        public SelectList AvailableRanks { get; set; }

        public BulkRankSubmissionRankingItemVm()
        {
            // A new item starts with an empty, non-null rank list until ranks are assigned.
            AvailableRanks = new SelectList(new List<string>());
        }
    }
}
