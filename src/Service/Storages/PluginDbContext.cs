/*
 * Entity Framework context over a SQL Server Compact file in the host's plugin data directory. The
 * path is <data dir>/<assembly name>/<assembly name>.sdf. The folder is created whenever the path
 * is read, and the database is created on first construction if it is missing. A new instance is
 * opened for each operation.
 */
using System.Data.Entity;
using System.IO;
using System.Reflection;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Storages
{
    [DbConfigurationType(typeof(DBContextConfig))]
    internal class PluginDbContext : DbContext
    {
        /// <summary>
        /// The {0} placeholder receives DatabaseFileFullPath. The lock timeout is in milliseconds,
        /// so 300000 lets a writer wait up to five minutes for a lock held by another connection.
        /// </summary>
        private const string ConnectionStringFormat = @"Persist Security Info = False; " +
               @"Data Source = {0}; " +
               @"File Mode = 'Read Write'; " +
               @"Max Database Size = 2048; " +
               @"SSCE:Default Lock Timeout=300000; " +
               @"Flush interval = 1";

        /// <summary>
        /// Cached after the first computation, but the directory is still ensured on every read.
        /// </summary>
        private static string _storageFolderPath;

        private static string ConnectionString => string.Format(ConnectionStringFormat, DatabaseFileFullPath);

        private static string DatabaseFileFullPath => Path.Combine(StorageFolderPath, DbFileName);

        private static string StorageFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(_storageFolderPath))
                {
                    _storageFolderPath = Path.Combine(RootFolderName, SubFolderName);
                }

                // Directory.CreateDirectory does nothing if the folder already exists, so calling
                // it on every access is harmless and recreates a deleted folder.
                Directory.CreateDirectory(_storageFolderPath);

                return _storageFolderPath;
            }
        }

        private static string SubFolderName => typeof(PluginDbContext).Assembly.GetName().Name;

        private static string DbFileName => Assembly.GetExecutingAssembly().GetName().Name + ".sdf";

        private static string RootFolderName => PluginContext.Integration.GetDataStorageDirectoryPath();


        public DbSet<InvoiceReceiptNumber> InvoiceReceiptNumbers { get; set; }

        public PluginDbContext()
            : base(ConnectionString)
        {
            // Called on every construction, so the first context ever opened creates the .sdf file
            // and its table.
            Database.CreateIfNotExists();
        }
    }
}
