/*
 * Json.NET resolver that uses camel-case property names. For an NHibernate proxy it lists the
 * members of the proxy's base type, the mapped entity class, so that the proxy's own members are
 * not serialized.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NHibernate.Proxy;
using Newtonsoft.Json.Serialization;

namespace ZalmeTra.App.Helpers
{
    public class NHibernateContractResolver : CamelCasePropertyNamesContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (typeof(INHibernateProxy).IsAssignableFrom(objectType))
            {
                return base.GetSerializableMembers(objectType.BaseType);
            }
            else
            {
                return base.GetSerializableMembers(objectType);
            }
        }
    }
}
