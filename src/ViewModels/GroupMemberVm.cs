/*
 * Carries a selectable group member's string id and display name.
 */
namespace ZalmeTra.App.ViewModels {
    public class GroupMemberVm {
        public bool Selected { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
