/*
 * Serializable holder for a migration outcome: counts of fluids and depowax items, truncated and
 * duplicate-id fluids, a migration message and the destination file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Garnetra.SmartClient.Business.Navigation.Model
{
    [Serializable]
    internal class MigrationResult
    {
        public int FluidCount { get; set; }
        public int DepowaxCount { get; set; }
        public List<Guid> TruncatedFluidGuids { get; set; }
        public string DepowaxMigrationMessage { get; set; }
        public List<Int32> FluidsWithDuplicateIds { get; set; }
        public FileInfo DistinationFile { get; set; }
    }
}
