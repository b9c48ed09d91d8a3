/*
 * Holds one academic rank as a plain record with a numeric id, a display name and an integer
 * position, where each property only reads or writes its backing field.
 */
namespace ZalmeTra.App.Models
{
    public class AcademicRank
    {
        #region Fields

        private int _id;

        private string _name;

        /// <summary>
        /// Position has no range check here, so any ordering it implies is left to the code that
        /// reads it.
        /// </summary>
        private int _position;

        #endregion

        #region Properties

        public virtual int Id 
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public virtual string Name 
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public virtual int Position
        {
            get { return this._position; }
            set { this._position = value; }
        }

        #endregion
    }
}
