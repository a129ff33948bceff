using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Microsoft.Win32;


namespace Telnedex
{
	/// <summary>
	/// Describes one installable application and scans the disk for its installed copies. All
	/// instances come from the static table below.
	/// </summary>
	public class TelnedexApplication
	{
		private string assemblyName = "";
		private string brand = "";
		private string executableName = "";
		private string insightAppName = "";
		private List<InstalledTelnedexApplication> installedVersions;
		private InstalledTelnedexApplication mostRecentInstalledCopy;
		private string pathToAppDataParent;
		private string productNameText = "";
		private TelnedexProducts product;
		private string rootProgDataDirectoryName = "";
		private string rootProgFilesDirectoryName = "";
		private bool singleInstanceRequired;

		/// <summary>
		/// This initializer builds all six entries, and each constructor scans the disk. The first
		/// touch of this class therefore does file-system work for every product. Several entries
		/// share one Brand folder and tell their copies apart only by the directory-name prefix.
		/// </summary>
		private static TelnedexApplication[] allApplications = new TelnedexApplication[]{
			new TelnedexApplication("catalystex.exe",				"CatalystEX",					"Dimension",					"CatalystEX",				"CatalystEX",				"CatalystEX",					"CatalystEX",							true,			TelnedexProducts.CatEX),
			new TelnedexApplication("designjet3d.exe",			"Designjet3D",				"MellaDor",		"Designjet3D",			"Designjet3D",			"CatalystEX",					"HP Designjet 3D Software Solution", true,	TelnedexProducts.DJ3D),
			new TelnedexApplication("fdmcontrolcenter.exe",	"FDMControlCenter",		"Brisavia",					"Insight",					"FDMControlCenter",	"FDMControlCenter",		"Control Center",					true,			TelnedexProducts.FDMCC),
			new TelnedexApplication("printwizard.exe",			"PrintWizard",				"Mojo",								"Print Wizard",			"Print Wizard",			"CatalystEX",					"Print Wizard",						true,			TelnedexProducts.PrintWizard),
			new TelnedexApplication("fdmteam.exe",					"FDMTeam",						"Brisavia",					"Brisavia",				"FDMTeam",					"FDMTeam",						"FDM Team",								true,			TelnedexProducts.FDMTeam),
			new TelnedexApplication("BrisaviaUpdater.exe",	"BrisaviaUpdater",		"Brisavia",					"Brisavia Updater", "Brisavia Updater", "FDMControlCenter",	"Brisavia Update Manager",			true,			TelnedexProducts.TelnedexUpdater)
		};

		/// <summary>
		/// Obtain an Telnedex application from its assembly.
		/// </summary>
		/// <param name="assem">An assembly.</param>
		/// <returns>The Telnedex application for the given assembly.</returns>
		public static TelnedexApplication FromAssembly(Assembly assem)
		{
			// First throws InvalidOperationException when no entry has this assembly name. The
			// comparison is exact and case-sensitive.
			string assemName = assem.GetName().Name;
			return allApplications.First(a => a.AssemblyName == assemName);
		}

		/// <summary>
		/// Obtain an Telnedex application for the given product.
		/// </summary>
		/// <param name="product">An Telnedex product.</param>
		/// <returns>The Telnedex application for the given product.</returns>
		public static TelnedexApplication FromProduct(TelnedexProducts product)
		{
			// First throws InvalidOperationException for a product with no entry; each product
			// appears at most once in the table.
			return allApplications.First(a => a.Product == product);
		}


		/// <summary>
		/// Gets the assembly name of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string AssemblyName { get { return this.assemblyName; } }

		/// <summary>
		/// Gets the brand of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string Brand { get { return this.brand;} }

		/// <summary>
		/// Gets the executable name of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string ExecutableName { get { return this.executableName; } }

		/// <summary>
		/// Gets the insight app name of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string InsightAppName { get { return this.insightAppName; } }

		/// <summary>
		/// Gets the installation versions of the software on the computer
		/// </summary>
		/// <returns></returns>
		/// <value>The List<InstalledTelnedexApplication>.</value>
		public List<InstalledTelnedexApplication> InstalledVersions { get { return this.installedVersions; } }

		/// <summary>
		/// Gets the most recent installation copy of the software on the computer
		/// </summary>
		/// <returns></returns>
		/// <value>The InstalledTelnedexApplication.</value>
		public InstalledTelnedexApplication MostRecentInstalledCopy { get { return this.mostRecentInstalledCopy; } }

		/// <summary>
		/// Gets the path to the common application data directory of the software on the computer
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string PathToAppDataParent { get { return this.pathToAppDataParent; } }

		/// <summary>
		/// Gets the product type of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The TelnedexProducts.</value>
		public TelnedexProducts Product { get { return this.product; } }

		/// <summary>
		/// Gets the product name of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string ProductNameText { get { return this.productNameText; } }

		/// <summary>
		/// Gets the name of the root directory for program data of the software
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string RootProgDataDirectoryName { get { return this.rootProgDataDirectoryName; } }

		/// <summary>
		/// Gets the name of the root directory for program files for the version
		/// </summary>
		/// <returns></returns>
		/// <value>The String.</value>
		public string RootProgFilesDirectoryName { get { return this.rootProgFilesDirectoryName; } }

		/// <summary>
		/// Gets whether or not the software application is a single instance application
		/// </summary>
		/// <returns></returns>
		/// <value>The bool.</value>
		public bool SingleInstanceRequired { get { return this.singleInstanceRequired; } }

		private TelnedexApplication(string ExecutableName, 
			string AssemblyName, 
			string Brand, 
			string RootProgFilesDirectoryName, 
			string RootProgDataDirectoryName, 
			string InsightAppName,
			string ProductNameText,
			bool SingleInstanceRequired,
			TelnedexProducts Product)
		{
			this.executableName = ExecutableName;
			this.assemblyName = AssemblyName;
			this.brand = Brand;
			this.rootProgFilesDirectoryName = RootProgFilesDirectoryName;
			this.rootProgDataDirectoryName = RootProgDataDirectoryName;
			this.insightAppName = InsightAppName;
			this.productNameText = ProductNameText;
			this.singleInstanceRequired = SingleInstanceRequired;
			this.product = Product;

			// Gives CommonApplicationData\Brand\RootProgDataDirectoryName, with no version folder.
			this.pathToAppDataParent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Brand, this.rootProgDataDirectoryName);
			// This must run last, because the scan reads Brand, RootProgFilesDirectoryName and
			// ExecutableName set above.
			FindInstalledVersions();
		}

		/// <summary>
		/// Collects the folders under Program Files\Brand, plus the other Program Files folder on a
		/// 64-bit OS. A folder counts as a copy when its name starts with
		/// RootProgFilesDirectoryName and it holds nt\ExecutableName. The highest Version becomes
		/// the most recent copy.
		/// </summary>
		private void FindInstalledVersions()
		{
			this.installedVersions = new List<InstalledTelnedexApplication>();
			this.mostRecentInstalledCopy = null;
			Version mostRecentVersion = null;
			// An exception while reading one copy skips that copy; any other ends the scan without
			// notice. Copies found before it are kept, and the most recent copy can stay null.
			try
			{
				//path to Brisavia application from Program Files for 32-bit OS - there can only be one...
				string pathToNT = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), this.Brand);
				// A missing Brand folder gives no candidates rather than an exception.
				string[] subDirs = Directory.Exists(pathToNT) ? Directory.GetDirectories(pathToNT) : new string[0];

				//get path for another app on 64 bit machins - some are 32 bit and some are 64.
				if (Environment.Is64BitOperatingSystem)
				{
					// A 32-bit process on a 64-bit OS gets the "(x86)" folder from ProgramFiles.
					// Removing that part gives the 64-bit folder. Otherwise the x86 folder is
					// added. Union drops paths found twice.
					if (pathToNT.Contains("(x86)"))
					{
						string pathToNT64 = pathToNT.Replace(" (x86)", "");
						string[] subDirs64 = Directory.Exists(pathToNT64) ? Directory.GetDirectories(pathToNT64) : new string[0];
						subDirs = subDirs.Union(subDirs64).ToArray();
					}
					else
					{
						string pathToNTX86 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), this.Brand);
						string[] subDirsX86 = Directory.Exists(pathToNTX86) ? Directory.GetDirectories(pathToNTX86) : new string[0];
						subDirs = subDirs.Union(subDirsX86).ToArray();
					}
				}


				foreach (string subDir in subDirs)
				{
					try
					{
						// This is the last path segment, for example "CatalystEX 4.1" from
						// "...\Brisavia\CatalystEX 4.1".
						string dirName = subDir.Substring(subDir.LastIndexOf("\\")+1);
						// This is a case-sensitive prefix match, so "CatalystEX 4.1" matches the root
						// "CatalystEX".
						if (dirName.StartsWith(this.RootProgFilesDirectoryName))                                 //get the directories in ProgramFiles\Brisavia\
						{
							string appPath = Path.Combine(subDir, "nt", this.ExecutableName);
							//Check if the product is still installed (the folder still exists)
							if (File.Exists(appPath))
							{
								string version = "";
								// Figure out which installation (catalystex x.x.x.x) directory is the highest version by seeing how the text ends
								// (i.e. 9 or 10.0 not 8)
								if (Char.IsDigit(dirName.Last()))
								{
									version = dirName.Substring(dirName.LastIndexOf(" ") + 1);
								}
								else
								{
									version = Assembly.ReflectionOnlyLoadFrom(appPath).GetName().Version.ToString();
								}
								var directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), this.Brand, this.rootProgDataDirectoryName, version);
								// The copy is listed before its version text is parsed, so it stays in
								// InstalledVersions even if parsing throws.
								var installedApp = new InstalledTelnedexApplication(this, subDir, version, appPath, directoryPath);
								this.installedVersions.Add(installedApp);
								// Version needs at least major.minor. Text such as "9", or a name with
								// no space such as "CatalystEX4", throws here, and only this copy is
								// skipped.
								var currentAppVersion = new Version(version);
								// Versions are compared numerically, so 10.0 beats 9.1. On a tie, the
								// first folder found wins.
								if (mostRecentVersion == null ||
									currentAppVersion.CompareTo(mostRecentVersion) > 0)
								{
									mostRecentVersion = currentAppVersion;
									this.mostRecentInstalledCopy = installedApp;
								}
							}
						}
					}
					catch
					{
						// A copy whose version cannot be read is skipped, and the scan goes on.
					}
				}
			}
			catch
			{
				// keep going here...
			}
		}

	}


}
