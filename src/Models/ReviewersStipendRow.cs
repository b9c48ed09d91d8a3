/*
 * Holds one reviewer's stipend details for a review round and group, with equality keyed on user,
 * round and group.
 */
namespace ZalmeTra.App.Models
{
    public class ReviewersStipendRow
    {
        public virtual int UserId { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string LastName { get; set; }
        public virtual string Degrees { get; set; }
        public virtual string DepartmentName { get; set; }
        public virtual string SundryFundNumber { get; set; }
        public virtual int RoundId { get; set; }
        public virtual int RoundNumber { get; set; }
        public virtual int GroupId { get; set; }
        public virtual int GroupNumber { get; set; }
        public virtual int ApplicationsAssigned { get; set; }
        public virtual decimal ReviewStipendAmount { get; set; }
        public virtual int IdcPercent { get; set; }

        /// <summary>
        /// Two rows are equal when their user, round and group ids match, whatever their other
        /// values; their runtime types must also match exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;

            var other = (ReviewersStipendRow)obj;
            
            return this.UserId == other.UserId &&
                   this.RoundId == other.RoundId &&
                   this.GroupId == other.GroupId;
        }

        public override int GetHashCode()
        {
            // XOR of the three ids, which are their own hash codes; for user 5, round 3 and group
            // 6 the hash is 5^3^6 = 0.
            return this.UserId.GetHashCode() ^ this.RoundId.GetHashCode() ^ this.GroupId.GetHashCode();
        }
    }
}
