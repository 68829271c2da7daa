/*
 * Defines the string names of this module's navigation commands. It extends the shared framework
 * command-name class, so both the inherited names and these names are reachable through one type.
 */
using Garnetra.SmartClient.Infrastructure.Framework.Constants;

namespace Garnetra.SmartClient.Business.Navigation.Constants {
    /// <summary>
    /// Names for commands in Business.Navigation
    /// </summary>
    public class CommandNames : Infrastructure.Framework.Constants.CommandNames {
        /// <summary>
        /// These are compile-time constants, so assemblies that reference them embed the value and
        /// must be rebuilt when a value changes.
        /// </summary>
        public const string OpenProject = "OpenProject";
        public const string CreateNewProject = "CreateNewProject";
        public const string ImportFluidDatabase = "ImportFluidDatabase";
        public const string ShowFluidExplorer = "ShowFluidExplorer";
        public const string CreateNewPlot = "CreateNewPlot";
        public const string OpenExcelFile = "OpenExcelFiel";
        public const string OpenWorksheet = "OpenWorksheet";
        public const string OpenTextfile = "OpenTextfile";
        public const string ExitPVTsim = "ExitPVTsim";


    }

}
