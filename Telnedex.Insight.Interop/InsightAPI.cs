/*
 * Starts the Insight, spdq and admin native engines once per process and exposes them through a
 * lazily created singleton. The private constructor first copies the product and version from
 * APIStaticVars into process environment variables. It then runs each engine's main entry through
 * its invoker, installs the progress display-unit table and initializes progress. Only after that
 * does it build the five sub-API objects and write default Insight variables. The first read of
 * API triggers all of this, and the finalizer later tears down Insight and spdq unless their
 * invoker reported a fatal error.
 */
using System;
using System.Globalization;
using System.Linq;
using Telnedex.Insight.GlobalResources;
using Telnedex.Extensions;
using Telnedex.Units;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Concrete implementation of the PCL+.NET API for controlling Insight.exe. 
    /// </summary>
    public sealed class InsightAPI : IInsightAPI
    {
        #region Singleton Variables
        /// <summary>
        /// Marked volatile so the unlocked null check in API sees a fully constructed instance
        /// published by another thread.
        /// </summary>
        private static volatile InsightAPI instance;
        private static object syncRoot = new Object();
        private InsightVars vars;
        private InsightSTL stl;
        private InsightCMB cmb;
        private InsightJob job;
        private InsightPrinter printer;
        /// <summary>
        /// The constructor fills these from APIStaticVars, so Product and Version must be assigned
        /// before API is first read; later changes have no effect on the running engines.
        /// </summary>
        private static string ProductEnvVar = "STRATAPROD";
        private static string VersionEnvVar = "STRATAVER";
        #endregion

        #region Lazy Singleton Access Pattern
        public static IInsightAPI API
        {
            get
            {
                // Double-checked locking: the outer check avoids taking the lock once the instance
                // exists, and the inner check stops a thread that waited on the lock from
                // constructing a second instance and starting the engines again.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new InsightAPI();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        #region Properties
        public IInsightVars Vars
        {
            get { return vars; }
        }
        public IInsightSTL STL
        {
            get { return stl; }
        }
        public IInsightCMB CMB
        {
            get { return cmb; }
        }
        public IInsightJob Job
        {
            get { return job; }
        }
        public IInsightPrinter Printer { get { return printer; } }
        public CultureInfo UICulture
        {
            // The culture is stored on InsightProgress rather than on this object.
            get { return InsightProgress.UICulture; }
            set
            {
                InsightProgress.UICulture = value;
            }
        }
        #endregion

        #region Constructor: singleton
        private InsightAPI()
        {
            // Both variables are set before any engine is invoked, so they are already in the
            // process environment when the mains run. Target.Process leaves user and machine
            // settings untouched.
            System.Environment.SetEnvironmentVariable(ProductEnvVar, APIStaticVars.Product, EnvironmentVariableTarget.Process);
            System.Environment.SetEnvironmentVariable(VersionEnvVar, APIStaticVars.Version, EnvironmentVariableTarget.Process);

            // Passed with its length in argc/argv form, so element 0 is the program name; Product
            // is also handed to Insight as the -applicationName value.
            string[] insightMainArgs = 
            {   
                "insight",
                "-nographics",
                "-nogl",
                "-interop",
                "-applicationName",
                APIStaticVars.Product
            };
            InsightInvoker.Instance.Invoke(
                new APIDelegates.MainDelegate(InsightInterop.insightMain),
                new object[] { insightMainArgs.Length, insightMainArgs });

            string[] spdqMainArgs = 
            {
                "spdq",
                "-nographics",
                "-interop"
            };
            SpdqInvoker.Instance.Invoke(
                new APIDelegates.MainDelegate(SpdqInterop.spdqMain),
                new object[] { spdqMainArgs.Length, spdqMainArgs });


            string[] adminMainArgs = 
            {
                "admin",
                "-nographics",
                "-interop"
            };
            AdminInvoker.Instance.Invoke(
                new APIDelegates.MainDelegate(AdminInterop.adminMain),
                new object[] { adminMainArgs.Length, adminMainArgs });

            // Each unit type maps the Internal system to its own internal unit and gives English
            // and SI display units. ProgressString relies on these for its length and volume
            // substitutions.
            InsightUnits.InsightDisplayUnits = new DisplayUnitTable<InsightUnitTypes>
            {
                { InsightUnitTypes.ProgressLengthUnits, new DisplayUnitCollection { { UnitSystems.Internal, InsightUnits.InternalUnits[InsightUnitTypes.ProgressLengthUnits] }, { UnitSystems.English, "in" }, { UnitSystems.SI, "mm" } } },
                { InsightUnitTypes.ProgressVolumeUnits, new DisplayUnitCollection { { UnitSystems.Internal, InsightUnits.InternalUnits[InsightUnitTypes.ProgressVolumeUnits] }, { UnitSystems.English, "in³" }, { UnitSystems.SI, "cm³" } } },
            };
            InsightProgress.ForceInit();

            vars = new InsightVars();
            stl = new InsightSTL();
            cmb = new InsightCMB();
            job = new InsightJob();
            printer = new InsightPrinter();

            // Runs last, once Insight has been started, because it writes Insight variables.
            SetDefaultVariableValues();
        }

        private void SetDefaultVariableValues()
        {
            // The two checks use the global put, as the CheckStlSize setter does.
            // AutoSilentStlUnits has only a getter in InsightVars, so this is where it is turned
            // on.
            InteropHelper.PutInsightString("calledByLauncher", "true");
            InteropHelper.PutInsightStringGlobal("checkStlSize", "true");
            InteropHelper.PutInsightStringGlobal("autoSilentStlUnits", "true");
        }
        #endregion
        #region Finalizer
        /// <summary>
        /// Despite the appearance of this being a managed/manage wrapper, this object maintains
        /// a very unique relationship with the Insight core library.  Insight can only be started
        /// once in a given process ("ProductionSoftwareInit" is called every time).  To protect the
        /// library it must be shutdown less than or equal to the number of times it's been started.
        /// So if the API user never starts it, then it should be protected from ever attempting to
        /// stop it so as not to cause a fatal crash.
        /// </summary>
        ~InsightAPI()
        {
            // Each engine is checked separately, so a fatal error in Insight still lets spdq shut
            // down. Within each engine, the helper shutdown runs before the native exit.
            if (!InsightInvoker.Instance.FatalError)
            {
                InteropHelper.InsightShutdown();
                InsightInterop.insightExit();
            }
            if (!SpdqInvoker.Instance.FatalError)
            {
                InteropHelper.SpdqShutdown();
                SpdqInterop.spdqExit();
            }
        }
        #endregion
    }
}
