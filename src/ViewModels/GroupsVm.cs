/*
 * Wraps a list of GroupVm items for a view; the list starts null.
 */
using System.Collections.Generic;

namespace ZalmeTra.App.ViewModels
{
    public class GroupsVm
    {
        public List<GroupVm> Groups { get; set; }
    }
}
