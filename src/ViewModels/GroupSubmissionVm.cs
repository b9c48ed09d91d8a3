/*
 * View model for one selectable group submission row, holding its string id, name and research
 * category.
 */
namespace ZalmeTra.App.ViewModels
{
    public class GroupSubmissionVm
        {
            public bool Selected { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string ResearchCategory { get; set; }

        }

}
