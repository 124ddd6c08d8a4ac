/*
 * Entity Framework configuration that points the plugin's context at SQL Server Compact 4.0.
 * PluginDbContext picks it up through its DbConfigurationType attribute.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServerCompact;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Storages
{
    internal class DBContextConfig : DbConfiguration
    {
        public DBContextConfig()
        {
            SetProviderServices("System.Data.SqlServerCe.4.0", SqlCeProviderServices.Instance);
            // With this factory, a context built from a plain connection string opens a SQL CE
            // database file and not a SQL Server instance.
            SetDefaultConnectionFactory(new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0"));
        }
    }
}
