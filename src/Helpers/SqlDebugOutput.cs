/*
 * NHibernate interceptor that writes each SQL statement prepared for execution to debug output,
 * prefixed "NH: ", and returns it unchanged.
 */
using System.Diagnostics;
using NHibernate;
using NHibernate.SqlCommand;

namespace ZalmeTra.App.Helpers
{
    public class SqlDebugOutput : EmptyInterceptor
    {
        public override SqlString OnPrepareStatement(SqlString sql)
        {
            Debug.WriteLine("NH: " + sql);
            return base.OnPrepareStatement(sql);
        }
    }
}
