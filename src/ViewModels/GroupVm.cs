/*
 * Group view model with a string id and number. Members starts as an empty list, so it is not null
 * right after construction.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.ViewModels
{
    public class GroupVm
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public List<GroupMemberVm> Members { get; set; }

        public GroupVm()
        {
            Members = new List<GroupMemberVm>();
        }

    }
}
