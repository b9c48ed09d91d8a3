/*
 * Row model for picking eligible submissions; Selected marks a row as chosen.
 */
namespace ZalmeTra.App.ViewModels
{
    public class EligibleSubmissionVm
    {
        public bool Selected { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string ResearchCategory { get; set; }
    }
}
