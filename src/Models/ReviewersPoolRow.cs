/*
 * Flat row holding one reviewer's details, review flags and comments for a grant, identified by
 * its pair of user and grant ids.
 */
namespace ZalmeTra.App.Models
{
    public class ReviewersPoolRow
    {
        public virtual int UserId { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Degrees { get; set; }
        public virtual string Email { get; set; }
        public virtual string AcademicRank { get; set; }
        public virtual string DepartmentName { get; set; }
        public virtual string ThematicCenters { get; set; }

        public virtual bool ReviewClaflin { get; set; }
        public virtual bool ReviewGoodman { get; set; }
        public virtual bool ReviewMartin { get; set; }
        public virtual bool ReviewMaoPsda { get; set; }
        public virtual bool ReviewMghMit { get; set; }
        public virtual bool ReviewScholars { get; set; }
        public virtual bool ReviewFmd { get; set; }
        public virtual bool ReviewTosteson { get; set; }
        public virtual bool ReviewCarreras { get; set; }
        public virtual bool ReviewEllison { get; set; }
        public virtual bool ReviewPew { get; set; }
        public virtual bool ReviewSmith { get; set; }
        public virtual bool ReviewDeliberative { get; set; }
        public virtual bool ReviewSacAbstracts { get; set; }
        public virtual bool ReviewPathways { get; set; }
        public virtual bool ReviewHood { get; set; }
        public virtual bool ReviewLandenberger { get; set; }
        public virtual bool ReviewMallinckrodt { get; set; }
        public virtual bool ReviewNih { get; set; }

        public virtual string CommentsAboutReviewer { get; set; }

        public virtual int GrantId { get; set; }
        public virtual string GrantName { get; set; }
        public override bool Equals(object obj)
        {
            // Equality needs the exact same runtime type and compares only UserId and GrantId.
            // Names, flags and comments are ignored, so two rows for user 7 and grant 2 are equal
            // even if their other fields differ.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            ReviewersPoolRow other = (ReviewersPoolRow) obj;
            return UserId == other.UserId && GrantId == other.GrantId;
        }

        public override int GetHashCode()
        {
            // XOR keeps equal rows on equal hashes, since an Int32 hashes to its own value: user 7
            // with grant 2 gives 7 ^ 2 = 5. Swapped ids collide, as 7/2 and 2/7 both give 5, and
            // any equal pair such as 3/3 gives 0.
            return UserId.GetHashCode() ^ GrantId.GetHashCode();
        }
    }
}
