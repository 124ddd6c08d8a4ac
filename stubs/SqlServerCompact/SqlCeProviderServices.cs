// Stand-in for the EF6 SQL Server Compact provider. SQL Server Compact is a native Windows engine
// that no served package runs here, so every provider call says so.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        public static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        private SqlCeProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection) => throw NotOnThisSystem();

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => throw NotOnThisSystem();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            throw NotOnThisSystem();

        private static NotSupportedException NotOnThisSystem() =>
            new NotSupportedException("SQL Server Compact needs Windows: its engine is native Windows code.");
    }
}
