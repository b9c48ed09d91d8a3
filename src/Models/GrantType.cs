/*
 * Grant type lookup entry with a name and a sort position. New instances start active at position
 * 1.
 */
namespace ZalmeTra.App.Models
{
    public class GrantType
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual bool Active { get; set; }
        public virtual int Position { get; set; }

        public GrantType()
        {
            Active = true;
            Position = 1;
        }
    }
}
