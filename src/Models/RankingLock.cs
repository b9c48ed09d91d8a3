/*
 * Records a ranking lock: when it was taken and which round, group and reviewer it covers. It is a
 * plain entity whose properties read and write their backing fields.
 */
namespace ZalmeTra.App.Models
{
    using System;

    public class RankingLock
    {
        #region Fields

        private int _id;

        /// <summary>
        /// DateTime is a value type, so an unset LockedAt is DateTime.MinValue, not null.
        /// </summary>
        private DateTime _lockedAt;

        private Round _round;

        private Group _group;

        private User _reviewer;

        #endregion

        #region Properties

        /// <summary>
        /// The members are virtual so NHibernate can use lazy-loading proxies, and Round reaches
        /// these records through the Gm_RankingLocks join table.
        /// </summary>
        public virtual int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public virtual DateTime LockedAt
        {
            get { return this._lockedAt; }
            set { this._lockedAt = value; }
        }

        public virtual Round Round
        {
            get { return this._round; }
            set { this._round = value; }
        }

        public virtual Group Group
        {
            get { return this._group; }
            set { this._group = value; }
        }

        public virtual User Reviewer
        {
            get { return this._reviewer; }
            set { this._reviewer = value; }
        }
         
        #endregion
    }
}
