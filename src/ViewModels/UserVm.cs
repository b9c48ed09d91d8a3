/*
 * Flat user view model in which every value, including Id, is a string.
 */
namespace ZalmeTra.App.ViewModels
{
    public class UserVm
    {
        /// <summary>
        /// Id is a string here, while HistoryController.Show takes the user id as an int.
        /// </summary>
        public string Id { get; set; }
        public string Login { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Degrees { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string AcademicRank { get; set; }
    }
}
