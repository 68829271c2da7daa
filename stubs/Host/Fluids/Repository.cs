// Stand-in for the host program's repository types, version and message constants.
using System;
using System.IO;
using Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations;

namespace Garnetra.SmartClient.Foundational.Repository.Interface.Enumerations
{
    // The second names are the same statuses under the names other callers use.
    public enum DatabaseStatus
    {
        Exception,
        Locked,
        Other,
        Unsupported,
        NewerVersion,
        ReadOnly,
        Supported,
        ToOld,
        UnknownDatabaseFormat = Exception,
        DatabaseIsLocked = Locked,
        FromNewer = Other,
        OlderThanLimited = Unsupported,
        OlderObsolete = NewerVersion,
        OlderButNonObsolete = ReadOnly,
        Older = ToOld,
        UpToDate = Supported
    }

    // Access asked for when a database is opened: FullAccess keeps others out, ReadWrite lets them read.
    public enum ReadOnly
    {
        FullAccess,
        ReadWrite
    }
}

namespace Garnetra.SmartClient.Foundational.Repository.Interface.Model
{
    public class DatabaseVersionInformation
    {
        public Version DatabaseNovaVersion { get; set; }
    }

    public class DatabaseInformation
    {
        public DatabaseStatus Status { get; set; }
        public Exception Exception { get; set; }
        public string UserMessage { get; set; }
        public DatabaseVersionInformation Information { get; set; }
    }

    public class Database
    {
        public Database(bool openedAsReadOnly, DatabaseInformation databaseInformation)
        {
            OpenedAsReadOnly = openedAsReadOnly;
            DatabaseInformation = databaseInformation;
        }

        public bool OpenedAsReadOnly { get; private set; }
        public DatabaseInformation DatabaseInformation { get; private set; }
    }
}

namespace Garnetra.SmartClient.Utility.Common.General
{
    public static class SoftwareVersions
    {
        // The client version; database files carry the version that wrote them.
        public static readonly Version SoftwareVersionAsNovaVersion = new Version(3, 0);
    }
}

namespace Garnetra.SmartClient.Utility.Common.General.Constants
{
    public static class ModuleGuids
    {
        // Owner id of outputs that belong to no module.
        public static readonly Guid DummyGuid = new Guid("5d1a7c43-0c0e-4a8e-9f8b-3f0c5e6b2a11");
        public static readonly Guid CharacterizationGuid = new Guid("a3f6b0e2-58c1-4d7e-b9a4-1e2f3c4d5e60");
    }

    public static class DatabaseStrings
    {
        public static FileInfo DemoDatabaseFileInfo
        {
            get { return new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Demo", "Demo.nfdb")); }
        }

        public static string StatusUnknownError(Exception exception)
        {
            return "The database could not be read: " + (exception == null ? "unknown error" : exception.Message);
        }

        public static string StatusDatabaseLocked(string fileName)
        {
            return "The database \"" + fileName + "\" is in use by another program.";
        }

        public static string StatusToNewUpgradeNova(Version version)
        {
            return string.Format("The database is from a newer version ({0}) than this program ({1}). Please upgrade the program.", version, SoftwareVersions.SoftwareVersionAsNovaVersion);
        }

        public static string StatusNewerOpenAsReadonly(string fileName, Version version)
        {
            return string.Format("The database \"{0}\" is from a newer version ({1}) than this program ({2}).\nDo you want to open it read-only?", fileName, version, SoftwareVersions.SoftwareVersionAsNovaVersion);
        }

        public static string StatusOlderUpdate(Version version)
        {
            return string.Format("The database is from an older version ({0}) and must be upgraded before fluids can be copied to it.", version);
        }

        public static string StatusOlderUpdateBeforeExportFluid(Version version)
        {
            return string.Format("The database is from an older version ({0}). Upgrade it before exporting fluids to it.", version);
        }

        public static string StatusOlderUpdateBeforeImportFluid(Version version)
        {
            return string.Format("The database is from an older version ({0}). Upgrade it before importing fluids from it.", version);
        }
    }
}
