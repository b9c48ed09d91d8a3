/*
 * NHibernate entity for one reviewer's ranking of a submission within a round and group, with an
 * optional rank, a conflict flag and a comment.
 */
using NHibernate;

namespace ZalmeTra.App.Models
{
    public class SubmissionRanking
    {   
        public virtual int Id { get; set; }
        public virtual int? Rank { get; set; }
        public virtual bool Conflict { get; set; }
        public virtual string Comment { get; set; }
    	
        public virtual Round Round { get; set; }
		public virtual Group Group { get; set; }
		public virtual User Reviewer { get; set; }
		public virtual Submission Submission { get; set; }
    }
}
