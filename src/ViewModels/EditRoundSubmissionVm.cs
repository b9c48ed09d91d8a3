/*
 * Carries an id, a selected Group and the list of groups to choose from; the list starts empty
 * rather than null.
 */
using System.Collections.Generic;
using ZalmeTra.App.Models;

namespace ZalmeTra.App.ViewModels
{
    public class EditRoundSubmissionVm
    {
        public string Id { get; set; }
        public Group SelectedGroup { get; set; }

        public List<Group> GroupsInRound { get; set; }

        public EditRoundSubmissionVm()
        {
            GroupsInRound = new List<Group>();
        }
    }
}
