/*
 * Keeps the live status of the 3D printers listed in a modeler.setup file and passes each update
 * on to listeners. The constructor loads or creates that file. It builds statusList, which holds
 * one PrinterStatusItem for each printer of a known type, and printerDictionary, which maps each
 * printer name to its index in statusList. It then subscribes to a status source whose
 * ModelerStatus event delivers one XML status file per poll. msStatus_ModelerStatus finds the
 * printer by name, UpdatePrinterStatusFromFile parses the file into that printer's item, and the
 * handler then stamps error or offline times and raises NextStatus with a copy. AddPrinter and
 * RemovePrinter pause polling while they change ModelerList, statusList and printerDictionary
 * together and save the file. Shutdown detaches and disposes everything, and the instance cannot
 * be used after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.IO;
using System.Windows.Media.Media3D;
using System.Net;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Configuration;
using System.IO.Packaging;
using System.Globalization;

using Telnedex;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;
using Telnedex.Printers;
using Telnedex.ServiceTypes;
using Telnedex.ServiceLayer;
using Telnedex.Media3D;

using ModelServerTypes;
using ModelServer;

namespace Telnedex.ServiceLayer.PrinterStatus
{
    public class PrinterStatusService : IPrinterStatusService
    {
        #region Constructors

        /// <summary>
        /// The constructor does all the setup, including subscribing to status polling, so updates
        /// can begin before it returns. statusInterval and minStatusInterval are in seconds, and
        /// singlePrinterInterval chooses how SlowInterval is derived from them. The full derivation
        /// is traced further down, where SlowInterval is set.
        /// </summary>
        public PrinterStatusService(Dispatcher dispatcher,
                                    string clientProduct,
                                    string version,
                                    double statusInterval = 5.0,
                                    bool singlePrinterInterval = true,
                                    double minStatusInterval = 0.1)
        {
            // Any exception is traced and then rethrown, so the caller gets no instance. Steps
            // that ran before the failure, such as starting the status DLL, are not undone.
            try
            {
                statusDumpFolder = ConfigurationManager.AppSettings["DumpStatus"];
                if (statusDumpFolder == null)
                {
                    trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "* PrinterStatusService, read DumpStatus as null");
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* PrinterStatusService, read DumpStatus as [{0}]", statusDumpFolder));
                }
                // An empty or missing DumpStatus setting turns dumping off. A directory that does
                // not exist also turns it off, because statusDumpFolder is set back to null.
                // msStatus_ModelerStatus checks the same null-or-empty test before copying any
                // file.
                if (statusDumpFolder != null && statusDumpFolder.Length > 0)
                {
                    DirectoryInfo statusDumpDir = new DirectoryInfo(statusDumpFolder);
                    if (!statusDumpDir.Exists)
                    {
                        statusDumpFolder = null;
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* PrinterStatusService will DUMP all status to [{0}]", statusDumpDir.FullName));
                    }
                }

                var pack = PackUriHelper.UriSchemePack;  //forces loading PresentationCore

                // The dispatcher may be null. BuildPrinterDictionaryAndStatusList then adds items
                // to statusList on the calling thread instead of marshalling the adds.
                dispatcherForInvoke = dispatcher;

                msService = new ModelServerWinService();
                product = clientProduct;
                TelnedexApplication application;
                // The product string sets two things: the name passed to StartStatusDLL and the
                // application whose app-data folder holds the per-version data. Any product other
                // than the exact updater string takes the second branch.
                if (product == "Brisavia Updater")
                {
                    msService.StartStatusDLL("BrisaviaUpdater");
                    application = TelnedexApplication.FromProduct(TelnedexProducts.Updater);
                }
                else
                {
                    msService.StartStatusDLL("PrintWizard");
                    application = TelnedexApplication.FromProduct(TelnedexProducts.PrintWizard);
                }
                // For a version string V, dataDir is the application's app-data parent folder plus
                // V, and the setup file is dataDir\modelers\modeler.setup. The Status object
                // created later is given the same dataDir.
                string dataDir = Path.Combine(application.PathToAppDataParent, version);
                modelerSetupFile = Path.Combine(dataDir, "modelers", "modeler.setup");
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* PrinterStatusService using modeler.setup file: [{0}]", modelerSetupFile));

                if (product == "Brisavia Updater")
                {
                    //For the Updater, we want to start clean so that deeply discovering WIFI printers will rebuild their whole files if needed
                    string telnedexDirPath = Path.GetDirectoryName(modelerSetupFile);
                    // File.Delete does nothing when the file is missing but throws when its folder
                    // is missing. Checking the folder first avoids that exception.
                    if (System.IO.Directory.Exists(telnedexDirPath))
                    {
                        try
                        {
                            // If the delete fails, the failure is only traced. Construction goes
                            // on and loads whatever file is left.
                            System.IO.File.Delete(modelerSetupFile);
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format("*** PrinterStatusService: Exception deleting modeler.setup file:  {0}", ex.ToString()));
                        }
                    }
                }
                // The collection is read from the setup file. In the updater case the file may
                // have just been deleted, so the list can start empty.
                PrinterList = new ModelerSetupCollection(modelerSetupFile);

                if (PrinterList == null)
                {
                    throw new Exception(string.Format("{0} ({1})", Telnedex.ServiceLayer.GlobalResources.Resources.Status_ModelerSetupCorrupt, modelerSetupFile));
                }

                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* PrinterStatusService printer list contains {0} printers", PrinterList.ModelerList.Count));
                // Writes one trace line per configured printer with its name, display type, UDN
                // and IP address. The trace source keeps only Error level and above unless
                // configuration raises it.
                for (int i = 0; i < PrinterList.ModelerList.Count; i++)
                {
                    Modeler m = PrinterList.ModelerList.GetByIndex(i);
                    trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("{0} ({1}), UDN:{2}, IP:{3}", m.Name, m.ShortDisplayType, m.UDN, m.IPAddress));
                }
                // A non-updater client with an empty list gets one placeholder entry at the
                // loopback address, which is saved at once. The updater is left out because it
                // starts from a deleted file and fills its list by merging.
                if (PrinterList.ModelersIList.Count == 0 && product != "Brisavia Updater")
                {
                    //modeler.setup file did not exist, so create it
                    PrinterList.ModelerList.Add(new Modeler() { Name = "MyPrinter", InternalModel = "solo", IPAddress = "127.0.0.1" });
                    PrinterList.SaveModelerList(modelerSetupFile);
                }
                // validPrinterTypes is kept so that entries whose model this build does not
                // recognise can be filtered out when statusList is built.
                validPrinterTypes = PrinterInfo.PrinterTypeList;
                trace.TraceData(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "* PrinterStatusService, Valid Printer Types: ");
                System.Text.StringBuilder dictBuf = new System.Text.StringBuilder();
                foreach (KeyValuePair<PrinterTypes, string> kvp in PrinterInfo.PrinterTypeList)
                {
                    dictBuf.AppendFormat("{0},", kvp.Key);
                }
                // Each key is appended with a comma, and TrimEnd removes the last one, so two
                // types A and B are logged as "A,B".
                trace.TraceData(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, dictBuf.ToString().TrimEnd(new char[] { ',' }));

                // The merge runs before the status list is built, so printers brought in from
                // other applications' setup files also get status items.
                if (product == "Brisavia Updater")
                {
                    string modelerDir = Path.Combine(application.PathToAppDataParent, version, "modelers");
                    //Merge modeler.setup data from other applications if those applications exist
                    MergeModelerSetupFiles(modelerDir, PrinterList, validPrinterTypes);
                }
                // This order matters. The status list and printerDictionary are built from the
                // merged list. BuildPrinterNumberDictionary runs after them, so name suffixes on
                // merged printers count toward the next generated name.
                BuildPrinterDictionaryAndStatusList(PrinterList.ModelerList, validPrinterTypes);
                BuildPrinterNumberDictionary();

                // The status source is created only after the printer list is final, and it is
                // given the same data folder that holds modeler.setup.
                msStatus = new Status(dataDir);

                // With singlePrinterInterval, each printer should be polled about every
                // statusInterval seconds, with a floor set by minStatusInterval. Example with
                // statusInterval 5 and minStatusInterval 0.1: 10 printers give 0.5 s per printer,
                // which is not below 0.1, so SlowInterval is 5 s. 100 printers give 0.05 s, which
                // is below 0.1, so SlowInterval becomes 0.1 × 100 = 10 s. With 0 printers the
                // double division gives infinity, which is not below the minimum, so SlowInterval
                // is 5 s.
                if (singlePrinterInterval)
                {
                    double computedInterval = statusInterval / PrinterList.ModelersIList.Count;
                    if (computedInterval < minStatusInterval)
                    {
                        //no need to check machine any faster than once every (minStatusInterval * PrinterList.ModelersIList.Count) seconds             
                        msStatus.SlowInterval = TimeSpan.FromSeconds(minStatusInterval * PrinterList.ModelersIList.Count);
                    }
                    else
                    {
                        msStatus.SlowInterval = TimeSpan.FromSeconds(statusInterval);
                    }
                }
                else
                {
                    // Otherwise statusInterval applies to each printer in turn. For example, 5 s
                    // and 4 printers give 20 s. An empty list gives a zero SlowInterval.
                    msStatus.SlowInterval = TimeSpan.FromSeconds(statusInterval * PrinterList.ModelersIList.Count);
                }

                //This event fires every time a status file is parsed.
                msStatus.ModelerStatus += new ModelerStatusHandler(msStatus_ModelerStatus);
            
                // The handler is attached before subscribing, so no parsed status can arrive
                // without a handler in place.
                msStatus.Subscribe();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService() - {0}", ex.ToString()));
                throw;
            }
        }
        #endregion

        #region Public Methods and Properties

        public bool AddPrinter(IPAddress newIPAddress, out string errorString)
        {
            errorString = "";
            bool printerIPAlreadyInList = false;
            string existingPrinterName = "";

            //Check to see if the IP address is in the printer list already
            for (int i = 0; i < PrinterList.ModelerList.Count; i++)
            {
                // Each saved address is parsed and compared as an IPAddress, not as text, so equal
                // addresses match even when their text forms differ.
                IPAddress addrInList = System.Net.IPAddress.Parse(PrinterList.ModelerList.GetByIndex(i).IPAddress);
                if (addrInList.Equals(newIPAddress))
                {
                    printerIPAlreadyInList = true;
                    existingPrinterName = PrinterList.ModelerList.GetByIndex(i).Name;
                    break;
                }
            }
            if (printerIPAlreadyInList)
            {
                errorString = string.Format("{0} ({1})", Telnedex.ServiceLayer.GlobalResources.Resources.Status_PrinterAlreadyInList, existingPrinterName);
                return false;
            }
            if (newIPAddress.ToString() == "0.0.0.0")
            {
                errorString = Telnedex.ServiceLayer.GlobalResources.Resources.Status_InvalidIP;
                return false;
            }

            bool success = false;
            PrinterTypes printerType = default(PrinterTypes);
            string serialNumber = null;

            try
            {
                //Find out which printer is at the specified IP address. (Also validates that it IS a printer)
                bool verifyPrinterSuccess = PrinterInfo.VerifyPrinter(newIPAddress, out printerType, out serialNumber);
                if (verifyPrinterSuccess)
                {
                    // Polling is stopped synchronously before the lists change, because the status
                    // handler reads ModelerList, statusList and printerDictionary.
                    msStatus.UnsubscribeSynch();
                    try
                    {
                        Modeler m = new Modeler();
                        m.IPAddress = newIPAddress.ToString();
                        m.InternalModel = printerType.ToUnmString();
                        m.SerialNumber = serialNumber;
                        // A UDN is formed from the model name followed by the serial number. It is
                        // skipped when the serial is an empty string.
                        if (serialNumber != "")
                        {
                            m.UDN = string.Format("{0}{1}", PrinterGender.FromPrinterType(printerType).Model, serialNumber);
                        }
                        // When the UDN is an empty string, GeneratePrinterName builds a model_N
                        // name from printerNumberDictionary. Otherwise the UDN itself becomes the
                        // name.
                        m.Name = this.GeneratePrinterName(m.UDN, m.InternalModel);
                        PrinterList.ModelerList.Add(m);
                        //Save the modelerList to the modeler.setup
                        PrinterList.SaveModelerList(modelerSetupFile);

                        //Create a new status item and add it to the list so that it will start getting updated
                        PrinterStatusItem psi = CreatePrinterStatusItem(printerType, m.Name, "", newIPAddress);
                        psi.UnitSystem = unitSystem;
                        AddToSortedStatusList(psi);
                        success = true;
                    }
                    finally
                    {
                        // Polling is resumed even when saving or adding the item throws.
                        msStatus.Subscribe();
                    }
                }
                else
                {
                    errorString = Telnedex.ServiceLayer.GlobalResources.Resources.Status_CantConnectToPrinter;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from verification, saving or insertion are only traced. They surface
                // to the caller as the generic add-failure message set below.
                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in PrinterStatusService.AddPrinter. {0}", ex.ToString()));
            }
            // This branch is reached by exceptions, which leave errorString empty. The cases that
            // return early or fail verification have already set their own message.
            if (!success && errorString == "")
            {
                errorString = Telnedex.ServiceLayer.GlobalResources.Resources.Status_ErrorDuringAdd;
            }

            return success;
        }

        /// <summary>
        /// Returns the live collection, not a copy. It is the same instance the service changes in
        /// AddPrinter and RemovePrinter. BuildPrinterDictionaryAndStatusList replaces it, and
        /// Shutdown sets it to null.
        /// </summary>
        public ObservableCollection<PrinterStatusItem> GetPrinterStatus()
        {
            return statusList;
        }

        /// <summary>
        /// OnNextStatus raises this with a null sender. A status parsed while no handler is
        /// attached reaches no one, though the item in statusList is still updated.
        /// </summary>
        public event NextStatusEventHandler NextStatus;

        public ModelerSetupCollection PrinterList { get; protected set; }

        /// <summary>
        /// Removes the printer from modeler.setup, statusList and printerDictionary while polling
        /// is paused. All indexes are then rebuilt, because every item after the removed one moves
        /// up by one.
        /// </summary>
        public void RemovePrinter(PrinterStatusItem psi)
        {
            //Remove from PrinterList and statusList
            msStatus.UnsubscribeSynch();
            try
            {
                // Both the list here and the status callbacks find the printer by name.
                PrinterList.ModelerList.Remove(psi.Printer.Name);
                PrinterList.SaveModelerList(modelerSetupFile);

                statusList.Remove(psi);

                printerDictionary.Remove(psi.Printer.Name);
                // For example, removing B from A, B, C leaves A at 0 and re-maps C from 2 to 1.
                for (int i = 0; i < statusList.Count; i++)
                {
                    printerDictionary[statusList[i].Printer.Name] = i;
                }
            }
            finally
            {
                // Polling is resumed even when saving the list throws.
                msStatus.Subscribe();
            }
        }


        /// <summary>
        /// Each step runs in order inside one try block. If a step throws, the remaining steps are
        /// skipped and the exception is only traced. Afterwards msStatus, PrinterList and
        /// statusList are null, so no other member can be used.
        /// </summary>
        public void Shutdown()
        {
            try
            {
                // The handler is removed before unsubscribing, so no status that arrives during
                // shutdown reaches code that is about to lose its lists.
                msStatus.ModelerStatus -= new ModelerStatusHandler(msStatus_ModelerStatus);
                msStatus.UnsubscribeSynch();
                msService.StopStatusDLL();
                msStatus.DoDispose();
                msStatus = null;
                PrinterList.Dispose();
                PrinterList = null;
                statusList = null;
                // trace is static, so closing it here affects every instance of the class in the
                // process.
                trace.Flush();
                trace.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.Shutdown - {0}", ex.ToString()));
            }
        }

        public UnitSystems UnitSystem
        {
            get { return unitSystem; }
            set
            {
                // Setting the same value again does nothing. A change is pushed to every existing
                // item, because the items do not read this field; AddPrinter gives a new item the
                // current value.
                if (value != unitSystem)
                {
                    unitSystem = value;

                    //Since only PrinterStatus objects are aware of UnitSystem, we make sure to update all existing PrinterStatus objects in statusList
                    if (statusList != null)
                    {
                        foreach (PrinterStatusItem psi in statusList)
                        {
                            psi.UnitSystem = value;
                        }
                    }
                }
            }
        }

        #endregion

        #region Private Methods and Properties

        /// <summary>
        /// Runs once for each parsed status file. It looks up the printer's item by name, updates
        /// it from the file, keeps error and offline start times across polls, and raises
        /// NextStatus. Any exception is traced and swallowed so that one bad file does not stop
        /// later updates.
        /// </summary>
        void msStatus_ModelerStatus(string PrinterName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
        {
            try
            {
                // The dump copy must happen before UpdatePrinterStatusFromFile, because that
                // method deletes the status file when it finishes.
                if (statusDumpFolder != null && statusDumpFolder.Length > 0)
                {
                    //Dump the unparsed status file to a working directory
                    try
                    {
                        // The dump name is the printer name with spaces changed to hyphens, then
                        // an underscore, then a timestamp of two-digit year, month, day, hour,
                        // minute, second and hundredths. So "Lab Printer" gives "Lab-Printer_"
                        // followed by 14 digits and ".log". File.Copy does not overwrite, and any
                        // copy failure is ignored.
                        string statusDumpPath = Path.Combine(statusDumpFolder, String.Format("{0}_{1:yyMMddHHmmssff}.log", PrinterName.Replace(" ", "-"), DateTime.Now));
                        File.Copy(FileName, statusDumpPath);
                    }
                    catch
                    {
                    }
                }
                // Names that are not in printerDictionary are ignored. This covers printers whose
                // model was filtered out and printers removed while a poll was in flight.
                if (printerDictionary.ContainsKey(PrinterName))
                {
                    int indx = printerDictionary[PrinterName];
                    if (indx >= 0 && indx < statusList.Count)
                    {
                        PrinterStatusItem psi = statusList[indx];
                        // The printer is found by name, since printers of unknown types have no
                        // item in statusList and its indexes need not match ModelerList's.
                        Modeler m = PrinterList.ModelerList[PrinterName];

                        // The prior state and timestamps are read before the update. They are used
                        // to tell whether the state changed and to restore the times when it did
                        // not.
                        PrinterStates currentStatus = psi.Status;
                        DateTime? currentErrorDateTime = psi.ErrorOrPauseTime;
                        DateTime? currentOfflineDateTime = psi.OfflineDateTime;

                        UpdatePrinterStatusFromFile(psi, FileName, CmdResult, CmdResultLength, m);

                        //Figure out what to do with the error/offline times
                        if (currentStatus != psi.Status)
                        {
                            psi.ErrorOrPauseTime = null;
                            psi.OfflineDateTime = null;
                            if (psi.Status == PrinterStates.ERROR || psi.Status == PrinterStates.PAUSED || psi.Status == PrinterStates.OUT_OF_MATERIAL)
                            {
                                psi.ErrorOrPauseTime = psi.StatusDateTime;
                            }
                            else if (psi.Status == PrinterStates.DISCONNECTED)
                            {
                                psi.OfflineDateTime = psi.StatusDateTime;
                            }
                        }
                        else
                        {
                            psi.ErrorOrPauseTime = currentErrorDateTime;
                            psi.OfflineDateTime = currentOfflineDateTime;
                        }

                        //Raise the NextStatus event to notify the ViewModel
                        //call Deep copy w/materials added so components don't have to carefully copy materials
                        OnNextStatus(psi.DeepCopy());
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.msStatus_ModelerStatus.  {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Keeps statusList sorted by name with String.CompareTo by finding the first item whose
        /// name is not less than the new one. Example: adding B to A, C, D inserts at index 1,
        /// records B as 1, then shifts C to 2 and D to 3.
        /// </summary>
        private void AddToSortedStatusList(PrinterStatusItem psi)
        {
            int insertIndex = 0;
            while (insertIndex < statusList.Count && statusList[insertIndex].Printer.Name.CompareTo(psi.Printer.Name) < 0)
            {
                insertIndex++;
            }
            statusList.Insert(insertIndex, psi);
            // Dictionary Add throws on a name that is already present. Names therefore have to be
            // unique across statusList.
            printerDictionary.Add(psi.Printer.Name, insertIndex);
            for (int i = insertIndex + 1; i < statusList.Count; i++)
            {
                printerDictionary[statusList[i].Printer.Name] = i;
            }
        }

        /// <summary>
        /// Replaces both collections. Printers whose type is not in validPrinterTypes are skipped,
        /// so count, not i, is the index into statusList. A printer whose entry throws, such as a
        /// malformed address, is skipped too.
        /// </summary>
        private void BuildPrinterDictionaryAndStatusList(ModelersByName printerCollection, IDictionary<PrinterTypes, string> validPrinterTypes)
        {
            // The outer catch handles failures outside the per-printer loop. Failures inside it
            // are caught for each printer by the inner catch.
            try
            {
                //Get rid of any prior objects
                printerDictionary = new SortedDictionary<string, int>();
                statusList = new ObservableCollection<PrinterStatusItem>();

                int count = 0;
                for (int i = 0; i < printerCollection.Count; i++)
                {
                    try
                    {
                        Modeler m = printerCollection.GetByIndex(i);
                        //test to see if modeler from the modeler.setup file is a printer type recognized by the running PW version
                        //If not, it must have come from a different PW version, so just ignore it.
                        if (m.InternalModel.PrinterTypeInDictionary(validPrinterTypes))
                        {
                            PrinterTypes printerType = m.InternalModel.Parse();
                            PrinterStatusItem psi = CreatePrinterStatusItem(printerType, m.Name, m.Location, IPAddress.Parse(m.IPAddress));
                            // An empty or null UDN in the setup file leaves the item's own UDN
                            // untouched.
                            if (!string.IsNullOrEmpty(m.UDN))
                            {
                                psi.Printer.UDN = m.UDN;
                            }
                            if (dispatcherForInvoke != null)
                            {
                                // Invoke runs the add on the dispatcher's thread and waits for it.
                                // This keeps the change on the thread that owns any WPF bindings
                                // to the collection, and statusList already holds the item when
                                // its index is recorded.
                                dispatcherForInvoke.Invoke(DispatcherPriority.Normal, new Action(() => statusList.Add(psi)));
                            }
                            else
                            {
                                statusList.Add(psi);
                            }
                            // count++ supplies the current count and then increments it, so the
                            // first valid printer maps to 0, the second to 1, and so on, in step
                            // with statusList.
                            printerDictionary.Add(m.Name, count++);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A printer whose entry cannot be used is left out; the others still get
                        // their status items.
                        System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.BuildPrinterDictionaryAndStatusList.  {0}", ex.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.BuildPrinterDictionaryAndStatusList.  {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Records, for each printer type, the highest numeric suffix already used in a name, so
        /// that GeneratePrinterName can continue from it. Every known type starts at 0, keyed by
        /// the same ToUnmString form that AddPrinter stores in InternalModel.
        /// </summary>
        private void BuildPrinterNumberDictionary()
        {
            printerNumberDictionary = new SortedDictionary<string, int>();
            foreach (KeyValuePair<PrinterTypes, string> kvp in PrinterInfo.PrinterTypeList)
            {
                printerNumberDictionary.Add(kvp.Key.ToUnmString(), 0);
            }
            for (int i = 0; i < PrinterList.ModelerList.Count; i++)
            {
                Modeler m = PrinterList.ModelerList.GetByIndex(i);
                // The suffix is everything after the first underscore, parsed with
                // NumberStyles.None, so only plain digits are accepted. "solo_12" yields 12, while
                // "my_printer_3" yields "printer_3", which fails to parse and is skipped.
                int index = m.Name.IndexOf('_');
                if (index >= 0)
                {
                    string sNumber = m.Name.Substring(index + 1, m.Name.Length - (index + 1));
                    int number;
                    if (Int32.TryParse(sNumber, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                    {
                        // An InternalModel that is not in PrinterTypeList has no key here and is
                        // left out.
                        int highest;
                        // Only a larger number replaces the stored value. Two printers numbered 3
                        // and 7 of the same type leave 7, and the next generated name gets 8.
                        if (printerNumberDictionary.TryGetValue(m.InternalModel, out highest) && number > highest)
                        {
                            printerNumberDictionary[m.InternalModel] = number;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new item with relative image URIs and fills the gender's envelope, support
        /// styles, interior styles and slice heights from PrinterInfo. Each list comes with its
        /// default, chosen by the matching factory. The method is static and uses no service state.
        /// </summary>
        private static PrinterStatusItem CreatePrinterStatusItem(PrinterTypes printerType, string name, string location, IPAddress ipAddress)
        {
            PrinterStatusItem psi = new PrinterStatusItem(printerType, name, location, ipAddress);
            // The small image starts as the offline icon. UpdatePrinterStatusFromFile replaces it
            // with the icon for the parsed state.
            psi.ImageSmall = new Uri(String.Format("..\\Images\\Printer States\\64x64\\{0}_offline.png", printerType.ToUnmString()), UriKind.Relative);
            psi.ImageNoStatus = new Uri(String.Format("..\\Images\\Printer States\\128x128\\{0}.png", printerType.ToUnmString()), UriKind.Relative);
            //The PrinterGender does not have all of the dimensional data. Fill in the rest here
            psi.Printer.Gender.Envelope = PrinterInfo.GetBuildEnvelope(printerType);

            SupportTypes supportTypes = default(SupportTypes);
            IDictionary<SupportTypes, string> supportTypesList = PrinterInfo.GetSupportTypeList(printerType, out supportTypes);
            SupportStyleItem defaultSupportStyle;
            psi.Printer.Gender.ValidSupportStyles = SupportStyleItemFactory.CreateSupportStyleList(supportTypesList, supportTypes, out defaultSupportStyle);
            psi.Printer.Gender.DefaultSupportStyle = defaultSupportStyle;

            PartInteriorStyles partInteriorStyles = default(PartInteriorStyles);
            IDictionary<PartInteriorStyles, string> partInteriorStylesList = PrinterInfo.GetPartInteriorStyleList(printerType, out partInteriorStyles);
            PartInteriorStyleItem defaultPartInteriorStyle;
            psi.Printer.Gender.ValidPartInteriorStyles = PartInteriorStyleItemFactory.CreatePartInteriorStyleList(partInteriorStylesList, partInteriorStyles, out defaultPartInteriorStyle);
            psi.Printer.Gender.DefaultPartInteriorStyle = defaultPartInteriorStyle;

            float defaultSliceHeight;
            ICollection<float> sliceHeights = PrinterInfo.GetSliceHeightList(printerType, out defaultSliceHeight);
            SliceHeightItem defaultSliceHeightItem;
            psi.Printer.Gender.ValidSliceHeights = SliceHeightItemFactory.CreateSliceHeightList(sliceHeights, defaultSliceHeight, out defaultSliceHeightItem);
            psi.Printer.Gender.DefaultSliceHeight = defaultSliceHeightItem;

            return psi;
        }

        /// <summary>
        /// Writes statusList as index–name pairs, then printerDictionary in key order, so the two
        /// can be compared. Entries with equal names should show equal indexes. The events are
        /// written at Information level.
        /// </summary>
        private void DumpPrinterDictionaryAndStatusList()
        {
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "=== Telnedex.ServiceLayer.PrinterStatusService dump of StatusList ===");
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "== Status list");

            for (int i = 0; i < statusList.Count; i++)
            {
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("{0} - {1}", i, statusList[i].Printer.Name));
            }
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "== Printer dictionary (look up index by printer name)");

            foreach (KeyValuePair<string, int> kvp in printerDictionary)
            {
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("{0} - {1}", kvp.Key, kvp.Value));
            }
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, "=================================================================");
        }

        /// <summary>
        /// When the UDN is not an empty string, it is used as the name unchanged. Otherwise the
        /// name is the gender's model plus "_" and the next number for internalModel. That number
        /// is stored back, so if the highest recorded number is 3 the name ends in "_4", and the
        /// next call gives "_5".
        /// </summary>
        private string GeneratePrinterName(string udn, string internalModel)
        {
            string generatedName;
            if (udn != "")
            {
                generatedName = udn;
            }
            else
            {
                PrinterGender pg = PrinterGender.FromPrinterType(internalModel.Parse());
                // The pre-increment updates printerNumberDictionary in place. The indexer throws
                // when internalModel is not a key; in AddPrinter that exception becomes the
                // generic add-failure message.
                generatedName = string.Format("{0}_{1}", pg.Model, (++printerNumberDictionary[internalModel]).ToString(CultureInfo.InvariantCulture));
            }
            return generatedName;
        }

        /// <summary>
        /// Merges the printers known to other installed applications (FDMControlCenter and CatalystEX), whose modeler.setup files are
        /// stored in COMMONAPPDATA, into the given printer list and saves the result to the modeler.setup file in modelerSetupDir.
        /// 
        /// A file named ".imported" is created in modelerSetupDir to note that the merge was done.
        /// </summary>
        private void MergeModelerSetupFiles(string modelerSetupDir, ModelerSetupCollection printerList, IDictionary<PrinterTypes, string> validPrinterTypes)
        {
            // The ".imported" marker is checked only for products other than the updater. The
            // updater merges every time it starts, because it has just deleted its own file.
            string importModelerSetupFile = Path.Combine(modelerSetupDir, ".imported");

            bool doMerge = true;
            if (product != "Brisavia Updater" && File.Exists(importModelerSetupFile))
            {
                //Prevent this merge from being performed too frequently
                doMerge = false;
            }
            try
            {
                if (doMerge)
                {
                    FileInfo fi = new FileInfo(Path.Combine(modelerSetupDir, "modeler.setup"));
                    // When the target file is read-only, the merge is skipped entirely, the setup
                    // file is left as it is, and no marker is written.
                    if (!(fi.IsReadOnly))
                    {
                        // The two sources are merged in the order shown.
                        // FindMostRecentModelersetup returns "" when a source has no setup file,
                        // and that source is then skipped.
                        string fdcModelerSetupFile = FindMostRecentModelersetup("Brisavia", "FDMControlCenter" );
                        if (fdcModelerSetupFile != "")
                        {
                            printerList.MergeFrom(new ModelerSetupCollection(fdcModelerSetupFile));
                        }
                        string pwDimensionModelerSetupFile = FindMostRecentModelersetup("Dimension", "CatalystEX");
                        if (pwDimensionModelerSetupFile != "")
                        {
                            printerList.MergeFrom(new ModelerSetupCollection(pwDimensionModelerSetupFile));
                        }
                        //Save the merged list
                        printerList.SaveModelerList(Path.Combine(modelerSetupDir, "modeler.setup"));
                        // Only the file's existence matters here, so the writer is closed at once.
                        File.CreateText(importModelerSetupFile).Dispose();
                    }
                }
            }
            catch(Exception )
            {
                //Nothing intentionally. printerList is already initialized with modelerSetupFile contents.
            }
        }

        /// <summary>
        /// Looks under CommonApplicationData\brand\product for version-named subfolders and returns
        /// the modeler.setup from the highest version that has one, or "" if none is found. A
        /// folder whose name is not a version is passed over.
        /// </summary>
        private string FindMostRecentModelersetup(string brand, string product)
        {
            // The root is CommonApplicationData\brand\product. Each subfolder name is tested as a
            // Version, and the newest one holding modelers\modeler.setup wins.
            string rootDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), brand, product);
            string resultPath = "";
            Version mostRecentVersion = new Version("0.0");
            try
            {
                if (Directory.Exists(rootDir))
                {
                    foreach (string versionDir in Directory.GetDirectories(rootDir))
                    {
                        // The folder name is found by removing the root path and a backslash from
                        // the full path that GetDirectories returns.
                        string versionString = versionDir.Replace(rootDir + "\\", "");
                        Version version;
                        // Version compares field by field as numbers. Folders "4.2", "4.10" and
                        // "beta" therefore give 4.10 as the newest, and "beta" fails to parse.
                        // Version.TryParse also rejects a single number such as "5". Because the
                        // search starts at 0.0, a folder named "0.0" never wins.
                        if (Version.TryParse(versionString, out version) && version > mostRecentVersion)
                        {
                            string modelerSetupPath = Path.Combine(rootDir, versionString, "modelers", "modeler.setup");
                            // A newer version folder without a setup file does not replace an
                            // older one that has one.
                            if (File.Exists(modelerSetupPath))
                            {
                                mostRecentVersion = version;
                                resultPath = modelerSetupPath;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from directory access is written to the console, and the method
                // returns the best path found before the failure, or "".
                Console.WriteLine(string.Format("*** Exception in FindMostRecentModelersetup:  {0}", ex.Message));
            }

            return resultPath;
        }

        private void OnNextStatus(PrinterStatusItem psi)
        {
            if (NextStatus != null)
            {
                NextStatus(null, new NextStatusEventArgs(psi));
            }
        }

        /// <summary>
        /// Resets the item, then fills it from the status XML unless the file is missing or empty
        /// or the command reported a result. It sets the state icons and deletes the status file at
        /// the end. A missing required table or a bad value in an unguarded field throws into the
        /// outer catch, which skips the remaining fields and the icons.
        /// </summary>
        private void UpdatePrinterStatusFromFile(PrinterStatusItem psi, string xmlFilename, string cmdResult, int cmdResultLength, Modeler modeler)
        {
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("PW: -> UpdatePrinterStatusFromFile for printer {0}", psi.Printer.Name));
            Stopwatch sw = new Stopwatch();
            sw.Start();

            FileInfo xmlFile;
            FileStream fstr = null;
            try
            {
                //Reset the values because old ones may linger around if information for them is not provided in the status file.
                bool leaveCondensedVersionData = false;
                xmlFile = new FileInfo(xmlFilename);
                // leaveCondensedVersionData is true exactly when the file will not be parsed. It
                // is passed to ClearAndDefaultDisconnected, which resets the item in either case.
                if (xmlFile == null || !xmlFile.Exists || xmlFile.Length == 0 || cmdResultLength != 0 )
                {
                    leaveCondensedVersionData = true;
                }
                psi.ClearAndDefaultDisconnected(leaveCondensedVersionData);
                // StatusDateTime is set to the local time of this poll. msStatus_ModelerStatus
                // copies it into ErrorOrPauseTime or OfflineDateTime when the state changes.
                psi.StatusDateTime = DateTime.Now;

                //Assume that in all error cases the CmdResultLength is not 0. This might not be the case. This is from DC.dll
                if (xmlFile != null && xmlFile.Exists && xmlFile.Length > 0 && cmdResultLength == 0 )  
                {
                    using (fstr = File.OpenRead(xmlFilename))
                    {
                        DataSet dataset = new DataSet("Status");
                        // DTD processing is ignored and there is no resolver, so the reader
                        // fetches no external entities. Whitespace-only nodes are dropped before
                        // DataSet.ReadXml infers tables from the elements.
                        XmlReaderSettings readerSettings = new XmlReaderSettings();
                        readerSettings.DtdProcessing = DtdProcessing.Ignore;
                        readerSettings.XmlResolver = null;
                        readerSettings.IgnoreWhitespace = true;
                        using (XmlReader reader = XmlReader.Create(fstr, readerSettings))
                        {
                            dataset.ReadXml(reader);
                        }
                        // The ExtractedStatus, General and MachineStatusCurrentJob tables must
                        // each exist with at least one row. A missing table returns null here and
                        // throws, which aborts the parse.
                        DataRow extractedStatusRow = dataset.Tables["ExtractedStatus"].Rows[0];

                        DataRow generalRow = dataset.Tables["General"].Rows[0];
                        //modelerType may bring back "" if it doesn't exist
                        DataRow machineStatusCurrentJobRow = dataset.Tables["MachineStatusCurrentJob"].Rows[0];

                        // For the one model checked here, a "Part Done" state takes the job fields
                        // from MachineStatusPreviousJob instead of the current-job row.
                        if (psi.Printer.Gender.Model == "maxum")
                        {
                            /*  -->  MCCMAXUM State = "Part Done" is the error condition as this just indicates end of XY and Z lifting starts since no support_ support we have to switch to current job row again.   
                                     Because of the condition above, we are not able to get jobname, owner, pack, thumbnail etc. 
                                     This is necessary fix to get remaining columns because we did not sent previous job row to ui except "not in table" changes                         */

                            if ((string)extractedStatusRow["modelerState"] == "Part Done")
                                machineStatusCurrentJobRow = dataset.Tables["MachineStatusPreviousJob"].Rows[0];
                        }

                        DataRow soloRow = null;
                        // When a table named "solo" is present, it supplies the serial number. A
                        // modeler row with a productSerialNumber column, read further down,
                        // overwrites it.
                        if (dataset.Tables["solo"] != null)
                        {
                            soloRow = dataset.Tables["solo"].Rows[0];
                            psi.Printer.SerialNumber = (string)soloRow["productSerialNumber"];
                        }

                        // The comparison ignores case. A disconnected printer skips all the detail
                        // below and keeps the cleared defaults, but it still gets its state icons
                        // at the end.
                        if ( ((string)extractedStatusRow["modelerState"]).ToLower() != "disconnected" )
                        {
                            DataRow modelerRow = null;
                            if (dataset.Tables[generalRow["modelerType"].ToString()] != null)
                            {
                                modelerRow = dataset.Tables[generalRow["modelerType"].ToString()].Rows[0]; //options: Dimension, Mariner, MaxumMFirmware   
                            }
                            else if (dataset.Tables["Mariner"] != null)
                            {
                                modelerRow = dataset.Tables["Mariner"].Rows[0]; //the Maxum status file says its modelerType is Mariner, so check here.
                            }

                            // These four fields share one try. If one throws, for example on a
                            // missing column, the fields after it keep their cleared values.
                            try
                            {
                                psi.SetStatus((string)extractedStatusRow["modelerState"]);
                                psi.StatusExplanation = (string)extractedStatusRow["statusExplanation"];
                                psi.ExplanationType = (string)extractedStatusRow["explanationType"];
                                psi.JobName = (string)extractedStatusRow["partName"];
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine(String.Format("*** PW: Exception:  {0} | {1} | {2}", ex.Message, ex.Source, ex.StackTrace));
                            }


                            // The listed models report their controller version in
                            // ExtractedStatus. All others use productVersion from the modeler row
                            // when that column exists.
                            if (psi.Printer.Gender.Model == "900mc" || psi.Printer.Gender.Model == "400mcl" || psi.Printer.Gender.Model == "400mcs" || psi.Printer.Gender.Model == "360mcl" || psi.Printer.Gender.Model == "360mcs" ||
                                psi.Printer.Gender.Model == "telnedex2" || psi.Printer.Gender.Model == "telnedex4" || psi.Printer.Gender.Model == "mojo" || psi.Printer.Gender.Model.Contains("vantage") || psi.Printer.Gender.Model.Contains("titan") || psi.Printer.Gender.Model == "maxum")
                            {
                                psi.CurrentControllerVersion = (string)extractedStatusRow["controllerVersion"];
                            }
                            else if (modelerRow != null && modelerRow.Table.Columns.Contains("productVersion"))
                            {
                                    psi.CurrentControllerVersion = (string)modelerRow["productVersion"];
                            }

                            if (modelerRow != null && modelerRow.Table.Columns.Contains("productSerialNumber"))
                            {
                                psi.Printer.SerialNumber = (string)modelerRow["productSerialNumber"];
                            }

                            if (modelerRow != null)
                            {
                                try
                                {
                                    if (modelerRow.Table.Columns.Contains("materials"))
                                    {
                                        string materials = (string)modelerRow["materials"];
                                        if (!string.IsNullOrEmpty(materials))
                                        {
                                            // The list is trimmed and each single space becomes a
                                            // comma and a space, so "A B C" becomes "A, B, C".
                                            psi.Printer.Materials = materials.Trim().Replace(" ", ", ");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading materials field from gender row for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                                }
                            }


                            if (generalRow != null && generalRow.Table.Columns.Contains("serverTime"))
                            {
                                try
                                {
                                    DateTime? systemTime = (DateTime?)generalRow["serverTime"];
                                    if (systemTime.HasValue)
                                    {
                                        DateTime unspecifiedTime = systemTime.Value;
                                        // The tick count is kept and only Kind is set to Local.
                                        // The printer's clock reading is therefore shown as-is,
                                        // with no time zone conversion. The same pattern is used
                                        // for every timestamp below.
                                        DateTime localTime = new DateTime(unspecifiedTime.Ticks, DateTimeKind.Local);
                                        psi.PrinterSystemTime = localTime;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing serverTime field for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                                }
                            }

                            //update the JobImage first so it's ready to go when we raise the NextStatus event
                            if (psi.JobName != "" && machineStatusCurrentJobRow != null)
                            {
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("thumbnail"))
                                {
                                    byte[] thumbnailData = (byte[])machineStatusCurrentJobRow["thumbnail"];
                                    int hash = 0;
                                    if (thumbnailData != null && thumbnailData.Length > 0)
                                    {
                                        // The hash is the first four bytes of the SHA-1 digest
                                        // read as an Int32. It is passed to SetJobImage together
                                        // with the image decoded at 512 × 512. An empty or null
                                        // thumbnail leaves the image untouched.
                                        hash = BitConverter.ToInt32(crypto.ComputeHash(thumbnailData), 0);
                                        psi.SetJobImage(PackThumbnailGenerator3D.CMBThumbFromCompressedBase64(512, 512, thumbnailData), hash);
                                    }
                                }
                            }
                            else
                            {
                                psi.JobImage = null;
                            }

                            //Realtime Materials (in percentages)
                            psi.ModelMaterialRemaining = Convert.ToDouble((float)extractedStatusRow["modelMatlRemainingSpool"]);
                            psi.SupportMaterialRemaining = Convert.ToDouble((float)extractedStatusRow["supportMatlRemainingSpool"]);
                            // A paused printer with either spool at 0 is reported as out of
                            // material. msStatus_ModelerStatus treats that state like an error
                            // when it stamps the error time.
                            if (psi.Status == PrinterStates.PAUSED)
                            {
                                if (psi.ModelMaterialRemaining == 0.0 || psi.SupportMaterialRemaining == 0.0)
                                {
                                    psi.Status = PrinterStates.OUT_OF_MATERIAL;
                                }
                            }

                            //These are the percentages of material required to complete the job. If this is greater than the material
                            //remaining, the user should be prompted that one of the materials will run out during the print.
                            psi.ModelMaterialRemainingPart = Convert.ToDouble((float)extractedStatusRow["modelMatlRemainingPart"]);
                            psi.SupportMaterialRemainingPart = Convert.ToDouble((float)extractedStatusRow["supportMatlRemainingPart"]);
                            // WillRunOut compares the percentage the job still needs against the
                            // percentage left on the spool. For example, 35 needed against 20
                            // remaining sets it. It is only ever set to true here.
                            if (psi.ModelMaterialRemainingPart > psi.ModelMaterialRemaining || psi.SupportMaterialRemainingPart > psi.SupportMaterialRemaining)
                            {
                                psi.WillRunOut = true;
                            }
                            psi.OOMWarningImage = new Uri("..\\Images\\OOMWarningImage-24x24.png", UriKind.Relative);

                            //Realtime part progress percentage
                            psi.PctComplete = Int32.Parse((string)extractedStatusRow["jobProgress"], CultureInfo.InvariantCulture);
                            if (psi.Status == PrinterStates.OUT_OF_MATERIAL)
                            {
                                Trace.WriteLine(String.Format("PW: UpdatePrinterStatusFromFile, Printer {0} OOM, JobName={1}, jobProgress={2}", modeler.Name, psi.JobName ,  psi.PctComplete.ToString(CultureInfo.InvariantCulture)));
                            }
                            //Realtime EST remaining
                            string timeRemaining = (string)extractedStatusRow["timeRemaining"];
                            // Only an "H:MM" value is parsed. "12:30" gives 12 h 30 min, and any
                            // parts after the second colon are ignored. A parse failure is traced
                            // and TimeRemaining keeps its cleared value.
                            if (timeRemaining != null && timeRemaining != "" && timeRemaining.Contains(':'))
                            {
                                try
                                {
                                    string[] stime = timeRemaining.Split(':');
                                    int hours = Int32.Parse(stime[0], CultureInfo.InvariantCulture);
                                    int mins = Int32.Parse(stime[1], CultureInfo.InvariantCulture);
                                    psi.TimeRemaining = new TimeSpan(hours, mins, 0);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine(String.Format("*** PW: Exception in UpdatePrinterStatusFromFile, parsing timeRemaining for printer {0}, timeRemaining {1}.  {2}", psi.Printer.Name, timeRemaining, ex.ToString()));
                                }
                            }

                            //Material Types
                            double ModelMaterialCapacity = 0.0, SupportMaterialCapacity = 0.0;
                            double initialModelMatl = 0.0, initialSupportMatl = 0.0;
                            int unknownModelMatl = 0, unknownSupportMatl = 0;
                            // The Cassette table is required; if it is missing, Rows is read from
                            // null and parsing aborts. Only 2 or 4 rows are processed. Any other
                            // count is traced, no cassette is added, and both material types stay
                            // "".
                            int cassetteRowCount = dataset.Tables["Cassette"].Rows.Count;
                            string modelMaterialType = "";
                            string modelMaterialStatus = "";
                            string supportMaterialType = "";
                            string supportMaterialStatus = "";
                            if (cassetteRowCount != 2 && cassetteRowCount != 4)
                            {
                                System.Diagnostics.Trace.WriteLine(String.Format("*** PW: ERROR: Unexpected # cassettes -- {0}", cassetteRowCount));
                            }
                            else
                            {
                                psi.MaterialBayConfig = MaterialBayConfigurationExtensions.Parse(psi.Printer.Gender.Type, cassetteRowCount);
                                for (int j = 0; j < dataset.Tables["Cassette"].Rows.Count; j++)
                                {
                                    try
                                    {
                                        double currMatl = 0.0;
                                        StringBuilder debugtrace = new StringBuilder(String.Format("MATL:   Mod [{0}/{1}], ", modeler.Name, modeler.InternalModel));
                                        DataRow cassetteRow = dataset.Tables["Cassette"].Rows[j];
                                        int spool;
                                        if (cassetteRow.Table.Columns.Contains("spool"))
                                        {
                                            // Controllers that send a spool column give the spool
                                            // number directly. Otherwise rows are numbered by
                                            // position, so row 0 is spool 1.
                                            spool = Convert.ToInt32((string)cassetteRow["spool"]);
                                        }
                                        else
                                        {
                                            //For compatibility with 5.3.0 controllers, map the attributes by index
                                            spool = j + 1;
                                        }
                                        // The cassette is built from its status before the status
                                        // column is checked. If that read or the enum parse
                                        // throws, the per-cassette catch skips this cassette.
                                        CassetteItem cassette = new CassetteItem(spool,
                                                                                 Telnedex.CassetteStatusExtensions.Parse((string)cassetteRow["status"]),
                                                                                 cassetteRowCount);
                                        if (cassetteRow.Table.Columns.Contains("status"))
                                        {
                                            debugtrace.AppendFormat("#{0}-{1}/", j.ToString(CultureInfo.InvariantCulture), cassetteRow["status"]);
                                        }
                                        else
                                        {
                                            debugtrace.AppendFormat("#{0}-NoStatus/", j.ToString(CultureInfo.InvariantCulture));
                                        }

                                        if (cassetteRow.Table.Columns.Contains("name"))
                                        {
                                            debugtrace.AppendFormat("{0}/", cassetteRow["name"]);
                                        }
                                        else
                                        {
                                            debugtrace.AppendFormat("NoName/");
                                        }

                                        if (cassetteRow.Table.Columns.Contains("initialMatl"))
                                        {
                                            debugtrace.AppendFormat("{0}/", ((float)cassetteRow["initialMatl"]).ToString(CultureInfo.InvariantCulture));
                                            currMatl = Convert.ToDouble((float)cassetteRow["initialMatl"]);
                                            // A positive initial amount adds to the capacity for
                                            // its kind and is kept as that kind's last known size.
                                            // Zero or less counts the cassette as unknown, and its
                                            // size is estimated later from the last known one.
                                            if (currMatl > 0.0)
                                            {
                                                if (cassette.MaterialType != MaterialTypes.SUPPORT)
                                                {
                                                    ModelMaterialCapacity += currMatl;
                                                    initialModelMatl = currMatl;
                                                }
                                                else
                                                {
                                                    SupportMaterialCapacity += currMatl;
                                                    initialSupportMatl = currMatl;
                                                }
                                            }
                                            else
                                            {
                                                if (cassette.MaterialType != MaterialTypes.SUPPORT)
                                                {
                                                    unknownModelMatl++;
                                                }
                                                else
                                                {
                                                    unknownSupportMatl++;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            debugtrace.AppendFormat("NoInitialMatl/");
                                        }

                                        if (cassetteRow.Table.Columns.Contains("remainingMatl"))
                                        {
                                            debugtrace.AppendFormat("{0}", ((float)cassetteRow["remainingMatl"]).ToString(CultureInfo.InvariantCulture));
                                        }
                                        else
                                        {
                                            debugtrace.AppendFormat("NoRemaining");
                                        }

                                        trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, debugtrace.ToString());

                                        /* "Specify a cartridge as the Predominant Model Material if the following criteria are met. Only 'Not Loaded' or a currently loaded cartridge can qualify as predominant model material.  Active beats all other states. 
                                           So a loaded can beat a not-loaded, but an active beats a loaded, and also an active beats an inactive. In case of tie default to spool 1 cartridge. These processes are done with the model material and support cartridges."*/

                                        // Spool1 in code Spool0 in UI

                                        string thisCartridgeState = ((string)cassetteRow["status"]).ToLower();
                                        string thisCartridgeName = (string)cassetteRow["name"];

                                        // The first named cartridge of each kind is taken. Later
                                        // cartridges can replace it only by upgrading the state:
                                        // "not loaded" is replaced by "loaded" or "active", and
                                        // "loaded" is replaced by "active". For example, spool 1
                                        // "not loaded" A followed by spool 2 "active" B picks B.
                                        // Two active cartridges keep spool 1.
                                        if (cassette.MaterialType != MaterialTypes.SUPPORT)
                                        {
                                            if (modelMaterialType == "" && !String.IsNullOrEmpty(thisCartridgeName))
                                            {
                                                modelMaterialType = thisCartridgeName;
                                                modelMaterialStatus = thisCartridgeState;
                                            }
                                            else if (!String.IsNullOrEmpty(thisCartridgeName) && modelMaterialStatus == "not loaded" && (thisCartridgeState == "loaded" || thisCartridgeState == "active"))
                                            {
                                                modelMaterialType = thisCartridgeName;
                                                modelMaterialStatus = thisCartridgeState;
                                            }
                                            else if (!String.IsNullOrEmpty(thisCartridgeName) && modelMaterialStatus == "loaded" && thisCartridgeState == "active")
                                            {
                                                modelMaterialType = thisCartridgeName;
                                                modelMaterialStatus = thisCartridgeState;
                                            }
                                        }
                                        else
                                        {
                                            if (supportMaterialType == "" && !String.IsNullOrEmpty(thisCartridgeName))
                                            {
                                                supportMaterialType = thisCartridgeName;
                                                supportMaterialStatus = thisCartridgeState;
                                            }
                                            else if (!String.IsNullOrEmpty(thisCartridgeName) && supportMaterialStatus == "not loaded" && (thisCartridgeState == "loaded" || thisCartridgeState == "active"))
                                            {
                                                supportMaterialType = thisCartridgeName;
                                                supportMaterialStatus = thisCartridgeState;
                                            }
                                            else if (!String.IsNullOrEmpty(thisCartridgeName) && supportMaterialStatus == "loaded" && thisCartridgeState == "active")
                                            {
                                                supportMaterialType = thisCartridgeName;
                                                supportMaterialStatus = thisCartridgeState;
                                            }
                                        }

                                        //Even though this data (well, the Name at least) is available through the Gender object, grab it here as well
                                        //in case there's a mismatch (e.g. user failing to enter a number of a TestKit part)
                                        cassette.Name = (string)cassetteRow["name"];
                                        cassette.InitialMaterial = Convert.ToDouble((float)cassetteRow["initialMatl"]);
                                        cassette.RemainingMaterial = Convert.ToDouble((float)cassetteRow["remainingMatl"]);
                                        // A missing date is a database null, which gives no value here.
                                        DateTime? mfgDate = cassetteRow["mfgDate"] as DateTime?;
                                        if (mfgDate.HasValue)
                                        {
                                            DateTime unspecifiedTime = mfgDate.Value;
                                            DateTime localTime = new DateTime(unspecifiedTime.Ticks, DateTimeKind.Local);
                                            cassette.ManufacDate = localTime;
                                        }
                                        cassette.ManufacLot = (string)cassetteRow["mfgLot"];
                                        cassette.SerialNumber = (string)cassetteRow["serialNumber"];

                                        if (cassetteRow.Table.Columns.Contains("_1stUsageDate"))
                                        {
                                            DateTime? firstUsageDate = cassetteRow["_1stUsageDate"] as DateTime?;
                                            if (firstUsageDate.HasValue)
                                            {
                                                DateTime unspecifiedTime = firstUsageDate.Value;
                                                DateTime localTime = new DateTime(unspecifiedTime.Ticks, DateTimeKind.Local);
                                                cassette.FirstUsageDate = localTime;
                                            }
                                        }
                                        // ValidateStatus runs after every field is filled, and
                                        // only then is the cassette added. A cassette that throws
                                        // part way is never added.
                                        cassette.ValidateStatus();

                                        psi.Cassettes.Add(cassette);
                                        trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("PW: UPSFF - Cassette {2} for {0}: {1}", psi.Printer.Name, cassette, j));
                                    }
                                    catch (Exception ex)
                                    {
                                        System.Diagnostics.Trace.WriteLine(String.Format("*** Exception in PrinterStatusService.UpdatePrinterStatusFromFile while processing Casette {0} tag for printer {1}. {2}", j, psi.Printer.Name, ex.ToString()));
                                    }
                                }

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("MATL:   Mod [{0}/{1}] PredomModel={2}({4}), PredomSupport={3}({5})", modeler.Name, modeler.InternalModel, modelMaterialType, supportMaterialType, modelMaterialStatus, supportMaterialStatus));
                            }

                            psi.ModelMaterialType = modelMaterialType;
                            psi.SupportMaterialType = supportMaterialType;

                            /* Because modelers can be configured with different size cartridges, comparing percentage remaining is not accurate for determining the remaining capacity. This block performs a calculation
                             * similar to 4.1.x.   We have found a number of cases where the properties.xml 'capacity' value hasn't been set properly, so our best option is to calculate by adding initial load factors.   The downside
                             * to this workaround is that removing and inserting a different cartridge causes the running total to be temporarily inaccurate.
                             */
                            psi.ModelMaterialCapacity = ModelMaterialCapacity;
                            psi.SupportMaterialCapacity = SupportMaterialCapacity;
                            if (unknownModelMatl > 0)
                            {
                                // Unknown cassettes with no known size set that capacity to 100.
                                // The error is traced only when some material is still reported as
                                // remaining.
                                if (initialModelMatl <= 0.0)
                                {
                                    if (psi.ModelMaterialRemaining > 0.0)
                                    {
                                        System.Diagnostics.Trace.WriteLine(String.Format("*** ERROR: We have {0} cu in ModelMaterialRemaining, but no Initial model material values found for {1}", psi.ModelMaterialRemaining, modeler.Name));
                                    }
                                    psi.ModelMaterialCapacity = 100.0;
                                }
                                else
                                {
                                    psi.ModelMaterialCapacity += unknownModelMatl * initialModelMatl;
                                }
                            }
                            if (unknownSupportMatl > 0)
                            {
                                if (initialSupportMatl <= 0.0)
                                {
                                    if (psi.SupportMaterialRemaining > 0.0)
                                    {
                                        System.Diagnostics.Trace.WriteLine(String.Format("*** ERROR: We have {0} cu in SupportMaterialRemaining, but no Initial support material values found for {1}", psi.SupportMaterialRemaining, modeler.Name));
                                    }
                                    psi.SupportMaterialCapacity = 100.0;
                                }
                                else
                                {
                                    psi.SupportMaterialCapacity += unknownSupportMatl * initialSupportMatl;
                                }
                            }

                            // When one kind has capacity and the other is still 0, the zero side
                            // copies the other. Both at 0 fall through to 100 below, so neither
                            // capacity is ever 0.
                            if (psi.ModelMaterialCapacity == 0.0 && psi.SupportMaterialCapacity > 0.0)
                            {
                                psi.ModelMaterialCapacity = psi.SupportMaterialCapacity;
                            }
                            if (psi.SupportMaterialCapacity == 0.0 && psi.ModelMaterialCapacity > 0.0)
                            {
                                psi.SupportMaterialCapacity = psi.ModelMaterialCapacity;
                            }
                                
                            if (psi.ModelMaterialCapacity == 0.0)
                            {
                                psi.ModelMaterialCapacity = 100.0;
                            }
                            if (psi.SupportMaterialCapacity == 0.0)
                            {
                                psi.SupportMaterialCapacity = 100.0;
                            }

                            //Tip odometers (cubic inches)
                            if (modelerRow != null && modelerRow.Table.Columns.Contains("modelTipOdometer"))
                            {
                                try
                                {
                                    // Both odometers share one try. A missing supportTipOdometer
                                    // column throws after the model value is already set, leaving
                                    // only the support value unset.
                                    double modelOdo = (float)modelerRow["modelTipOdometer"];
                                    psi.ModelTipOdometerCubicInches = modelOdo;

                                    double supportOdo = (float)modelerRow["supportTipOdometer"];
                                    psi.SupportTipOdometerCubicInches = supportOdo;
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing model/support odometers (cu in) for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                                }
                            }

                            //Tip odometers (time)
                            try
                            {
                                if (modelerRow != null && modelerRow.Table.Columns.Contains("buildTimeOdometer"))
                                {
                                    int buildTimeSeconds = Convert.ToInt32((string)modelerRow["buildTimeOdometer"]);
                                    // The odometers arrive in seconds and are stored as whole
                                    // minutes by integer division, so 125 s gives 2 min.
                                    psi.BuildTimeOdometerMinutes = buildTimeSeconds / 60;
                                }
                                if (modelerRow != null && modelerRow.Table.Columns.Contains("tipTimeOdometer"))
                                {
                                    int tipTimeSeconds = Convert.ToInt32((string)modelerRow["tipTimeOdometer"]);
                                    psi.TipOdometerMinutes = tipTimeSeconds / 60;
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing time-based odometers for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                            }

                            //Installed Tip (names)
                            try
                            {
                                // The installed tip names read here are what
                                // CheckForPendingStartWarnings compares with the next job's tips.
                                if (generalRow != null && generalRow.Table.Columns.Contains("partTip"))
                                {
                                    psi.ModelTip = (string)generalRow["partTip"];
                                }
                                if (generalRow != null && generalRow.Table.Columns.Contains("supportTip"))
                                {
                                    psi.SupportTip = (string)generalRow["supportTip"];
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing model/support tip fields for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                            }

                            //Temperatures
                            if (generalRow != null)
                            {
                                try
                                {
                                    if (generalRow.Table.Columns.Contains("envelopeCurrentTemp"))
                                    {
                                        psi.EnvelopeTemp = Convert.ToDouble((string)generalRow["envelopeCurrentTemp"]);
                                    }
                                    if (generalRow.Table.Columns.Contains("envelopeSetTemp"))
                                    {
                                        psi.EnvelopeSetpoint = Convert.ToDouble((string)generalRow["envelopeSetTemp"]);
                                    }
                                    if (generalRow.Table.Columns.Contains("partCurrentTemp"))
                                    {
                                        psi.ModelHeadTemp = Convert.ToDouble((string)generalRow["partCurrentTemp"]);
                                    }
                                    if (generalRow.Table.Columns.Contains("partSetTemp"))
                                    {
                                        psi.ModelHeadSetpoint = Convert.ToDouble((string)generalRow["partSetTemp"]);
                                    }
                                    if (generalRow.Table.Columns.Contains("supportCurrentTemp"))
                                    {
                                        psi.SupportHeadTemp = Convert.ToDouble((string)generalRow["supportCurrentTemp"]);
                                    }
                                    if (generalRow.Table.Columns.Contains("supportSetTemp"))
                                    {
                                        psi.SupportHeadSetpoint = Convert.ToDouble((string)generalRow["supportSetTemp"]);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing temperature fields for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
                                }
                            }

                            //Job info
                            if (machineStatusCurrentJobRow != null && machineStatusCurrentJobRow.Table.Columns.Contains("jobName") && !String.IsNullOrEmpty((string)machineStatusCurrentJobRow["jobName"]))
                            {
                                string jobName = (string)machineStatusCurrentJobRow["jobName"];
                                DateTime unspecificSubmitTime = (DateTime)machineStatusCurrentJobRow["submitTime"];
                                DateTime localSubmitTime = new DateTime(unspecificSubmitTime.Ticks, DateTimeKind.Local);
                                string buildTime = (string)machineStatusCurrentJobRow["estimatedBuildTime"];
                                //Need to do this in all cases in case user alters queued jobs.
                                int estimatedBuildTime = 0;
                                if (!String.IsNullOrEmpty(buildTime) && buildTime.Contains(':'))
                                {
                                    try
                                    {
                                        string[] sEstimatedBuildTime = buildTime.Split(':');
                                        int hours = Int32.Parse(sEstimatedBuildTime[0], CultureInfo.InvariantCulture);
                                        int mins = Int32.Parse(sEstimatedBuildTime[1], CultureInfo.InvariantCulture);
                                        // "H:MM" becomes total minutes, so "2:15" gives 135. A
                                        // malformed value is traced and leaves the estimate at 0.
                                        estimatedBuildTime = hours * 60 + mins;
                                    }
                                    catch (Exception ex)
                                    {
                                        System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing estimatedBuildTime.  {1}", psi.Printer.Name, ex.ToString()));
                                    }
                                }
                                else
                                {
                                    System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Error in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  estimatedBuildTime field null or empty", psi.Printer.Name));
                                }

                                double modelMaterial = Convert.ToDouble((float)machineStatusCurrentJobRow["partTotalMatl"]);
                                double supportMaterial = Convert.ToDouble((float)machineStatusCurrentJobRow["supportTotalMatl"]);
                                string modelMatlName = (string)machineStatusCurrentJobRow["partMatlName"];
                                string supportMatlName = (string)machineStatusCurrentJobRow["supportMatlName"];

                                string modelTip = (string)machineStatusCurrentJobRow["partTip"];
                                //Support tips on Solo are shown in different ways in the spool
                                string supportTip = FixSupportTipName((string)machineStatusCurrentJobRow["supportTip"], supportMatlName, psi.Printer.Gender.Type);
                                psi.CurrentJob = new JobItem(jobName, localSubmitTime, estimatedBuildTime, modelMaterial, supportMaterial, modelTip, supportTip, modelMatlName, supportMatlName);
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("owner"))
                                {
                                    psi.CurrentJob.Owner = (string)machineStatusCurrentJobRow["owner"];
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("pack"))
                                {
                                    psi.CurrentJob.PackList = (string)machineStatusCurrentJobRow["pack"];
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("comment"))
                                {
                                    psi.CurrentJob.Comment = (string)machineStatusCurrentJobRow["comment"];
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("totalLayers"))
                                {
                                    psi.CurrentJob.TotalLayers = Convert.ToInt16((string)machineStatusCurrentJobRow["totalLayers"]);
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("producer"))
                                {
                                    psi.CurrentJob.WrittenBy = (string)machineStatusCurrentJobRow["producer"];
                                }

                                if (machineStatusCurrentJobRow.Table.Columns.Contains("partMinX"))
                                {
                                    psi.CurrentJob.MinX = Convert.ToDouble((float)machineStatusCurrentJobRow["partMinX"]);
                                    psi.CurrentJob.MinY = Convert.ToDouble((float)machineStatusCurrentJobRow["partMinY"]);
                                    psi.CurrentJob.MinZ = Convert.ToDouble((float)machineStatusCurrentJobRow["partMinZ"]);
                                    psi.CurrentJob.MaxX = Convert.ToDouble((float)machineStatusCurrentJobRow["partMaxX"]);
                                    psi.CurrentJob.MaxY = Convert.ToDouble((float)machineStatusCurrentJobRow["partMaxY"]);
                                    psi.CurrentJob.MaxZ = Convert.ToDouble((float)machineStatusCurrentJobRow["partMaxZ"]);
                                }

                                // startTime is null when the job is in the REMOVED_FROM_QUEUE state due to a mismatch of jobs.css volume capacity in registry to jobs.css volume capacity in control software xml file
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("startTime") && machineStatusCurrentJobRow.Table.Columns.Contains("buildTime") && !String.IsNullOrEmpty((string)machineStatusCurrentJobRow["buildTime"]))
                                {
                                    DateTime? startTime = (DateTime?)machineStatusCurrentJobRow["startTime"];
                                    if (startTime.HasValue)
                                    {
                                        DateTime unspecifiedTime = startTime.Value;
                                        DateTime localTime = new DateTime(unspecifiedTime.Ticks, DateTimeKind.Local);
                                        psi.CurrentJob.StartDateTime = localTime;
                                    }
                                }
                                // An end time is recorded only for jobs whose completion status is
                                // exactly "Success" or "User abort".
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("endTime") && machineStatusCurrentJobRow.Table.Columns.Contains("completionStatus"))
                                {
                                    if ((string)machineStatusCurrentJobRow["completionStatus"] == "Success" || (string)machineStatusCurrentJobRow["completionStatus"] == "User abort")
                                    {
                                        DateTime? endTime = (DateTime?)machineStatusCurrentJobRow["endTime"];
                                        if (endTime.HasValue)
                                        {
                                            DateTime unspecifiedTime = endTime.Value;
                                            DateTime localTime = new DateTime(unspecifiedTime.Ticks, DateTimeKind.Local);
                                            psi.CurrentJob.CompletionDateTime = localTime;
                                        }
                                    }
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("completionStatus"))
                                {
                                    psi.CurrentJob.CompletionStatus = (string)machineStatusCurrentJobRow["completionStatus"];
                                }

                                //buildTime tag present means a job is actually running.
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("buildTime"))
                                {
                                    string elapsedBuildTime = (string)machineStatusCurrentJobRow["buildTime"];
                                    int elapsedTime = 0;
                                    // An empty or colon-less buildTime sets 0 elapsed minutes. A
                                    // parse failure is traced and leaves the previous value.
                                    if (!String.IsNullOrEmpty(elapsedBuildTime) && elapsedBuildTime.Contains(':'))
                                    {
                                        try
                                        {
                                            string[] actualBuildTime = elapsedBuildTime.Split(':');
                                            int hours = Int32.Parse(actualBuildTime[0], CultureInfo.InvariantCulture);
                                            int mins = Int32.Parse(actualBuildTime[1], CultureInfo.InvariantCulture);
                                            elapsedTime = hours * 60 + mins;
                                            psi.CurrentJob.ElapsedBuildTimeMins = elapsedTime;
                                        }
                                        catch (Exception ex)
                                        {
                                            System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing buildTime.  {1}", psi.Printer.Name, ex.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        psi.CurrentJob.ElapsedBuildTimeMins = 0;
                                    }
                                }

                                if (machineStatusCurrentJobRow.Table.Columns.Contains("partConsumed"))
                                {
                                    psi.CurrentJob.ModelMaterialConsumed = Convert.ToDouble((float)machineStatusCurrentJobRow["partConsumed"]);
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("supportConsumed"))
                                {
                                    psi.CurrentJob.SupportMaterialConsumed = Convert.ToDouble((float)machineStatusCurrentJobRow["supportConsumed"]);
                                }
                                if (machineStatusCurrentJobRow.Table.Columns.Contains("currentLayer"))
                                {
                                    psi.CurrentJob.CurrentLayer = Convert.ToInt32((string)machineStatusCurrentJobRow["currentLayer"]);
                                }

                                // In these expressions && binds tighter than ||. No model warning
                                // is raised when the active cartridge alone covers the job, or
                                // when the total remaining covers it and the cassettes hold
                                // matching material. For example, with the job needing 25, active
                                // 10 and total 30, a material match means no warning and a
                                // mismatch means a warning.
                                psi.CurrentJob.ModelOOMWarning = (psi.ActiveModelMaterialRemaining >= psi.CurrentJob.ModelMaterialRemaining || psi.ModelMaterialRemaining >= psi.CurrentJob.ModelMaterialRemaining && psi.ModelCassettesMaterialMatch) ? false : true;
                                psi.CurrentJob.SupportOOMWarning = (psi.ActiveSupportMaterialRemaining >= psi.CurrentJob.SupportMaterialRemaining || psi.SupportMaterialRemaining >= psi.CurrentJob.SupportMaterialRemaining && psi.SupportCassettesMaterialMatch) ? false : true;
                                // Auto changeover is expected when the job needs more than the
                                // active cartridge holds, both amounts are positive, and the
                                // cassettes match. Needing 25 with 10 active and matching
                                // cassettes sets it. The lot and next-cartridge warnings are
                                // derived from it.
                                psi.CurrentJob.ModelWillAutoChangeover = psi.CurrentJob.ModelMaterialRemaining > 0.0 && psi.CurrentJob.ModelMaterialRemaining > psi.ActiveModelMaterialRemaining && psi.ActiveModelMaterialRemaining > 0.0 && psi.ModelCassettesMaterialMatch;
                                psi.CurrentJob.SupportWillAutoChangeover = psi.CurrentJob.SupportMaterialRemaining > 0.0 && psi.CurrentJob.SupportMaterialRemaining > psi.ActiveSupportMaterialRemaining && psi.ActiveSupportMaterialRemaining > 0.0 && psi.SupportCassettesMaterialMatch;
                                psi.CurrentJob.ModelLotMismatchWarning = psi.CurrentJob.ModelWillAutoChangeover && !psi.ModelCassettesMaterialAndLotMatch;
                                psi.CurrentJob.SupportLotMismatchWarning = psi.CurrentJob.SupportWillAutoChangeover && !psi.SupportCassettesMaterialAndLotMatch;
                                psi.CurrentJob.ModelOOMNextCartWarning = psi.CurrentJob.ModelOOMWarning && psi.CurrentJob.ModelWillAutoChangeover;
                                psi.CurrentJob.SupportOOMNextCartWarning = psi.CurrentJob.SupportOOMWarning && psi.CurrentJob.SupportWillAutoChangeover;

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * ModelOOMWarning for {0} = {1}", psi.Printer.Name, psi.CurrentJob.ModelOOMWarning));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * SupportOOMWarning for {0} = {1}", psi.Printer.Name, psi.CurrentJob.SupportOOMWarning));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * ModelWillAutoChangeover for {0} = {1}", psi.Printer.Name, psi.CurrentJob.ModelWillAutoChangeover));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * SupportWillAutoChangeover for {0} = {1}", psi.Printer.Name, psi.CurrentJob.SupportWillAutoChangeover));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * ModelLotMismatchWarning for {0} = {1}", psi.Printer.Name, psi.CurrentJob.ModelLotMismatchWarning));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("  * SupportLotMismatchWarning for {0} = {1}", psi.Printer.Name, psi.CurrentJob.SupportLotMismatchWarning));

                                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("PW: UPSFF - CurrentJob for {0}: {1}", psi.Printer.Name, psi.CurrentJob));

                            }

                            if (dataset.Tables["QueueItem"] != null)
                            {
                                // QueueIndex follows the row position plus one, not the count of
                                // accepted jobs. If row 0 has no name and row 1 does, that job
                                // gets index 2. The submitTime, estimatedBuildTime, material, tip,
                                // owner and pack columns are required for every named row.
                                for (int jobId = 0; jobId < dataset.Tables["QueueItem"].Rows.Count; jobId++)
                                {
                                    DataRow jobRow = dataset.Tables["QueueItem"].Rows[jobId];

                                    //By design, the machine status may provide NextJob information even when no jobs are in the queue
                                    if (jobRow != null && jobRow.Table.Columns.Contains("jobName") && !String.IsNullOrEmpty((string)jobRow["jobName"]))
                                    {
                                        string jobName = (string)jobRow["jobName"];
                                        DateTime unspecificSubmitTime = (DateTime)jobRow["submitTime"];
                                        DateTime localSubmitTime = new DateTime(unspecificSubmitTime.Ticks, DateTimeKind.Local);
                                        string buildTime = (string)jobRow["estimatedBuildTime"];
                                        //Need to do this in all cases in case user alters queued jobs.
                                        int estimatedBuildTime = 0;
                                        if (!String.IsNullOrEmpty(buildTime) && buildTime.Contains(':'))
                                        {
                                            try
                                            {
                                                string[] sEstimatedBuildTime = buildTime.Split(':');
                                                int hours = Int32.Parse(sEstimatedBuildTime[0], CultureInfo.InvariantCulture);
                                                int mins = Int32.Parse(sEstimatedBuildTime[1], CultureInfo.InvariantCulture);
                                                estimatedBuildTime = hours * 60 + mins;
                                            }
                                            catch (Exception ex)
                                            {
                                                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing estimatedBuildTime (queueItem {2}).  {1}", psi.Printer.Name, ex.ToString(), jobId));
                                            }
                                        }
                                        else
                                        {
                                            System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Error in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  estimatedBuildTime field null or empty (queueItem {1})", psi.Printer.Name, jobId));
                                        }

                                        double modelMaterial = Convert.ToDouble((float)jobRow["partTotalMatl"]);
                                        double supportMaterial = Convert.ToDouble((float)jobRow["supportTotalMatl"]);
                                        string modelMatlName = (string)jobRow["partMatlName"];
                                        string supportMatlName = (string)jobRow["supportMatlName"];
                                        string modelTip = (string)jobRow["partTip"];
                                        string supportTip = FixSupportTipName((string)jobRow["supportTip"], supportMatlName, psi.Printer.Gender.Type);
                                        JobItem queuedJob = new JobItem(jobName, localSubmitTime, estimatedBuildTime, modelMaterial, supportMaterial, modelTip, supportTip, modelMatlName, supportMatlName);
                                        psi.Queue.Add(queuedJob);
                                        queuedJob.QueueIndex = (short)(jobId + 1);
                                        queuedJob.Owner = (string)jobRow["owner"];
                                        queuedJob.PackList = (string)jobRow["pack"];

                                        trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("PW: UPSFF - QueueItem {0} for {1}: {2}", jobId, psi.Printer.Name, queuedJob));

                                    }
                                }
                            }

                            // The four change warnings are cleared on every poll, so they hold
                            // only while the printer is ready to build and the next job still
                            // differs.
                            psi.ChangeModelMaterialWarning = false;
                            psi.ChangeModelTipWarning = false;
                            psi.ChangeSupportMaterialWarning = false;
                            psi.ChangeSupportTipWarning = false;
                            if (psi.Status == PrinterStates.READY_TO_BUILD)
                            {
                                CheckForPendingStartWarnings(psi);
                            }
                        }
                    }

                }

                // The icons are chosen from the InternalModel string and the state's icon suffix.
                // They are set for unparsed and disconnected files too, but an exception anywhere
                // above skips them.
                psi.Image = new Uri(String.Format("..\\Images\\Printer States\\128x128\\{0}_{1}.png", modeler.InternalModel, psi.Status.IconSuffix()), UriKind.Relative);
                psi.ImageSmall = new Uri(String.Format("..\\Images\\Printer States\\64x64\\{0}_{1}.png", modeler.InternalModel, psi.Status.IconSuffix()), UriKind.Relative);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  {1}", psi.Printer.Name, ex.ToString()));
            }
            finally
            {
                // The status file is deleted after parsing, even when parsing failed. Paths
                // containing "DBGStatus" are kept.
                if (xmlFilename.Length > 0 && File.Exists(xmlFilename) && xmlFilename.IndexOf("DBGStatus", 0) < 0)
                    File.Delete(xmlFilename);
            }

            sw.Stop();
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main,String.Format("PW: <- UpdatePrinterStatusFromFile for printer {0}, took {1} ms", psi.Printer.Name, sw.ElapsedMilliseconds));

        }


        /// <summary>
        /// Sets change warnings by comparing the installed tips and predominant materials with the
        /// first queued job. It expects a ready-to-build printer with a non-empty queue; otherwise
        /// it traces an error and sets nothing.
        /// </summary>
        private void CheckForPendingStartWarnings(PrinterStatusItem psi)
        {
            if (psi.Status != PrinterStates.READY_TO_BUILD 
                || psi.Queue == null || psi.Queue.Count == 0)
            {
                Trace.WriteLine(string.Format("*** ERROR in PrinterStatusService.CheckForPendingStartWarnings, unexpected data.  Printer {0}", psi.Printer.Name));
                return;
            }

            JobItem nextJob = psi.Queue[0];
            // Model tips are compared as exact strings. Support tips, model materials and support
            // materials go through the ServiceLayerExtensions matchers instead.
            if (nextJob.ModelTip != psi.ModelTip)
            {
                psi.ChangeModelTipWarning = true;
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* (PrinterStatusService.CheckForPendingStartWarnings) modelTip {0} != next job modelTip {1}", psi.ModelTip, nextJob.ModelTip));
            }
            if (! Telnedex.ServiceTypes.ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip(psi.SupportTip,  nextJob.SupportTip))
            {
                psi.ChangeSupportTipWarning = true;
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* (PrinterStatusService.CheckForPendingStartWarnings) supportTip {0} != next job supportTip {1}", psi.SupportTip, nextJob.SupportTip));
            }

            //Skip testing the material types in the case where the material name is an empty string
            if (!string.IsNullOrEmpty(nextJob.ModelMaterial) && !Telnedex.ServiceTypes.ServiceLayerExtensions.MachineModelMaterialMatchesJobModelMaterial(psi.ModelMaterialType, nextJob.ModelMaterial))
            {
                psi.ChangeModelMaterialWarning = true;
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, String.Format("* (PrinterStatusService.CheckForPendingStartWarnings) modelMaterialType {0} != next job modelMaterialType {1}", psi.ModelMaterialType, nextJob.ModelMaterial));
            }

            if (!string.IsNullOrEmpty(nextJob.SupportMaterial) && !Telnedex.ServiceTypes.ServiceLayerExtensions.MachineSupportMaterialMatchesJobSupportMaterial(psi.SupportMaterialType, nextJob.SupportMaterial))
            {
                psi.ChangeSupportMaterialWarning = true;
                trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, string.Format("* (PrinterStatusService.CheckForPendingStartWarnings) supportMaterialType {0} != next job supportMaterialType {1}", psi.SupportMaterialType, nextJob.SupportMaterial));
            }

            //If the material doesn't match, the tip cannot match
            if (psi.ChangeModelMaterialWarning)
            {
                psi.ChangeModelTipWarning = true;
            }
            if (psi.ChangeSupportMaterialWarning)
            {
                psi.ChangeSupportTipWarning = true;
            }
        }

        /// <summary>
        /// Only three-character support tips on the three listed printer types change. The
        /// lowercased support material picks a suffix that is the material name in upper case
        /// without its hyphen, so "sr-90" adds "SR90" and "sr20" adds "SR20". Any other tip, type
        /// or material is returned unchanged.
        /// </summary>
        private string FixSupportTipName(string supportTip, string supportMaterial, PrinterTypes printerType)
        {
            string result = supportTip;
            if (supportTip.Length == 3)
            {
                if (printerType == PrinterTypes.SOLO || printerType == PrinterTypes.SLICER || printerType == PrinterTypes.MARINER)
                {
                    switch (supportMaterial.ToLower())
                    {
                        case "sr20":
                            result += "SR20";
                            break;
                        case "sr30":
                            result += "SR30";
                            break;
                        case "sr-90":
                            result += "SR90";
                            break;
                        case "sr-100":
                            result += "SR100";
                            break;
                        case "sr-110":
                            result += "SR110";
                            break;
                    }
                }
            }
            trace.TraceEvent(TraceEventType.Information, (int)TelnedexServiceLayerTraceCodes.Main, string.Format("* FixSupportTipName.  In={0}, Out={1}, supportMaterial={2}", supportTip, result, supportMaterial));
            return result;
        }
        #endregion

        #region Members

        /// <summary>
        /// One trace source is shared by every instance. It filters at Error level unless
        /// configuration sets a lower level for the "PrinterStatusService" source.
        /// </summary>
        private static TraceSource trace = new TraceSource("PrinterStatusService", SourceLevels.Error);
        /// <summary>
        /// Used only to hash job thumbnails.
        /// </summary>
        private SHA1CryptoServiceProvider crypto = new SHA1CryptoServiceProvider(); 
        private UnitSystems unitSystem;
        /// <summary>
        /// May be null. BuildPrinterDictionaryAndStatusList then adds to statusList directly.
        /// </summary>
        private Dispatcher dispatcherForInvoke;
        string modelerSetupFile;
        private ModelServerWinService msService;
        /// <summary>
        /// The client product string is compared with the updater name in the constructor and in
        /// MergeModelerSetupFiles.
        /// </summary>
        string product;

        IStatus msStatus;
        /// <summary>
        /// Maps a printer name to its index in statusList. Every change to statusList must re-map
        /// the entries after the change point, as AddToSortedStatusList and RemovePrinter do.
        /// </summary>
        SortedDictionary<string, int> printerDictionary;
        /// <summary>
        /// Maps an InternalModel string to the highest number used after "_" in a printer name of
        /// that type. GeneratePrinterName increments it.
        /// </summary>
        SortedDictionary<string, int> printerNumberDictionary;
        /// <summary>
        /// Null or empty turns off copying raw status files in msStatus_ModelerStatus.
        /// </summary>
        string statusDumpFolder;
        ObservableCollection<PrinterStatusItem> statusList;
        IDictionary<PrinterTypes, string> validPrinterTypes;

        #endregion
    }
}
