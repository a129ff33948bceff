using System.IO;

namespace Telnedex
{
    /// <summary>
    /// Describes a single installed version of an application manufactured by Telnedex.
    /// </summary>
    public class InstalledTelnedexApplication
    {
        /// <summary>
        /// Application data directory for this app.
        /// </summary>
        public string AppDataDirectory { get; set; }

        /// <summary>
        /// Specific application.
        /// </summary>
        public TelnedexApplication Application { get; set; }
        /// <summary>
        /// Installation dir (include telnedex-product-name\telnedex-version).
        /// </summary>
        public string PathToExecutable { get; set; }
        /// <summary>
        /// Installation dir. Where modeler.setup goes.
        /// </summary>
        public string PathToModelerSetup { get; set; }
        /// <summary>
        /// i.e. Program Files, Program Files (x86), Mac Programs folder
        /// </summary>
        public string ProgFilesDirectory { get; set; }
        /// <summary>
        /// The version of the installed application (e.g. 1.11, 2.0)
        /// </summary>
        public string VersionString { get; set; }
        /// <summary>
        /// The major revision number (e.g. for version 1.11 = 1, for 2.0 = 2)
        /// </summary>
        public int VersionMajor { get; set; }
        /// <summary>
        /// The minor revision number (e.g. for version 1.11 = 11, for 2.0 = 0)
        /// </summary>
        public int VersionMinor { get; set; }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public InstalledTelnedexApplication(TelnedexApplication application, string progFilesDir, string version, string pathToExecutable, string appDataDirectory)
        {
            Application = application;
            ProgFilesDirectory = progFilesDir;
            VersionString = version;
            System.Version parsedVersion = new System.Version(VersionString);
            VersionMajor = parsedVersion.Major;
            VersionMinor = parsedVersion.Minor;
            PathToExecutable = pathToExecutable;
            AppDataDirectory = appDataDirectory;
            PathToModelerSetup = Path.Combine(appDataDirectory, "modelers", "modeler.setup");
        }
    }
}
