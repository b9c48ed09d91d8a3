/*
 * Row pairing a submission and user with that person's name and degrees, plus a mentor's name and
 * email.
 */
namespace ZalmeTra.App.Models
{
	public class MentorRow
	{
		public virtual int SubmissionId { get; set; }
		public virtual int UserId { get; set; }
		public virtual string FirstName { get; set; }
		public virtual string LastName { get; set; }
		public virtual string Degrees { get; set; }
		public virtual string MentorName { get; set; }
		public virtual string MentorEmail { get; set; }
	}
}
