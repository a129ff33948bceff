/*
 * Checks the core library against fixed inputs. It covers CMB header reading from plain and
 * gzipped files across format versions and damage, and the printer type, state, cassette and
 * layout catalogues with their text forms. It covers the print option lists built for a printer
 * type, attribute-driven range validation, and processing history saved, read back and anonymized.
 * It ends with the application table, string and array helpers, and a stream over a COM IStream.
 * Every CMB input comes from the one template in Cmb, so expected values can be read off that
 * template. Files go to new folders from TestEnvironment.NewFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Telnedex.Extensions;
using Telnedex.Insight.Interop;
using Telnedex.IO.CMB;
using Telnedex.IO.StreamUtil;
using Telnedex.Printers;
using Telnedex.ProcessingHistory;
using Telnedex.Units;
using Xunit;

namespace Telnedex.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Runs once, before the first test in the class, so every test sees PrinterInfo
        /// initialized with the same product name and version.
        /// </summary>
        static CoreTests()
        {
            PrinterInfo.Initialize("TestProduct", "9.9");
            // The printer status service touches this before it builds the option lists: it
            // registers the pack: scheme that the style items' image addresses use.
            var pack = PackUriHelper.UriSchemePack;
        }

        /// <summary>
        /// The template for every CMB test. Only version and increment vary, so the version tests
        /// change the format while every other field stays known. The 300-byte thumbnail counts up
        /// and wraps at 256, so a shifted or partial read shows as a mismatch. The comment holds
        /// the five-bang separator with text after it.
        /// </summary>
        static CmbFile Cmb(int version = 9, int increment = 1)
        {
            return new CmbFile
            {
                Version = version, Increment = increment, SliceHeight = 0.01, PartVolume = 1.5, SupportVolume = 0.25,
                PartMaterial = "ABS", SupportMaterial = "SR10", MaxX = 4, MaxY = 3, MaxZ = 2, NumLayers = 200,
                Comment = "tray!!!!!note", PackList = { "{A1}", "{B2}" }, BuildVersion = "9.9", MachineType = "kona",
                PartTip = "T12", SupportTip = "T10", TimeEstimate = 3725, BuildMode = "Production",
                Thumbnail = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray(),
            };
        }

        /// <summary>
        /// Each call gets its own new folder, so tests can reuse names such as old.cmb or v8.cmb.gz
        /// without overwriting an earlier file.
        /// </summary>
        static string Write(CmbFile cmb, string name)
        {
            string path = Path.Combine(TestEnvironment.NewFolder("cmb"), name);
            cmb.Write(path);
            return path;
        }

        // Job 1
        [Fact]
        public void CmbHeaderAndThumbnailFromGzippedAndPlainFiles()
        {
            string plain = Write(Cmb(), "job.cmb");
            foreach (string path in new[] { plain, Write(Cmb(), "job.cmb.gz") })
            {
                // The plain and the gzipped form must give identical header values; version 9,
                // increment 1 reads back as "9.1".
                var h = new CmbHeaderInfo(path);
                Assert.Equal("9.1", h.Version + "." + h.Increment);
                Assert.Equal(0.01, h.SliceHeight, 6);
                Assert.Equal(new[] { "ABS", "SR10", "kona", "T12", "T10", "Production", "tray!!!!!note" },
                    new[] { h.PartMaterial, h.SupportMaterial, h.MachineType, h.PartTip, h.SupportTip, h.BuildMode, h.Comment });
                Assert.Equal(new[] { "{A1}", "{B2}" }, h.PackList);
                // The template never sets the minimum coordinates, so they read back as 0 and the
                // box runs 0..4, 0..3, 0..2.
                Assert.Equal(new double[] { 0, 0, 0, 4, 3, 2 }, new[] { h.MinX, h.MinY, h.MinZ, h.MaxX, h.MaxY, h.MaxZ });
                // CmbFile holds the estimate as seconds; the header exposes a TimeSpan: 3725 s is
                // 1 h 2 min 5 s.
                Assert.Equal(TimeSpan.FromSeconds(3725), h.TimeEstimate);
                Assert.Equal(200, h.NumLayers);
                Assert.Equal(Cmb().Thumbnail, h.Thumbnail);
            }
            // The stream constructor is checked on the plain file's bytes.
            using (var raw = new MemoryStream(File.ReadAllBytes(plain)))
                Assert.Equal(Cmb().Thumbnail, new CmbHeaderInfo(raw).Thumbnail);
            // Version 8.4 is refused; the next test shows 8.5 accepted and 7.9 refused as well.
            Assert.Throws<CMBInvalidVersionException>(() => new CmbHeaderInfo(Write(Cmb(8, 4), "old.cmb")));
        }

        [Fact]
        public void CmbVersionsCrcBlockAndDamagedFiles()
        {
            Assert.Throws<CMBInvalidVersionException>(() => new CmbHeaderInfo(Write(Cmb(7, 9), "old.cmb")));
            // 8.5 and 8.6 have four CRC words, 8.7 and later six; there is no build mode before 9.
            foreach (var cmb in new[] { Cmb(8, 5), Cmb(8, 6), Cmb(8, 7) })
            {
                // Every pre-9 file must read with a null BuildMode and still yield the full
                // thumbnail past its CRC words.
                var h = new CmbHeaderInfo(Write(cmb, "v8.cmb.gz"));
                Assert.Null(h.BuildMode);
                Assert.Equal(cmb.Thumbnail, h.Thumbnail);
            }

            // A header longer than one 4096-byte seek block, gzipped.
            var big = Cmb();
            // The 5000-character comment and 400 extra pack entries push the header well beyond
            // 4096 bytes. A correct read of the gzipped file therefore has to cross block
            // boundaries.
            big.Comment = new string('c', 5000);
            big.PackList.AddRange(Enumerable.Repeat("{C3}", 400));
            var read = new CmbHeaderInfo(Write(big, "big.cmb.gz"));
            Assert.Equal(5000, read.Comment.Length);
            Assert.Equal(big.Thumbnail, read.Thumbnail);

            // A cut-off thumbnail is dropped; a cut in the layer offsets is an error.
            string plain = Write(Cmb(), "cut.cmb");
            byte[] bytes = File.ReadAllBytes(plain);
            // Dropping the last 10 bytes leaves the thumbnail incomplete. The reader must drop it
            // yet still return the header fields before it.
            File.WriteAllBytes(plain, bytes.Take(bytes.Length - 10).ToArray());
            var cut = new CmbHeaderInfo(plain);
            Assert.Null(cut.Thumbnail);
            Assert.Equal("kona", cut.MachineType);
            // Unlike the 10-byte cut, this larger cut is expected to raise CMBReadException
            // instead of a partial result.
            File.WriteAllBytes(plain, bytes.Take(bytes.Length - 300 - 12 - 4 - 400).ToArray());
            Assert.Throws<CMBReadException>(() => new CmbHeaderInfo(plain));
            // A missing file has its own exception type, distinct from a damaged one.
            Assert.Throws<CMBNotFoundException>(() => new CmbHeaderInfo(plain + ".missing"));
        }

        // Job 3
        [Fact]
        public void PrinterCatalogueAndStateTexts()
        {
            PrinterGender kona = PrinterGender.FromPrinterType(PrinterTypes.kona);
            Assert.Equal("Dimension SST 1200", kona.TypeLabel);
            Assert.Equal("sst1200", kona.Model);
            // The leading underscore exists only in the enum member's name; its text form is plain
            // "200mc" and parses back to the member.
            Assert.Equal(PrinterTypes._200mc, PrinterTypesExtensions.Parse("200mc"));
            Assert.Equal("200mc", PrinterTypes._200mc.ToUnmString());
            Assert.Equal(PrinterStates.PartDone, "Part Done".ToPrinterState(""));
            // The status display's words, which the design-time printer samples pass.
            Assert.Equal(new[] { PrinterStates.Building, PrinterStates.Pause, PrinterStates.Disconnected, PrinterStates.PartDone },
                new[] { "Printing", "Paused", "Offline", "Part Canceled" }.Select(state => state.ToPrinterState("")).ToArray());
            Assert.Equal("Part Done", PrinterStates.PartDone.ToLocalizedString());
            Assert.Equal("OOM", PrinterStates.OutOfMaterial.IconSuffix());
            Assert.Equal("Slicing", JobOperations.Slice.ToLocalizedString());
            Assert.Equal("Error during Slicing", JobOperations.Slice.ToLocalizedErrorString());
            Assert.Equal(CassetteStatus.LoadWarming, CassetteStatusExtensions.Parse("Load Warming"));
            Assert.True(CassetteStatus.Active.MoreActive(CassetteStatus.Loaded));
            Assert.Equal(MaterialBayConfiguration.HorizontalFourCanister, MaterialBayConfigurationExtensions.Parse(PrinterTypes.hana, 4));
            Assert.Equal("-Z", RotationDirections.ZNeg.ToCmdString());
        }

        [Fact]
        public void EveryEnumMemberAndAliasHasItsTexts()
        {
            var engineTypes = new Dictionary<PrinterTypes, string>();
            foreach (PrinterTypes type in Enum.GetValues(typeof(PrinterTypes)))
            {
                // Each member must round-trip through its gender, its text form and the dictionary
                // lookup, so a member added without texts fails here. The dictionary fills as the
                // loop runs, so each lookup at least finds its own key.
                Assert.Equal(type, PrinterGender.FromPrinterType(type).Type);
                engineTypes[type] = "";
                Assert.Equal(type, PrinterTypesExtensions.Parse(type.ToUnmString()));
                Assert.True(PrinterTypesExtensions.PrinterTypeInDictionary(type.ToUnmString(), engineTypes), type.ToUnmString());
            }
            // These members' text forms differ from their names in case, so they are pinned
            // explicitly.
            Assert.Equal("connex", PrinterTypes.Connex.ToUnmString());
            Assert.Equal("solo", PrinterTypes.SOLO.ToUnmString());
            // The tests treat "??" in a text as a missing translation, so every operation needs
            // both texts and every state its text.
            foreach (JobOperations op in Enum.GetValues(typeof(JobOperations)))
                Assert.DoesNotContain("??", op.ToLocalizedString() + op.ToLocalizedErrorString());
            foreach (PrinterStates state in Enum.GetValues(typeof(PrinterStates)))
                Assert.DoesNotContain("??", state.ToLocalizedString());
            // Every unit and unit-system pair must give a positive scale; zero for any combination
            // fails.
            foreach (UnitSystems system in Enum.GetValues(typeof(UnitSystems)))
                foreach (DisplayUnitTypes unit in Enum.GetValues(typeof(DisplayUnitTypes)))
                    Assert.True(DisplayUnits.ScaleToInternal(unit, system) > 0);
        }

        [Fact]
        public void StateAndLayoutParsersFallBack()
        {
            // An unrecognised word and null both give UNKNOWN, while an empty string gives NA.
            Assert.Equal(PrinterStates.UNKNOWN, "Building part".ToPrinterState(""));
            Assert.Equal(PrinterStates.UNKNOWN, ((string)null).ToPrinterState(""));
            Assert.Equal(PrinterStates.NA, "".ToPrinterState(""));
            // EnumStringToPrinterState matches case-sensitively: "idle" is UNKNOWN, "Idle" is
            // Idle.
            Assert.Equal(PrinterStates.UNKNOWN, "idle".EnumStringToPrinterState());
            Assert.Equal(PrinterStates.Idle, "Idle".EnumStringToPrinterState());
            // A blank cassette status means NotLoaded, whereas an unknown word throws
            // ApplicationException.
            Assert.Equal(CassetteStatus.NotLoaded, CassetteStatusExtensions.Parse(" "));
            Assert.Throws<ApplicationException>(() => CassetteStatusExtensions.Parse("jammed"));
            // An unknown type name parses to hana, yet the dictionary lookup still reports it as
            // absent even though hana is a key.
            Assert.Equal(PrinterTypes.hana, PrinterTypesExtensions.Parse("nosuch"));
            Assert.False(PrinterTypesExtensions.PrinterTypeInDictionary("nosuch", new Dictionary<PrinterTypes, string> { { PrinterTypes.hana, "" } }));
            // The same canister count maps to different layouts by printer type: with 2, fox is
            // over-under, paia horizontal and quantum vertical.
            Assert.Equal(MaterialBayConfiguration.VerticalFourCanister, MaterialBayConfigurationExtensions.Parse(PrinterTypes.fox, 4));
            Assert.Equal(MaterialBayConfiguration.HorizontalTwoCanister, MaterialBayConfigurationExtensions.Parse(PrinterTypes.paia, 2));
            Assert.Equal(MaterialBayConfiguration.VerticalTwoCanister, MaterialBayConfigurationExtensions.Parse(PrinterTypes.quantum, 2));
            Assert.Equal(MaterialBayConfiguration.HorizontalTwoCanisterOverUnder, MaterialBayConfigurationExtensions.Parse(PrinterTypes.fox, 2));
            Assert.Equal(MaterialBayConfiguration.UNKNOWN, "verticalTwoCanister".EnumStringToMaterialBayConfiguration());
        }

        // Job 4
        [Fact]
        public void PrintOptionListsForAPrinter()
        {
            // Each factory takes the catalogue's entries plus a default and hands back the item
            // marked default through its out parameter. For kona that is sparse support, solid
            // interior and 0.010 slice height.
            SupportTypes defaultSupport;
            var supports = SupportStyleItemFactory.CreateSupportStyleList(PrinterInfo.GetSupportTypeList(PrinterTypes.kona, out defaultSupport), defaultSupport, out SupportStyleItem supportItem);
            Assert.Equal(new[] { "Basic", "Sparse", "Surround" }, supports.Select(s => s.Name));
            Assert.Same(supports.Single(s => s.IsDefault), supportItem);
            Assert.Equal(SupportTypes.sparse, supportItem.SupportType);

            PartInteriorStyles defaultInterior;
            var interiors = PartInteriorStyleItemFactory.CreatePartInteriorStyleList(PrinterInfo.GetPartInteriorStyleList(PrinterTypes.kona, out defaultInterior), defaultInterior, out PartInteriorStyleItem interiorItem);
            Assert.Equal(new[] { "Solid", "Low Density", "High Density" }, interiors.Select(i => i.Name));
            Assert.Equal(PartInteriorStyles.solid, interiorItem.PartInteriorStyle);

            float defaultHeight;
            var heights = SliceHeightItemFactory.CreateSliceHeightList(PrinterInfo.GetSliceHeightList(PrinterTypes.kona, out defaultHeight), defaultHeight, out SliceHeightItem heightItem);
            Assert.Equal(new[] { 0.007f, 0.010f, 0.013f }, heights.Select(h => h.SliceHeight));
            Assert.Equal(0.010f, heightItem.SliceHeight);
            Assert.Single(heights, h => h.IsDefault);
        }

        [Fact]
        public void OptionListsCopyTheirItemsAndRejectUnknownStyles()
        {
            // Items are built anew on each call: a second list with another default leaves the
            // first list's default item still marked.
            var styles = new Dictionary<SupportTypes, string> { { SupportTypes.basic, "" }, { SupportTypes.sparse, "" } };
            SupportStyleItemFactory.CreateSupportStyleList(styles, SupportTypes.basic, out SupportStyleItem first);
            // A default that is not among the styles gives a null out item and no item marked
            // default.
            var again = SupportStyleItemFactory.CreateSupportStyleList(styles, SupportTypes.surround, out SupportStyleItem none);
            Assert.True(first.IsDefault);
            Assert.Null(none);
            Assert.DoesNotContain(again, s => s.IsDefault);
            // Once minimal is among the styles, the factory throws Exception for the whole list.
            styles.Add(SupportTypes.minimal, "");
            Assert.Throws<Exception>(() => SupportStyleItemFactory.CreateSupportStyleList(styles, SupportTypes.basic, out first));
            // The default slice height must match a listed height exactly; 0.011 against 0.01
            // finds none.
            SliceHeightItemFactory.CreateSliceHeightList(new[] { 0.01f }, 0.011f, out SliceHeightItem noHeight);
            Assert.Null(noHeight);
        }

        /// <summary>
        /// The validation targets. The tests show slice height must lie in (0, 0.013], Support must
        /// be exactly "basic" or "sparse", and degrees must lie in [0, 360). Each bool argument
        /// follows the bound it marks inclusive or not.
        /// </summary>
        class Options
        {
            [FloatPropertyValidator(0, false, 0.013f, true)]
            public float SliceHeight { get; set; }
            [DiscreteStringValidator(new[] { "basic", "sparse" })]
            public string Support { get; set; }
            public void Rotate([FloatParameterValidator(0, true, 360, false)] float degrees, float other) { }
        }

        // Job 5
        [Fact]
        public void ValidatorsAcceptInRangeAndRejectOutOfRange()
        {
            var o = new Options();
            // 0.013 passes because the upper bound is inclusive. The Support match is
            // case-sensitive, so "Sparse" fails.
            ValidationMgr.ValidateProp(o, "SliceHeight", 0.013f);
            ValidationMgr.ValidateProp(o, "Support", "sparse");
            ValidationMgr.ValidateParam(o, "Rotate", "degrees", 0f);
            Assert.Throws<ArgumentOutOfRangeException>(() => ValidationMgr.ValidateProp(o, "SliceHeight", 0.014f));
            Assert.Throws<ArgumentOutOfRangeException>(() => ValidationMgr.ValidateProp(o, "Support", "Sparse"));
            Assert.Throws<ArgumentOutOfRangeException>(() => ValidationMgr.ValidateParam(o, "Rotate", "degrees", 400f));

            // The engine's setters validate before anything reaches the engine.
            IInsightVars vars = InsightAPI.API.Vars;
            // Vars is the engine's shared variable set; a rejected value leaves the earlier 0.010
            // in place.
            vars.SliceHeight = 0.010f;
            Assert.Throws<ArgumentOutOfRangeException>(() => vars.SliceHeight = 0.02f);
            Assert.Equal(0.010f, vars.SliceHeight);
            Assert.Throws<ArgumentOutOfRangeException>(() => InsightAPI.API.STL.RotateSTL(RotationDirections.ZPos, 361));
        }

        [Fact]
        public void ValidatorBoundsAndWrappedErrors()
        {
            var o = new Options();
            Assert.Throws<ArgumentOutOfRangeException>(() => ValidationMgr.ValidateProp(o, "SliceHeight", 0f));
            Assert.Throws<ArgumentOutOfRangeException>(() => ValidationMgr.ValidateParam(o, "Rotate", "degrees", 360f));
            // A parameter with no validator, and even an unknown parameter name, pass without
            // error.
            ValidationMgr.ValidateParam(o, "Rotate", "other", -5f);
            ValidationMgr.ValidateParam(o, "Rotate", "nosuch", -5f);
            // A double where the property is float fails as a cast, wrapped in a plain Exception;
            // an unknown property name also throws Exception.
            Assert.IsType<InvalidCastException>(Assert.Throws<Exception>(() => ValidationMgr.ValidateProp(o, "SliceHeight", 0.01)).InnerException);
            Assert.Throws<Exception>(() => ValidationMgr.ValidateProp(o, "NoSuch", 1f));
        }

        // Job 6
        [Fact]
        public void ProcessingHistorySavedReadBackAndAnonymized()
        {
            // PrintDateTime is captured once, so the read-back copy can be compared against the
            // exact value.
            var op = new ProcHistPrintOperation
            {
                AppName = "Tests", PrintDateTime = DateTime.Now, Domain = "LAB", User = "ann",
                SupportStyle = "sparse", PartInteriorStyle = "solid", SliceHeight = 0.01f, GutterX = 0.25,
                Printer = new ProcHistPrinter { Name = "printer1", IPAddress = "127.0.0.5", SerialNumber = "S100", Gender = "kona", BEnvWidth = 10 },
            };
            op.Parts.Add(new ProcHistPart { Name = "bracket", FileType = "STL", FullPath = "/parts/bracket.stl", NumCopies = 2, STLScale = 1 });
            op.Packs.Add(new ProcHistPack { CMBFilename = "tray.cmb", TotalPartCopies = 2, PartsInPack = { new PartInPackInfo("bracket", 2) } });
            op.HostPC.Name = "host";
            op.HostPC.ProcessorCount = 4;

            string dir = TestEnvironment.NewFolder("history");
            // With the last argument true, the save also writes Debug.dat and then anonymizes the
            // operation in memory. The XML read back still holds the original values.
            op.SaveToXML(dir, dir, true);
            var back = ProcHistPrintOperation.ReadFromXML(Directory.GetFiles(dir, "*.xml").Single());
            Assert.Equal("ann", back.User);
            Assert.Equal("/parts/bracket.stl", back.Parts[0].FullPath);
            Assert.Equal(0.01f, back.SliceHeight);
            Assert.Equal(op.PrintDateTime, back.PrintDateTime);
            Assert.True(File.ReadAllText(Path.Combine(dir, "Debug.dat")).Length > 0);

            // The saved operation itself is now anonymized, except for its statistics.
            Assert.False(op == back);
            // Encrypting the same user name again reproduces the stored value, so the anonymizing
            // is repeatable.
            Assert.Equal(DbgEncrypt.Encrypt("ann", true), op.User);
            Assert.NotEqual("bracket", op.Packs[0].PartsInPack[0].PartName);
            Assert.NotEqual("host", op.HostPC.Name);
            // File type, printer address and gender are left as they were.
            Assert.Equal(new[] { "STL", "127.0.0.5", "kona" }, new[] { op.Parts[0].FileType, op.Printer.IPAddress, op.Printer.Gender });
        }

        [Fact]
        public void ProcessingHistoryEqualityAndFailedSaves()
        {
            string dir = TestEnvironment.NewFolder("history");
            // == compares content, including the order of parts in a pack, so reversing the two
            // parts makes the copies unequal.
            var op = new ProcHistPrintOperation { User = "ann" };
            op.Packs.Add(new ProcHistPack { PartsInPack = { new PartInPackInfo("a", 1), new PartInPackInfo("b", 1) } });
            op.SaveToXML(dir, dir, false);
            var back = ProcHistPrintOperation.ReadFromXML(Directory.GetFiles(dir, "*.xml").Single());
            Assert.True(op == back);
            back.Packs[0].PartsInPack.Reverse();
            Assert.True(op != back);
            Assert.False(File.Exists(Path.Combine(dir, "Debug.dat")));
            // Saving into a folder that does not exist returns without throwing; reading a missing
            // file throws FileNotFoundException.
            op.SaveToXML(Path.Combine(dir, "missing"), dir, false);
            Assert.Throws<FileNotFoundException>(() => ProcHistPrintOperation.ReadFromXML(Path.Combine(dir, "none.xml")));
        }

        /// <summary>
        /// An IStream over a MemoryStream, as a COM caller would hand one over.
        /// </summary>
        class MemoryIStream : IStream
        {
            /// <summary>
            /// Data holds every byte written, so the test can check what reached the COM side. Read
            /// and Write report their counts through the pointer arguments, Seek maps the COM
            /// origin onto SeekOrigin, and Stat fills in only the size.
            /// </summary>
            internal readonly MemoryStream Data = new MemoryStream();
            public void Read(byte[] pv, int cb, IntPtr pcbRead) { Marshal.WriteInt32(pcbRead, Data.Read(pv, 0, cb)); }
            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { Data.Write(pv, 0, cb); Marshal.WriteInt32(pcbWritten, cb); }
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { Marshal.WriteInt64(plibNewPosition, Data.Seek(dlibMove, (SeekOrigin)dwOrigin)); }
            public void Stat(out System.Runtime.InteropServices.ComTypes.STATSTG pstatstg, int grfStatFlag) { pstatstg = new System.Runtime.InteropServices.ComTypes.STATSTG { cbSize = Data.Length }; }
            public void SetSize(long libNewSize) { Data.SetLength(libNewSize); }
            public void Commit(int grfCommitFlags) { }
            public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void LockRegion(long libOffset, long cb, int dwLockType) { }
            public void Revert() { }
            public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
        }

        // Job 7
        [Fact]
        public void ApplicationTableExtensionsAndStorageStream()
        {
            TelnedexApplication wizard = TelnedexApplication.FromProduct(TelnedexProducts.PrintWizard);
            Assert.Equal("Mojo", wizard.Brand);
            // The app data folder is the common application data folder, then the brand, then the
            // product's folder name.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mojo", "Print Wizard"), wizard.PathToAppDataParent);

            // Braces and double quotes group words into one argument and are dropped; a hyphenated
            // word stays whole.
            Assert.Equal(new[] { "setVar", "a b", "c d", "x-1" }, "setVar { a b } \"c d\" x-1".ToArgumentList());
            // TrimInternal removes the given characters anywhere in the string, not only at the
            // ends.
            Assert.Equal("abc", "a-b c".TrimInternal(new[] { '-', ' ' }));
            // Only the major and minor parts of the version are kept.
            Assert.Equal("4.0", new Version(4, 0, 30319, 1).ToStringMajorMinor());
            // Each short becomes two bytes, low byte first: 0x0102 gives 2, 1 and -1 gives 0xff,
            // 0xff.
            Assert.Equal(new byte[] { 2, 1, 0xff, 0xff }, new short[] { 0x0102, -1 }.ToByteArray());

            var com = new MemoryIStream();
            // The false argument leaves the stream writable; in the error test true makes it
            // read-only.
            using (var stream = new StorageStream(com, false))
            {
                // Writes four bytes from offset 1, so the leading 9 is skipped; with the 5 the
                // stream then holds 1, 2, 3, 4, 5.
                stream.Write(new byte[] { 9, 1, 2, 3, 4 }, 1, 4);
                stream.WriteByte(5);
                Assert.Equal(5, stream.Length);
                stream.Position = 1;
                var buffer = new byte[6];
                // From position 1, four bytes remain (2, 3, 4, 5). They land at buffer offset 2,
                // leaving its first two bytes zero, and the next ReadByte at the end gives -1.
                Assert.Equal(4, stream.Read(buffer, 2, 6 - 2));
                Assert.Equal(new byte[] { 0, 0, 2, 3, 4, 5 }, buffer);
                Assert.Equal(-1, stream.ReadByte());
            }
            // The bytes reached the wrapped IStream itself.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, com.Data.ToArray());
        }

        [Fact]
        public void ApplicationTableAndStreamErrorPaths()
        {
            foreach (TelnedexProducts product in Enum.GetValues(typeof(TelnedexProducts)))
                Assert.Equal(product, TelnedexApplication.FromProduct(product).Product);
            // The test assembly matches no entry in the application table, so the lookup throws.
            Assert.Throws<InvalidOperationException>(() => TelnedexApplication.FromAssembly(typeof(CoreTests).Assembly));
            // The array hash depends on element order.
            Assert.NotEqual(new byte[] { 1, 2 }.GetArrayHashCode(), new byte[] { 2, 1 }.GetArrayHashCode());

            var readOnly = new StorageStream(new MemoryIStream(), true);
            Assert.Throws<InvalidOperationException>(() => readOnly.WriteByte(1));
            // Offset 1 plus count 2 overruns the 2-byte buffer, which is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => readOnly.Read(new byte[2], 1, 2));
            readOnly.Dispose();
            // After Dispose even reading Position throws.
            Assert.Throws<ObjectDisposedException>(() => readOnly.Position);
        }
    }
}
