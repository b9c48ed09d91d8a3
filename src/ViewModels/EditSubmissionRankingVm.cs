/*
 * View model for editing a submission ranking; ids and the chosen rank travel as strings.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace ZalmeTra.App.ViewModels
{
    public class EditSubmissionRankingVm
    {
		public string Id { get; set; }
		public string RoundId { get; set; }
		public string GroupId { get; set; }
		public string SubmissionId { get; set; }
        public string ActsAsUserId { get; set; }
        public string SelectedRank { get; set; }
        public string Comment { get; set; }
        public List<SelectListItem> AvailableRanks { get; set; }
        public bool RankBasedReview { get; set; }

		/// <summary>
		/// Starts with an empty list so a view can enumerate AvailableRanks without a null check.
		/// </summary>
		public EditSubmissionRankingVm()
		{
		    AvailableRanks = new List<SelectListItem>();
		}
    }
}
