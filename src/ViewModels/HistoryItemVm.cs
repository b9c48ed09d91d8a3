/*
 * Pairs a grant name with a submission status for display.
 */
using ZalmeTra.App.Models;

namespace ZalmeTra.App.ViewModels
{
    public class HistoryItemVm
    {
        public string GrantName { get; set; }

        public string SubmissionStatus { get; set; }
    }
}
