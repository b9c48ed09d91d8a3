/*
 * Holds one round submission paired with one group, as two public fields.
 */
using ZalmeTra.App.Models;

namespace ZalmeTra.App.Applications {
    public class RoundSubmissionAndGroup {
        public RoundSubmission Submission;
        public Group Group;
    }
}
