/*
 * Stamps audit fields on entities that implement IHaveAuditInformation just before NHibernate
 * inserts or updates them, using the current local time and the user resolved from the current
 * HTTP context. Inserts set the created and updated fields to the same values; updates set only
 * the updated ones. Each value is written both into the event's state array, which is what
 * NHibernate persists, and onto the entity, so the object in memory matches the row. The async
 * hooks run the same synchronous code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NHibernate.Event;
using NHibernate.Persister.Entity;
using System.Web;

namespace ZalmeTra.App.Helpers
{
    [Serializable]
    public class AuditEventListener : IPreUpdateEventListener, IPreInsertEventListener
    {
        public bool OnPreUpdate(NHibernate.Event.PreUpdateEvent @event)
        {
            var entity = @event.Entity as IHaveAuditInformation;
            if (entity == null) return false;

            var time = DateTime.Now;
            var user = SecurityHelpers.GetLoggedInUser(HttpContext.Current);
            Set(@event.Persister, @event.State, "UpdatedAt", time);
            Set(@event.Persister, @event.State, "UpdatedBy", user);

            entity.UpdatedAt = time;
            entity.UpdatedBy = user;

            // Returning false lets the operation proceed; returning true would veto it.
            return false;
        }

        public bool OnPreInsert(NHibernate.Event.PreInsertEvent @event)
        {
            var entity = @event.Entity as IHaveAuditInformation;
            if (entity == null) return false;

            var time = DateTime.Now;
            var user = SecurityHelpers.GetLoggedInUser(HttpContext.Current);
            Set(@event.Persister, @event.State, "CreatedAt", time);
            Set(@event.Persister, @event.State, "CreatedBy", user);
            Set(@event.Persister, @event.State, "UpdatedAt", time);
            Set(@event.Persister, @event.State, "UpdatedBy", user);

            entity.CreatedAt = time;
            entity.CreatedBy = user;
            entity.UpdatedAt = time;
            entity.UpdatedBy = user;

            return false;
        }

        public Task<bool> OnPreUpdateAsync(NHibernate.Event.PreUpdateEvent @event, CancellationToken cancellationToken)
        {
            return Task.FromResult(OnPreUpdate(@event));
        }

        public Task<bool> OnPreInsertAsync(NHibernate.Event.PreInsertEvent @event, CancellationToken cancellationToken)
        {
            return Task.FromResult(OnPreInsert(@event));
        }

        private void Set(IEntityPersister persister, object[] state, string propertyName, object value)
        {
            // A property the persister does not map is skipped, so an entity lacking one of these
            // columns is not an error.
            var index = Array.IndexOf(persister.PropertyNames, propertyName);
            if (index == -1)
                return;
            state[index] = value;
        }
    }
}
