/*
 * Carries a list of eligible submissions with an id and a flag for showing the research category.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.ViewModels
{
    public class EligibleSubmissionsVm
    {
        public string Id { get; set; }
        public bool ShowResearchCategory { get; set; }
        public List<EligibleSubmissionVm> Submissions { get; set; }
    }
}
