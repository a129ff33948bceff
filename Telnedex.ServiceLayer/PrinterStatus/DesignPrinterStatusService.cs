/*
 * Supplies a fixed, in-memory list of printer status entries through IPrinterStatusService. The
 * constructor builds ten Solo entries, all at the loopback address 127.0.0.1. Each entry pairs a
 * large and a small status image from the 128- and 64-pixel image folders with a matching status
 * label. GetPrinterStatus hands out that one collection. The UnitSystem setter is the only member
 * that changes the entries after construction, pushing a new unit system to each of them, while
 * the add, remove and shutdown members leave the list as it is.
 */
namespace Telnedex.ServiceLayer.PrinterStatus
{
    using System;
    using Telnedex.ServiceTypes.PrinterStatus;
    using System.Collections.ObjectModel;
    using System.Windows.Media.Imaging;
    using System.Net;
    using Telnedex.Units;
    using ModelServerTypes;
    using Telnedex.Printers;
    using Telnedex.ServiceTypes;

    /// <summary>
    /// Implements the printer-status contract from canned data, so no network contact happens even
    /// though each entry carries an IPAddress.
    /// </summary>
    public class DesignPrinterStatusService : IPrinterStatusService
    {
        /// <summary>
        /// Created once in the constructor and returned by reference from GetPrinterStatus, so
        /// callers and the UnitSystem setter work on the same item instances; no member here adds
        /// or removes entries after construction.
        /// </summary>
        ObservableCollection<PrinterStatusItem> statusList;

        /// <summary>
        /// Small status icons, given as relative URIs into the 64-pixel status folder; each is
        /// passed as the small image of the entry with the matching status label.
        /// </summary>
        Uri imgSoloIdleSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Idle.png", System.UriKind.Relative);
        Uri imgSoloOfflineSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Offline.png", System.UriKind.Relative);
        Uri imgSoloOOMSmall = new Uri(@"..\Images\SoloStatus-64\Solo-OOM.png", System.UriKind.Relative);
        Uri imgSoloPartDoneSmall = new Uri(@"..\Images\SoloStatus-64\Solo-PartDone.png", System.UriKind.Relative);
        Uri imgSoloPausedSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Paused.png", System.UriKind.Relative);
        Uri imgSoloPrintingSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Printing.png", System.UriKind.Relative);
        Uri imgSoloErrorSmall = new Uri(@"..\Images\SoloStatus-64\Solo-Error.png", System.UriKind.Relative);
        Uri imgSoloPartCanceledSmall = new Uri(@"..\Images\SoloStatus-64\Solo-PartCanceled.png", System.UriKind.Relative);

        /// <summary>
        /// Large counterparts from the 128-pixel folder, passed as the first image argument of each
        /// entry.
        /// </summary>
        Uri imgSoloIdleLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Idle.png", System.UriKind.Relative);
        Uri imgSoloOfflineLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Offline.png", System.UriKind.Relative);
        Uri imgSoloOOMLarge = new Uri(@"..\Images\SoloStatus-128\Solo-OOM.png", System.UriKind.Relative);
        Uri imgSoloPartDoneLarge = new Uri(@"..\Images\SoloStatus-128\Solo-PartDone.png", System.UriKind.Relative);
        Uri imgSoloPausedLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Paused.png", System.UriKind.Relative);
        Uri imgSoloPrintingLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Printing.png", System.UriKind.Relative);
        Uri imgSoloErrorLarge = new Uri(@"..\Images\SoloStatus-128\Solo-Error.png", System.UriKind.Relative);
        Uri imgSoloPartCanceledLarge = new Uri(@"..\Images\SoloStatus-128\Solo-PartCanceled.png", System.UriKind.Relative);

        /// <summary>
        /// Generic printer picture that every entry receives as its second image argument, whatever
        /// its status.
        /// </summary>
        Uri imgSoloNoStatusLarge = new Uri(@"..\Images\Printer States\128x128\Solo.png", System.UriKind.Relative);



        /// <summary>
        /// A zero-length TimeSpan, passed by the idle, offline, error, part done and part canceled
        /// entries in place of a time of their own.
        /// </summary>
        TimeSpan noTime = new TimeSpan();
        /// <summary>
        /// A single warning image, reused as the last argument of every entry.
        /// </summary>
        Uri oomImage = new Uri(@"..\Images\OOMWarningImage-24x24.png", System.UriKind.Relative);

        /// <summary>
        /// Fills the collection before any caller can reach it, so no one can yet be subscribed to
        /// its change notifications while the entries are added.
        /// </summary>
        public DesignPrinterStatusService()
        {
            statusList = new ObservableCollection<PrinterStatusItem>();

            // Every call follows one argument pattern: printer type, two descriptive strings, the
            // loopback address, large status image, shared no-status image, small status image,
            // status label, part name, an integer, a TimeSpan, a flag, an optional part thumbnail,
            // two more integers and the warning image; entries without a part pass an empty part
            // name, zero, noTime and a null thumbnail.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "John's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloIdleLarge, imgSoloNoStatusLarge,imgSoloIdleSmall, "Idle", "", 0, noTime, false, null,
                                                 14,
                                                 100,
                                                 oomImage));
            // Entries that name a part load a thumbnail BitmapImage from the 64-pixel parts folder
            // whose file name matches the part name, for example CoffeeCup.png here.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "MechEng Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloPrintingLarge, imgSoloNoStatusLarge, imgSoloPrintingSmall, "Printing", "CoffeeCup", 15, new TimeSpan(4, 10, 0), false,
                                                new BitmapImage(new Uri(@"..\Images\Parts-64\CoffeeCup.png", System.UriKind.Relative)),
                                                 28,
                                                 92,
                                                 oomImage));

            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Bob's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloPausedLarge, imgSoloNoStatusLarge, imgSoloPausedSmall, "Paused", "Putter", 48, new TimeSpan(2, 30, 0), false,
                                                 new BitmapImage(new Uri(@"..\Images\Parts-64\Putter.png", System.UriKind.Relative)),
                                                 67,
                                                 4,
                                                 oomImage));
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Jane's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloOOMLarge, imgSoloNoStatusLarge,imgSoloOOMSmall, "Out of Material", "Buckle", 92, new TimeSpan(0, 30, 0), false,
                                                 new BitmapImage(new Uri(@"..\Images\Parts-64\Buckle.png", System.UriKind.Relative)),
                                                 18,
                                                 0,
                                                 oomImage));
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Spare Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloIdleLarge, imgSoloNoStatusLarge,imgSoloIdleSmall, "Idle", "", 0, noTime, false, null,
                                                 12,
                                                 43,
                                                 oomImage));
            // This is the only entry that passes true for the flag after the TimeSpan; every other
            // entry passes false.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Bill's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloPrintingLarge, imgSoloNoStatusLarge, imgSoloPrintingSmall, "Printing", "Abacus", 28, new TimeSpan(18, 22, 0), true,
                                                 new BitmapImage(new Uri(@"..\Images\Parts-64\Abacus.png", System.UriKind.Relative)),
                                                 45,
                                                 3,
                                                 oomImage));
            // The offline entry passes zero for both trailing integers as well as for the integer
            // after its empty part name.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Harbor Ave #1", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloOfflineLarge, imgSoloNoStatusLarge,imgSoloOfflineSmall, "Offline", "", 0, noTime, false, null,
                                                 0,
                                                 0,
                                                 oomImage));
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Mktg Dept Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloPartDoneLarge, imgSoloNoStatusLarge,imgSoloPartDoneSmall, "Part Done", "Pack_Buckle", 100, noTime, false,
                                                 new BitmapImage(new Uri(@"..\Images\Parts-64\Pack_Buckle.png", System.UriKind.Relative)),
                                                 13,
                                                 21,
                                                 oomImage));
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Alex's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloErrorLarge, imgSoloNoStatusLarge, imgSoloErrorSmall, "Error", "", 0, noTime, false, null,
                                                 10,
                                                 41,
                                                 oomImage));
            // This entry has a part name but a null thumbnail, unlike the other entries that name
            // a part.
            statusList.Add(new PrinterStatusItem(PrinterTypes.Solo, "Chris's Printer", "copy room", new IPAddress(new Byte[] { 127, 0, 0, 1 }),
                                                 imgSoloPartCanceledLarge, imgSoloNoStatusLarge, imgSoloPartCanceledSmall, "Part Canceled", "Sharp Bowl", 5, noTime, false, null,
                                                 82,
                                                 69,
                                                 oomImage));
        }

        /// <summary>
        /// Returns false with an empty errorString for any address and leaves the list unchanged;
        /// the out parameter must be assigned before returning, as C# requires.
        /// </summary>
        public bool AddPrinter(IPAddress newIPAddress, out string errorString)
        {
            errorString = "";
            return false;
        }

        /// <summary>
        /// Returns the live collection, not a copy, so items later updated through UnitSystem are
        /// the same objects a caller already holds.
        /// </summary>
        public ObservableCollection<PrinterStatusItem> GetPrinterStatus()
        {
            return statusList;
        }

        /// <summary>
        /// Leaves the collection unchanged; psi is neither looked up nor removed.
        /// </summary>
        public void RemovePrinter(PrinterStatusItem psi)
        {
        }

        /// <summary>
        /// Has an empty body, so calling it stops nothing and releases nothing.
        /// </summary>
        public void Shutdown()
        {
        }

        /// <summary>
        /// Starts at the enum's default value, and the items receive no unit system from this class
        /// until the setter runs with a different value.
        /// </summary>
        private UnitSystems unitSystem;
        public UnitSystems UnitSystem
        {
            get
            {
                return unitSystem;
            }
            set
            {
                // Skips the update when the value is unchanged, so assigning the enum's default
                // value first never reaches the items.
                if (value != unitSystem)
                {
                    unitSystem = value;
                    // Pushes the new unit system to each entry in one pass; for example, a single
                    // assignment of a new value updates all ten entries.
                    foreach (PrinterStatusItem itm in statusList)
                    {
                        itm.UnitSystem = value;
                    }
                }
            }
        }



        #region IPrinterStatusService Members

        public event Telnedex.ServiceTypes.PrinterStatus.NextStatusEventHandler NextStatus;

        public ModelerSetupCollection PrinterList { get; protected set; }

        #endregion
    }
}
