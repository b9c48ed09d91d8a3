/*
 * Form data for changing a submission's status, all as strings.
 */
namespace ZalmeTra.App.ViewModels
{
    public class ChangeSubmissionStatusVm
    {
        public string SubmissionId { get; set; }
        public string Text { get; set; }
        public string Status { get; set; }
    }
}
