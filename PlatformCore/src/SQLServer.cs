using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Obrefen.Installer.Platform.InfoLogging;

namespace PlatformCore
{
    /// <summary>
    /// What the installer learns of a SQL Server over System.Data.SqlClient: whether it can be
    /// reached, whether the user is sysadmin, whether CLR is enabled, its release, its domain and
    /// its databases. Windows authentication is used unless a user is given.
    /// </summary>
    public class SQLServer : LoggingClass
    {
        private readonly string userName, password;
        private SqlConnection connection;

        public string Server { get; set; }
        /// <summary>
        /// The releases the product supports, comma-separated, e.g. "2008, 2008R2, 2012".
        /// </summary>
        public string SQLMainVersionSupport { get; set; }
        /// <summary>
        /// Set by Interogate: "2000", "2005", "2008", "2008R2", "2012", "2014", "2016", or the
        /// version number of another release.
        /// </summary>
        public string SQLMainVersion { get; private set; }
        public bool IsUserSA { get; private set; }
        public bool IsDotNetEnabled { get; private set; }
        public bool IsSQLSameDomain { get; private set; }

        public SQLServer()
        {
        }

        public SQLServer(string server, string userName, string password)
        {
            Server = server;
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Opens the connection that the other queries use; false when the server can't be reached.
        /// </summary>
        public bool CreateConnection()
        {
            logger.Output("[CreateConnection]" + Server);
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = Server, InitialCatalog = "master", ConnectTimeout = 15 };
                if (string.IsNullOrEmpty(userName))
                    builder.IntegratedSecurity = true;
                else
                {
                    builder.UserID = userName;
                    builder.Password = password;
                }
                if (connection != null)
                    connection.Dispose();
                connection = new SqlConnection(builder.ConnectionString);
                connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                logger.OutputError("[CreateConnection]exception: " + ex.Message);
            }
            return false;
        }

        public bool IsUserAnSA()
        {
            IsUserSA = Convert.ToInt32(Scalar("SELECT IS_SRVROLEMEMBER('sysadmin')")) == 1;
            return IsUserSA;
        }

        /// <summary>
        /// Reads the user's role, the release, CLR integration (which SQL Server 2000 lacks) and
        /// whether the server is in the installing user's domain.
        /// </summary>
        public void Interogate()
        {
            IsUserAnSA();
            SQLMainVersion = MainVersionName(Convert.ToString(Scalar("SELECT SERVERPROPERTY('ProductVersion')")));
            IsDotNetEnabled = SQLMainVersion != "2000" &&
                Convert.ToInt32(Scalar("SELECT value_in_use FROM sys.configurations WHERE name = 'clr enabled'")) == 1;
            IsSQLSameDomain = string.Equals(Convert.ToString(Scalar("SELECT DEFAULT_DOMAIN()")), Environment.UserDomainName, StringComparison.OrdinalIgnoreCase);
            logger.Output(string.Format("[Interogate]sa={0} version={1} clr={2} sameDomain={3}", IsUserSA, SQLMainVersion, IsDotNetEnabled, IsSQLSameDomain));
        }

        /// <summary>
        /// The release of a product version: "10.50.1600.1" gives "2008R2", "13.0.1601.5" "2016".
        /// </summary>
        public static string MainVersionName(string productVersion)
        {
            string[] parts = productVersion.Split('.');
            switch (parts[0])
            {
                case "8": return "2000";
                case "9": return "2005";
                case "10": return parts.Length > 1 && parts[1] == "50" ? "2008R2" : "2008";
                case "11": return "2012";
                case "12": return "2014";
                case "13": return "2016";
            }
            return productVersion;
        }

        /// <summary>
        /// The names of the server's databases, in lower case.
        /// </summary>
        public List<string> GetAllDatabases()
        {
            return Column("SELECT name FROM master.dbo.sysdatabases").Select(name => name.ToLower()).ToList();
        }

        /// <summary>
        /// The product's databases on the server, those holding the version table, each with the
        /// Version it records; none when the server can't be read.
        /// </summary>
        public ProductDatabases GetProductDatabases(string versionTable)
        {
            ProductDatabases found = new ProductDatabases();
            try
            {
                found.ValidDatabaseNames = Column("SELECT name FROM master.dbo.sysdatabases WHERE OBJECT_ID(QUOTENAME(name) + '.dbo.' + QUOTENAME(@table)) IS NOT NULL",
                    new SqlParameter("@table", versionTable)).ToArray();
                found.ValidDatabaseVersions = found.ValidDatabaseNames.Select(name =>
                    Convert.ToString(Scalar("SELECT TOP 1 Version FROM " + QuoteName(name) + ".dbo." + QuoteName(versionTable)))).ToArray();
            }
            catch (Exception ex)
            {
                logger.OutputError("[GetProductDatabases]exception: " + ex.Message);
                found = new ProductDatabases();
            }
            logger.Output("[GetProductDatabases]" + string.Join(", ", found.ValidDatabaseNames));
            return found;
        }

        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        private object Scalar(string sql)
        {
            using (SqlCommand command = new SqlCommand(sql, connection))
                return command.ExecuteScalar();
        }

        private List<string> Column(string sql, params SqlParameter[] parameters)
        {
            List<string> values = new List<string>();
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                using (SqlDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        values.Add(reader.GetString(0));
            }
            return values;
        }
    }

    /// <summary>
    /// The product databases found on a server, with the version of each at the same index.
    /// </summary>
    public class ProductDatabases
    {
        public string[] ValidDatabaseNames = new string[0];
        public string[] ValidDatabaseVersions = new string[0];

        public int Count
        {
            get { return ValidDatabaseNames.Length; }
        }
    }

    public class SelectedDatabase
    {
        /// <summary>
        /// How an existing database stands to the version the product brings (DB_DELTAVERSION):
        /// older (upgrade), the same (samegrade), newer, so not to be upgraded (no), or without a
        /// version to compare (na).
        /// </summary>
        public enum UpgradeType { no, samegrade, upgrade, na }

        public static UpgradeType DetermineUpgradeType(string selectedDbVersion, string deltaVersion)
        {
            try
            {
                long selected = Helpers.VersionToLong(selectedDbVersion), delta = Helpers.VersionToLong(deltaVersion);
                return selected == delta ? UpgradeType.samegrade : selected < delta ? UpgradeType.upgrade : UpgradeType.no;
            }
            catch (Exception)
            {
                return UpgradeType.na;
            }
        }
    }
}
