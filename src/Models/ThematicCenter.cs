/*
 * Simple entity whose constructor makes a new center active and editable, at position 1.
 */
namespace ZalmeTra.App.Models
{
    public class ThematicCenter {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual bool Active { get; set; }
        public virtual int Position { get; set; }
        public virtual bool Editable { get; set; }

        public ThematicCenter()
        {
            Active = true;
            Position = 1;
            Editable = true;
        }
    }
}
