/*
 * Provides one process-wide NHibernate session factory, built on the first access to Instance
 * under a lock. The first build scans this assembly for Fluent mappings against PostgreSQL and
 * registers AuditEventListener for pre-insert and pre-update events. It then writes the resulting
 * Configuration to a binary file in the bin folder. Later builds load that file and skip building
 * the mappings again. Either way, the WelvirioDb connection string is applied last.
 */
using System.Configuration;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ZalmeTra.App.Helpers;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Event;
using Configuration = NHibernate.Cfg.Configuration;

namespace ZalmeTra.App.Helpers
{
    public sealed class SessionFactory
    {
        private static SessionFactory instance = null;
        private static readonly object padlock = new object();

        NHibernate.ISessionFactory factory = null;

        const string serializedConfigurationName = "configuration.serialized";

        private SessionFactory()
        {
            factory = CreateSessionFactory();
        }

        public static ISessionFactory Instance
        {
            get
            {
                lock (padlock)
                {
                    // If CreateSessionFactory throws, instance stays null because the constructor
                    // never completes, so the next access tries again.
                    if (instance == null)
                    {
                        instance = new SessionFactory();
                    }
                    return instance.factory;
                }
            }
        }

        static ISessionFactory CreateSessionFactory()
        {
            // load nHibernate configuration
            Configuration config = LoadConfigurationFromFile();
            var connectionString = ConfigurationManager.ConnectionStrings["WelvirioDb"].ConnectionString;
            // Schema is used only when a new configuration is built. A cached file keeps the
            // schema and mappings it was built with, so changes to either take effect only after
            // the file is removed.
            var schema = ConfigurationManager.AppSettings["Schema"];
            // this block will only happen once
            if (config == null)
            {
                var db = PostgreSQLConfiguration.PostgreSQL83.ConnectionString(c => c.FromConnectionStringWithKey("WelvirioDb"))
                    .DefaultSchema(schema);
                // Each ExposeConfiguration call assigns a new listener array, giving the insert
                // and update events one AuditEventListener instance each.
                config = Fluently.Configure()
                  .Database(db)
                  .Mappings(m =>
                            m.FluentMappings.AddFromAssemblyOf<SessionFactory>())
                  .ExposeConfiguration(c => c.EventListeners.PreUpdateEventListeners = new IPreUpdateEventListener[] { new AuditEventListener() })
                  .ExposeConfiguration(c => c.EventListeners.PreInsertEventListeners = new IPreInsertEventListener[] { new AuditEventListener() })
                  .BuildConfiguration();
                // for future build use a cached file installed by the above
                SaveConfigurationToFile(config);
            }

            // always set connection string, even if we are using a cached configuration
            config.SetProperty("connection.connection_string", connectionString);
            config.SetProperty("show_sql", "true"); // turn on sql logging so it shows up in trace output
            return config.BuildSessionFactory();
        }

        private static bool IsConfigurationFileValid
        {
            get
            {
                // Only the file's existence is checked. Its contents are not compared with the
                // current mappings or settings.
                return File.Exists(EnvironmentHelper.BinFolderPath() + "\\" + serializedConfigurationName);
            }
        }

        private static void SaveConfigurationToFile(Configuration configuration)
        {
            string path = EnvironmentHelper.BinFolderPath() + "\\" + serializedConfigurationName;
            // FileMode.Create overwrites any earlier file.
            using (FileStream fileStream = File.Open(path, FileMode.Create))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, configuration);
            }
        }

        private static Configuration LoadConfigurationFromFile()
        {
            if (!IsConfigurationFileValid) return null;

            string path = EnvironmentHelper.BinFolderPath() + "\\" + serializedConfigurationName;
            using (FileStream fileStream = File.OpenRead(path))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // The as cast gives null if the file holds some other type, which makes
                // CreateSessionFactory build and save a new configuration.
                return binaryFormatter.Deserialize(fileStream) as Configuration;
            }
        }
    }
}
