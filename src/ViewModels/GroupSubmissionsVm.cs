/*
 * A group's id, a flag for showing the research category, and its submissions. The constructor
 * creates the list empty, so it is not null right after construction.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.ViewModels {
    public class GroupSubmissionsVm {
        public string Id { get; set; }
        public bool ShowResearchCategory { get; set; }
        public List<GroupSubmissionVm> Submissions { get; set; }

        public GroupSubmissionsVm() {
            Submissions = new List<GroupSubmissionVm>();
        }
    }
}
