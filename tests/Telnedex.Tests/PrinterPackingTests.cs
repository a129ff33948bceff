/*
 * Drives the packing tab as a user would, inside a real WinForms window that the Window fixture
 * runs on its own STA thread and shares across all tests of the class. Tests reach the window only
 * through Do and Get, which run on the UI thread via Form.Invoke. A 100 ms timer on that thread
 * records each newly shown modal dialog and applies the next queued answer, or closes the dialog
 * when none is queued. So every answer must be queued before the click that opens its dialog. The
 * constructor clears both queues and the engine's interrupt, and Dispose puts back the type,
 * units, options and an empty pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterPacking;
using Telnedex.Insight.Interop;
using Xunit;
using CmbInfo = PackMethods.CmbInfo;

namespace Telnedex.Tests
{
    /// <summary>
    /// The packing tab in a window, as the main window hosts it (the button panel beside it, the
    /// printer, units, layer and option subjects imported, the printer type set), driven as a
    /// user drives it: its buttons, the Delete key, its list, the grid and the button panel.
    /// Dialogs are answered as they open, in the order the test lists the answers.
    /// </summary>
    public class PrinterPackingTests : IClassFixture<PrinterPackingTests.Window>, IDisposable
    {
        /// <summary>
        /// The window on its own UI thread; a timer there answers each dialog that opens.
        /// </summary>
        public sealed class Window : IDisposable
        {
            internal const string Address = "127.0.0.70";
            internal readonly ModelerInfo Printer = new ModelerInfo { ModelerName = "packer", ModelerIP = Address };
            internal readonly commonnet.DisplayUnits Units = new commonnet.DisplayUnits();
            internal readonly RandDOptions Options = new RandDOptions();
            internal Form Form;
            internal PrinterPackingControl Tab;
            /// <summary>
            /// Filled by the test thread and read by the timer on the UI thread, so every access
            /// locks it.
            /// </summary>
            internal readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
            /// <summary>
            /// Written on the UI thread and read by tests, and locked the same way.
            /// </summary>
            internal readonly List<string> Dialogs = new List<string>();
            /// <summary>
            /// Holds dialogs already answered while they stay visible, so a later tick does not
            /// answer the same dialog twice.
            /// </summary>
            private readonly HashSet<Form> answered = new HashSet<Form>();
            private readonly Thread ui;
            /// <summary>
            /// The engine's printer type from before the fixture, put back in Dispose.
            /// </summary>
            private readonly string engineType;

            public Window()
            {
                TestEnvironment.Printer(Address, "kona", "S70", "packer");
                var type = new System.Text.StringBuilder(200);
                // Reads the engine's current modelerType into the buffer so it can be restored.
                InsightInterop.doInsightCmd("set modelerType", type, type.Capacity);
                engineType = type.ToString();
                // Set once the form is shown, so the constructor returns only after the tab and
                // its controls exist.
                var ready = new ManualResetEvent(false);
                ui = new Thread(() =>
                {
                    Form = new Form { ClientSize = new Size(900, 600), Text = "Packing" };
                    var buttons = new ButtonPanelControl { Dock = DockStyle.Bottom };
                    Tab = new PrinterPackingControl { Dock = DockStyle.Fill };
                    Form.Controls.Add(Tab);
                    Form.Controls.Add(buttons);
                    // The layer resolution 0.010 is the pack layer height that the layer-height
                    // dialogs report.
                    Tab.ImportSubjects(new ArrayList { Printer, Units, new LayerResolution { layerResolution = "0.010" }, Options, new ModelerStatusData() });
                    // A WinForms timer ticks on the UI thread, so AnswerDialogs can touch forms
                    // directly. It keeps ticking inside a dialog's modal loop, which is what lets
                    // it answer a dialog while ShowDialog is blocking.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) => AnswerDialogs();
                    timer.Start();
                    Form.Shown += (s, e) => ready.Set();
                    // Runs the thread's message loop until the form closes in Dispose.
                    Application.Run(Form);
                });
                // WinForms controls and dialogs need a single-threaded apartment.
                ui.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the test process alive if the window fails to
                // close.
                ui.IsBackground = true;
                ui.Start();
                if (!ready.WaitOne(60000))
                    throw new TimeoutException("The packing window did not open.");
                // Needs the form to exist, since PrinterType runs through Form.Invoke.
                PrinterType("kona");
            }

            internal T Get<T>(Func<T> f)
            {
                // Invoke blocks until f has run on the UI thread. An exception thrown there is
                // raised again on the calling test thread.
                return (T)Form.Invoke(f);
            }

            internal void Do(Action action)
            {
                Form.Invoke(action);
            }

            /// <summary>
            /// The main window's part in a printer change: the engine's type, then the subject.
            /// </summary>
            internal void PrinterType(string type)
            {
                Do(() =>
                {
                    // The type is wrapped in braces in the engine command. The engine is set and
                    // confirmed before the printer subject announces the change.
                    PrinterPacking.Module1.doInsightCmd("setVar modelerType {" + type + "}", null, 0);
                    PrinterPacking.Module1.doInsightCmd("confirmModelerSetup dontCheck", new System.Text.StringBuilder(200), 200);
                    Printer.SetModelerType(Form, type);
                });
            }

            private void AnswerDialogs()
            {
                // A file dialog is one form, shown again at each use.
                answered.RemoveWhere(dialog => !dialog.Visible);
                // OpenForms is copied first, because answering can close forms and change the
                // collection.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Skips the main window, hidden or modeless forms, and any dialog already
                    // answered; HashSet.Add returns false for those.
                    if (dialog == Form || !dialog.Visible || !dialog.Modal || !answered.Add(dialog))
                        continue;
                    lock (Dialogs)
                        Dialogs.Add(Describe(dialog));
                    Action<Form> answer;
                    lock (Answers)
                        answer = Answers.Count > 0 ? Answers.Dequeue() : d => d.Close();
                    answer(dialog);
                }
            }

            /// <summary>
            /// The caption and, for a message box, the message.
            /// </summary>
            private static string Describe(Form dialog)
            {
                // Reads a message box's private text field through reflection. Forms without that
                // field give only their caption, and message boxes give "caption: message".
                FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                return message == null ? dialog.Text : dialog.Text + ": " + message.GetValue(dialog);
            }

            /// <summary>
            /// The window closes and its tab stops answering the sibling controls' static events.
            /// </summary>
            public void Dispose()
            {
                // The sibling controls' events are static and outlive the window, so this tab's
                // handlers are removed before it closes.
                Detach(Tab);
                Do(() => Form.Close());
                // Waits up to 10 s for the message loop to end.
                ui.Join(10000);
                // Puts back the engine type read when the fixture was built.
                InsightInterop.doInsightCmd("setVar modelerType {" + engineType + "}", null, 0);
                InsightInterop.doInsightCmd("confirmModelerSetup dontCheck", new System.Text.StringBuilder(200), 200);
            }

            /// <summary>
            /// The tab stops answering the sibling controls' static events.
            /// </summary>
            internal static void Detach(PrinterPackingControl tab)
            {
                foreach (Type type in new[] { typeof(ButtonPanelControl), typeof(PackingGrid.PackingGridControl), typeof(PrinterOptions.PrinterOptionsControl), typeof(PrinterSelect.PrinterSelectControl) })
                {
                    foreach (EventInfo e in type.GetEvents(BindingFlags.Public | BindingFlags.Static))
                    {
                        // Reads the event's backing delegate through a static field with the
                        // event's name. A null field value means no handlers are attached.
                        var handlers = (Delegate)type.GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                        foreach (Delegate handler in handlers == null ? new Delegate[0] : handlers.GetInvocationList())
                        {
                            // Removes only the handlers that belong to this tab. Handlers of other
                            // subscribers stay.
                            if (handler.Target == tab)
                                e.RemoveEventHandler(null, handler);
                        }
                    }
                }
            }
        }

        private readonly Window window;
        /// <summary>
        /// A fresh folder for each test, because xUnit creates a new instance per test.
        /// </summary>
        private readonly string folder = TestEnvironment.NewFolder("packing");

        public PrinterPackingTests(Window window)
        {
            this.window = window;
            // Clears answers and dialogs left by the previous test, since the window is shared.
            lock (window.Answers) window.Answers.Clear();
            lock (window.Dialogs) window.Dialogs.Clear();
            // Clears any interrupt a previous test's Cancel left, so this test's merges and sends
            // run.
            PrinterPacking.Module1.doSpdqCmd("resetInterrupt", null, 0);
        }

        /// <summary>
        /// Back to the first printer type, inches and the default pack options, and an empty pack.
        /// </summary>
        public void Dispose()
        {
            lock (window.Answers) window.Answers.Clear();
            window.PrinterType("kona");
            // Back to inches, since PrinterTypeAndUnitsChange switches to metric.
            window.Do(() => window.Units.SetUnits(this, Telnedex.Units.UnitSystems.USA));
            // Defaults: gutter 0.2, no tower, no full-height tower, no overlap, centering on, auto
            // print off.
            Options(0.2m, false, false, false, true, false);
            Click("bcClearPack");
        }

        private void Options(decimal gutter, bool tower, bool fullHeight, bool overlap, bool centre, bool print)
        {
            // Queued before the click, so the timer finds it when the options dialog opens. It
            // sets every control, then presses OK.
            Answer(dialog =>
            {
                Find<NumericUpDown>("ncGutter", dialog).Value = gutter;
                Find<CheckBox>("cbIncludeSacPart", dialog).Checked = tower;
                Find<CheckBox>("cbFullHeightSacPart", dialog).Checked = fullHeight;
                Find<CheckBox>("cbAllowOverlap", dialog).Checked = overlap;
                Find<CheckBox>("cbAutoCenter", dialog).Checked = centre;
                Find<CheckBox>("cbAutoPrint", dialog).Checked = print;
                PressIn(dialog, "OK");
            });
            Click("bcPackOptions");
        }

        #region driving the tab

        private PrinterPackingControl Tab
        {
            get { return window.Tab; }
        }

        private T Find<T>(string name, Control within = null) where T : Control
        {
            // Searches recursively from the given control, or from the tab when none is given.
            // Single requires exactly one match.
            return (T)(within ?? Tab).Controls.Find(name, true).Single();
        }

        private void Click(string name)
        {
            // PerformClick runs the handler on the UI thread. Any modal dialog it opens is
            // answered by the timer before the call returns.
            window.Do(() => Find<Button>(name).PerformClick());
        }

        private string Text(string name)
        {
            return window.Get(() => Find<Control>(name).Text);
        }

        private void Answer(params Action<Form>[] answers)
        {
            lock (window.Answers)
            {
                foreach (Action<Form> answer in answers)
                    window.Answers.Enqueue(answer);
            }
        }

        private List<string> Dialogs()
        {
            lock (window.Dialogs) return window.Dialogs.ToList();
        }

        private static void PressIn(Control within, string text)
        {
            // Searches the controls tree depth first, clicking buttons whose text matches.
            foreach (Control c in within.Controls)
            {
                if (c is Button && c.Text == text)
                {
                    ((Button)c).PerformClick();
                    return;
                }
                PressIn(c, text);
            }
        }

        private static Action<Form> Button(string text)
        {
            return dialog => PressIn(dialog, text);
        }

        /// <summary>
        /// A file dialog: the path typed as the file name, then its Open or Save button.
        /// </summary>
        private static Action<Form> FileName(string path)
        {
            return dialog =>
            {
                // The file-name field is found as the combo box level with the "File name:" label.
                Control label = All(dialog).First(c => c is Label && c.Text == "File name:");
                All(dialog).OfType<ComboBox>().First(c => c.Top == label.Top).Text = path;
                All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
        }

        private static IEnumerable<Control> All(Control within)
        {
            foreach (Control c in within.Controls)
            {
                yield return c;
                foreach (Control inner in All(c))
                    yield return inner;
            }
        }

        private List<string> Rows()
        {
            // Column 1 of each list row holds the job name.
            return window.Get(() => Find<ListView>("lvPackList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToList());
        }

        private void Select(params int[] rows)
        {
            window.Do(() =>
            {
                ListView list = Find<ListView>("lvPackList");
                list.SelectedItems.Clear();
                foreach (int row in rows)
                    list.Items[row].Selected = true;
            });
        }

        private PackingGrid.PackingGridControl Grid
        {
            get { return window.Get(() => Find<PackingGrid.PackingGridControl>("packingGridControl1")); }
        }

        /// <summary>
        /// What the system does for a mouse press, move or release on a control.
        /// </summary>
        private void Mouse(Control control, string what, PointF at)
        {
            // Calls the control's protected OnMouseDown, OnMouseMove or OnMouseUp through
            // reflection. A move has no click count, and the point is cut to whole pixels.
            window.Do(() => typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, what == "Move" ? 0 : 1, (int)at.X, (int)at.Y, 0) }));
        }

        private List<int> Selected()
        {
            return window.Get(() => Find<ListView>("lvPackList").SelectedIndices.Cast<int>().ToList());
        }

        private List<CmbInfo> Jobs()
        {
            // Copies the pack list on the UI thread, so the test reads a snapshot.
            return window.Get(() => Tab.GetCmbList().ToList());
        }

        private bool AddToPack(string path, int copies = 1, int partID = 1)
        {
            // Adds through the button panel's shared instance, as other controls add jobs, with a
            // copy count and partID.
            return window.Get(() => ButtonPanelControl._buttons.AddToPack(path, copies, partID));
        }

        #endregion

        [Fact]
        public void AddJobsFromTheFileDialogAndTheButtonPanel()
        {
            // The file dialog that the Add button opens takes the job's path.
            Answer(FileName(TestEnvironment.Job(folder, "alpha", 4, 3)));
            Click("bcAddModel");
            Assert.Equal(new[] { "alpha" }, Rows());
            Assert.Equal("alpha", Text("tbPackName"));
            // With one job, the pack name and the comment both come from it.
            Assert.Equal("alpha", Text("cmbComment"));
            Assert.Equal("0:40", Text("lcTimeEstimate"));
            Assert.Equal("12.00 in³", Text("lbPartVolume"));
            Assert.Equal("Added " + Path.Combine(folder, "alpha.cmb.gz") + " to the pack.", DuluthStatusBar.StatusText);

            Assert.True(AddToPack(TestEnvironment.Job(folder, "beta", 2, 2)));
            Assert.Equal(new[] { "alpha", "beta" }, Rows());
            // A second job renames the pack to "Pack_" followed by the first job's name.
            Assert.Equal("Pack_alpha", Text("tbPackName"));
            Assert.Equal("1:00", Text("lcTimeEstimate"));

            // A job that does not fit: the overlap question, answered No, and the reason.
            Answer(Button("No"), Button("OK"), Button("No"));
            // The first "wide" add opens three dialogs, answered No, OK, No in that order, and
            // adds nothing.
            AddToPack(TestEnvironment.Job(folder, "wide", 9, 9));
            Assert.Equal(2, Rows().Count);
            // Answered Yes, the job that does not fit is added and flagged as overlapping.
            Answer(Button("Yes"));
            AddToPack(TestEnvironment.Job(folder, "wide", 9, 9));
            Assert.Equal(3, Rows().Count);
            Assert.True(Jobs()[2].overlap);

            Answer(Button("OK"));
            // A 0.013 layer height against the pack's 0.010 opens one explanation dialog.
            AddToPack(TestEnvironment.Job(folder, "fine", 1, 1, c => c.SliceHeight = 0.013));
            Assert.Equal(3, Rows().Count);
            List<string> seen = Dialogs();
            // Six dialogs: the file dialog, three from the first "wide" add, one from the second,
            // and one from the layer height.
            Assert.Equal(6, seen.Count);
            Assert.Equal("Could not add the job: The job does not fit on the tray." + Environment.NewLine + Environment.NewLine, seen[2]);
            Assert.Contains("Pack layer height: 0.010 in" + Environment.NewLine + "Job layer height: 0.013 in", seen[5]);
        }

        [Fact]
        public void CopyRemoveAndClear()
        {
            AddToPack(TestEnvironment.Job(folder, "alpha", 2, 2));
            // Asks for 2 copies, so the list ends with three rows of "alpha".
            Answer(dialog =>
            {
                Find<NumericUpDown>("numericUpDown1", dialog).Value = 2;
                PressIn(dialog, "OK");
            });
            Click("bcCopyModel");
            Assert.Equal(new[] { "alpha", "alpha", "alpha" }, Rows());
            Assert.Equal("2 copies added to the pack.", DuluthStatusBar.StatusText);

            Select(1);
            Click("bcRemoveModel");
            Assert.Equal(2, Rows().Count);
            Select(0);
            // The Delete key goes through the tab's accelerator handling with an empty message.
            // True means the key was handled.
            Assert.True(window.Get(() =>
            {
                var message = new Message();
                return Tab.ProcessAccelKey(ref message, Keys.Delete);
            }));
            Assert.Single(Rows());

            Click("bcClearPack");
            Assert.Empty(Rows());
            Assert.Equal("", Text("tbPackName"));
            // Copy is disabled while the pack is empty.
            Assert.False(window.Get(() => Find<Button>("bcCopyModel").Enabled));
        }
        [Fact]
        public void RotateCentreSelectDragRepackAndReorder()
        {
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 2));
            AddToPack(TestEnvironment.Job(folder, "beta", 3, 3));
            Select(0);
            // A CCW turn of 90 degrees swaps alpha's footprint, so its depth becomes the former 4
            // width. CW turns it back to 0.
            Click("bcRotateModelCCW");
            Assert.Equal(90, Jobs()[0].rotateAngle);
            Assert.Equal(4, Jobs()[0].footprintBbox[1, 1] - Jobs()[0].footprintBbox[0, 1], 5);
            Click("bcRotateModelCW");
            Assert.Equal(0, Jobs()[0].rotateAngle);

            // Centering puts the middle of all footprints at (5, 5), the centre of the 10 by 10
            // tray.
            Click("bcCenterPack");
            double minX = Jobs().Min(j => j.footprintBbox[0, 0]), maxX = Jobs().Max(j => j.footprintBbox[1, 0]);
            double minY = Jobs().Min(j => j.footprintBbox[0, 1]), maxY = Jobs().Max(j => j.footprintBbox[1, 1]);
            Assert.Equal(5, (minX + maxX) / 2, 5);
            Assert.Equal(5, (minY + maxY) / 2, 5);

            // A click on a job's outline selects it in the list; the list's selection is the grid's.
            PackingGrid.PackingGridControl grid = Grid;
            // The grid point for model number 2, which is beta.
            PointF beta = window.Get(() => grid.findCurrentLocation(2));
            Mouse(grid, "Down", beta);
            Mouse(grid, "Up", beta);
            Assert.Equal(new[] { 1 }, Selected());
            // With both rows selected, the drag moves the whole selection, so alpha moves too.
            Select(0, 1);
            double[,] before = (double[,])Jobs()[0].footprintBbox.Clone();
            Mouse(grid, "Down", beta);
            Mouse(grid, "Move", new PointF(beta.X + 20, beta.Y));
            // The release is 40 px right and 20 px up from the press. The grid's Y grows downward,
            // so alpha moves +40 and +20 divided by the pixels per inch; at 50 px per inch that is
            // 0.8 and 0.4.
            Mouse(grid, "Up", new PointF(beta.X + 40, beta.Y - 20));
            float scale = window.Get(() => Tab.SizingFactor);
            Assert.Equal(before[0, 0] + 40 / scale, Jobs()[0].footprintBbox[0, 0], 4);
            Assert.Equal(before[0, 1] + 20 / scale, Jobs()[0].footprintBbox[0, 1], 4);

            // Dragged onto the other job, beta overlaps it until the pack is repacked.
            Select(1);
            PointF alpha = window.Get(() => grid.findCurrentLocation(1));
            beta = window.Get(() => grid.findCurrentLocation(2));
            Mouse(grid, "Down", beta);
            // Pressing on beta and releasing on alpha drops beta onto alpha, so both jobs overlap.
            Mouse(grid, "Up", alpha);
            Assert.True(Jobs().All(j => j.overlap));
            Click("bcRepack");
            Assert.False(Jobs().Any(j => j.overlap));

            // Dropped on the first row, the selected beta goes first in the list and the pack.
            window.Do(() =>
            {
                ListView list = Find<ListView>("lvPackList");
                // The drop point is the centre of row 0 in screen coordinates, because
                // DragEventArgs carries screen positions.
                Rectangle row = list.GetItemRect(0);
                Point over = list.PointToScreen(new Point(row.X + row.Width / 2, row.Y + row.Height / 2));
                var drag = new DragEventArgs(new DataObject(list.Items[1]), 0, over.X, over.Y, DragDropEffects.Move, DragDropEffects.Move);
                // Runs drag-over then drop, in the order the system raises them.
                foreach (string what in new[] { "OnDragOver", "OnDragDrop" })
                    typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { drag });
            });
            Assert.Equal(new[] { "beta", "alpha" }, Rows());
            // The pack list follows the new row order, with beta's model 2 now first.
            Assert.Equal(new[] { 2, 1 }, Jobs().Select(j => j.modelNumber));
            Assert.Equal(new[] { 0 }, Selected());
        }

        [Fact]
        public void SaveEstimateJobInfoCommentAndOptions()
        {
            // Alpha carries a 16 by 12 PNG thumbnail, which the job-info dialog must show later.
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 3, c => c.Thumbnail = Png(16, 12)));
            AddToPack(TestEnvironment.Job(folder, "beta", 2, 2));
            Assert.Equal("1:00", Text("lcTimeEstimate"));

            string saved = Path.Combine(folder, "tray.cmb.gz");
            Answer(FileName(saved));
            Click("bcSavePack");
            Assert.Equal("Pack saved to " + saved + ".", DuluthStatusBar.StatusText);
            // The merged file's comment and pack list are read back directly.
            CmbFile merged = CmbFile.Read(saved);
            Assert.Equal("Packed by Telnedex!!!!!alpha", merged.Comment);
            Assert.Equal(new[] { "alpha.cmb.gz", "beta.cmb.gz" }, merged.PackList);
            // The pack takes its name from the saved file.
            Assert.Equal("tray", Text("tbPackName"));
            // The printer type's time factor (1.1) is in the merged estimate: 3960 s.
            Assert.Equal("1:06", Text("lcTimeEstimate"));

            // An estimate-only pass keeps the merged 1:06; 3600 s at 1.1 is 3960 s, or 1 h 6 min.
            Click("bcEstimateOnly");
            Assert.Equal("Estimate updated.", DuluthStatusBar.StatusText);
            Assert.Equal("1:06", Text("lcTimeEstimate"));

            var info = new Dictionary<string, string>();
            Image thumbnail = null;
            Answer(dialog =>
            {
                // Copies the job-info dialog's labels and thumbnail while it is open, then closes
                // it with OK.
                foreach (string name in new[] { "lblFileName", "lblComment", "lblSliceHeight", "lblModelMaterial", "lblModelMaterialAmount", "xSize", "ySize" })
                    info[name] = Find<Label>(name, dialog).Text;
                PictureBox picture = Find<PictureBox>("pbThumbnail", dialog);
                thumbnail = picture.Visible ? picture.Image : null;
                PressIn(dialog, "OK");
            });
            Select(0);
            Click("bcCmbInfo");
            Assert.Equal(Path.Combine(folder, "alpha.cmb.gz"), info["lblFileName"]);
            Assert.Equal("alpha", info["lblComment"]);
            Assert.Equal("0.010 inches", info["lblSliceHeight"]);
            Assert.Equal("ABS", info["lblModelMaterial"]);
            Assert.Equal("12.00 in³", info["lblModelMaterialAmount"]);
            // The X size shows only the number, and the Y size carries the unit.
            Assert.Equal(new[] { "4.00", "3.00 inches" }, new[] { info["xSize"], info["ySize"] });
            Assert.Equal(new Size(16, 12), thumbnail.Size);

            Answer(dialog =>
            {
                // Edits the pack comment in its dialog. The tab's comment box then shows the new
                // text.
                Find<TextBox>("tbComment", dialog).Text = "rush order";
                PressIn(dialog, "OK");
            });
            Click("bcShowCmbComment");
            Assert.Equal("rush order", Text("cmbComment"));

            // The arguments are, in order: gutter, tower, full-height tower, allow overlap,
            // auto-centre and auto print.
            Options(1.6m, true, true, true, false, false);
            // The wider gutter is the engine's too: the jobs placed 1 in apart now overlap.
            Assert.True(Jobs().Where(j => !j.sacrificePart).All(j => j.overlap));
            // The tower is added as row 0 at full height, 200 layers, and the overlap checkbox is
            // carried into the options subject.
            Assert.StartsWith("sacrifice", Rows()[0]);
            Assert.True(Jobs()[0].sacrificePart);
            Assert.Equal(200, Jobs()[0].numLayers);
            Assert.True(window.Options.AllowOverlapDownload);

            // Turning the tower off removes it. Back at the 0.2 gutter, the jobs no longer
            // overlap.
            Options(0.2m, false, false, false, true, false);
            Assert.Equal(new[] { "alpha", "beta" }, Rows());
            Assert.False(Jobs().Any(j => j.overlap));

            // A comment without the !!!!! marker is shown whole; the dialog opens without units too.
            AddToPack(TestEnvironment.Job(folder, "gamma", 1, 1, c => c.Comment = "plain note"));
            Answer(dialog =>
            {
                info["lblComment"] = Find<Label>("lblComment", dialog).Text;
                PressIn(dialog, "OK");
            });
            Select(2);
            Click("bcCmbInfo");
            Assert.Equal("plain note", info["lblComment"]);
            CmbInfo gamma = Jobs()[2];
            window.Do(() => new CmbInfoDlg(gamma, null, mode => mode).Dispose());
        }

        [Fact]
        public void PrinterTypeAndUnitsChange()
        {
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 3));
            Assert.Equal(new[] { "10.00 in", "10.00 in" }, new[] { Text("xEnvSize"), Text("yEnvSize") });

            // Changing the printer type empties the pack and resizes the envelope shown.
            window.PrinterType("lffs");
            Assert.Empty(Rows());
            Assert.Equal(new[] { "36.00 in", "24.00 in" }, new[] { Text("xEnvSize"), Text("yEnvSize") });
            Size panel = window.Get(() => Find<Panel>("packPanel").ClientSize);
            // The scale fits 36 by 24 inches into the panel less 5 px. A 600 by 400 panel gives
            // min(595 / 36, 395 / 24) = min(16.53, 16.46) = 16.46.
            float scale = (float)Math.Min((panel.Width - 5.0) / 36, (panel.Height - 5.0) / 24);
            Assert.Equal(scale, window.Get(() => Tab.SizingFactor), 3);
            Assert.Equal(scale, window.Get(() => Find<PackingGrid.PackingGridControl>("packingGridControl1").SizingFactor), 3);
            decimal gutter = 0;
            Answer(dialog =>
            {
                // Reads the gutter the lffs type set, then cancels, so nothing changes.
                gutter = Find<NumericUpDown>("ncGutter", dialog).Value;
                PressIn(dialog, "Cancel");
            });
            Click("bcPackOptions");
            Assert.Equal(0.5m, gutter);
            Assert.Equal("Pack options unchanged.", DuluthStatusBar.StatusText);

            window.Do(() => window.Units.SetUnits(this, Telnedex.Units.UnitSystems.Metric));
            // 36 in × 25.4 = 914.40 mm and 24 in × 25.4 = 609.60 mm.
            Assert.Equal(new[] { "914.40 mm", "609.60 mm" }, new[] { Text("xEnvSize"), Text("yEnvSize") });
            AddToPack(TestEnvironment.Job(folder, "metric", 4, 3, c => { c.MachineType = "lffs"; c.PartTip = "T12"; c.SupportTip = "T12"; }));
            // The 12 in³ volume is shown in cm³ at 16.387064 cm³ per in³.
            Assert.Equal((12 * 16.387064).ToString("N2") + " cm³", Text("lbPartVolume"));
        }

        [Fact]
        public void SettingsAndThePriorVersionPrompt()
        {
            string old = TestEnvironment.Job(folder, "old", 1, 1, c => c.BuildVersion = "old build");
            // "Leave out" refuses the earlier-version job, and OK closes the message that follows.
            Answer(dialog => PressIn(dialog, "Leave out"), Button("OK"));
            AddToPack(old);
            Assert.Empty(Rows());
            Assert.Equal("Earlier software version", Dialogs()[0]);
            Assert.Contains("(old build) and was left out", Dialogs()[1]);

            Answer(dialog =>
            {
                // Ticking "don't show again" and pressing Add takes the job in.
                Find<CheckBox>("cbDontShowAgain", dialog).Checked = true;
                PressIn(dialog, "Add");
            });
            AddToPack(old);
            Assert.Single(Rows());
            Assert.Equal("The job was made by an earlier software version.", DuluthStatusBar.StatusText);

            string settings = Path.Combine(folder, "settings.bin");
            // Settings are saved with AutoPrint on, both values are changed, and then the settings
            // are restored.
            window.Do(() =>
            {
                Tab.AutoPrint = true;
                using (var file = File.Create(settings))
                    Tab.SaveSettings(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), file);
                Tab.AutoPrint = false;
                Tab.DontShowPriorVersion = false;
                using (var file = File.OpenRead(settings))
                    Tab.RestoreSettings(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), file);
            });
            Assert.True(window.Get(() => Tab.AutoPrint));
            // Restored settings bring back the choice not to prompt again, so this earlier-version
            // job is added without a new dialog.
            AddToPack(TestEnvironment.Job(folder, "older", 1, 1, c => c.BuildVersion = "old build"));
            Assert.Equal(2, Rows().Count);
            Assert.Equal(3, Dialogs().Count);
            // The window is shared, so AutoPrint is turned off for the tests that follow.
            window.Do(() => Tab.AutoPrint = false);
        }

        [Fact]
        public void DownloadAndScheduleThroughTheButtonPanel()
        {
            PrinterStandIn printer = PrinterStandIn.At(Window.Address);
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 3));
            AddToPack(TestEnvironment.Job(folder, "beta", 2, 2));

            // Download and Schedule belong to the button panel, so they are found from the form,
            // not the tab.
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            Assert.Equal("Pack Pack_alpha sent to the printer.", DuluthStatusBar.StatusText);
            // The printer receives the merged pack under its pack name.
            string received = printer.Files("jobs").Single(f => Path.GetFileName(f) == "Pack_alpha.cmb.gz");
            Assert.Equal(new[] { "alpha.cmb.gz", "beta.cmb.gz" }, CmbFile.Read(received).PackList);

            string scheduled = null;
            // Subscribed only around the click, so the handler does not outlive this test.
            PrinterPackingControl.AddToScheduleHandler schedule = path => scheduled = path;
            window.Do(() => Tab.AddToScheduleEvent += schedule);
            window.Do(() => Find<Button>("bcSchedule", window.Form).PerformClick());
            window.Do(() => Tab.AddToScheduleEvent -= schedule);
            // Schedule gets the merged file's path. Its bytes are the same as those sent to the
            // printer.
            Assert.EndsWith("/pack.cmb.gz", scheduled);
            Assert.Equal(File.ReadAllBytes(received), File.ReadAllBytes(scheduled));

            // Cancel, clicked as the merge begins, stops it: nothing more reaches the printer.
            AddToPack(TestEnvironment.Job(folder, "gamma", 1, 1));
            int sent = printer.Files("jobs").Length;
            window.Do(() =>
            {
                // BeginInvoke queues the Cancel click; it runs once the UI thread pumps messages
                // while the download is merging.
                window.Form.BeginInvoke(new MethodInvoker(() => Find<Button>("bcCancel", window.Form).PerformClick()));
                Find<Button>("bcDownload", window.Form).PerformClick();
            });
            Assert.Equal("Merge canceled.", DuluthStatusBar.StatusText);
            Assert.Equal(sent, printer.Files("jobs").Length);
            // After the cancel, Download is enabled again and no dialog was shown.
            Assert.True(window.Get(() => Find<Button>("bcDownload", window.Form).Enabled));
            Assert.Empty(Dialogs());
        }

        [Fact]
        public void PrintScreenAfterADownload()
        {
            // Print output is looked for under the user's PDF folder. The files already there are
            // recorded so the new one can be found.
            string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "", "PDF");
            string[] before = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf") : new string[0];
            // Auto print on makes a download open the print dialog.
            Options(0.2m, false, false, false, true, true);
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 3));

            string printerName = null;
            Answer(dialog =>
            {
                printerName = All(dialog).OfType<ComboBox>().First().Text;
                PressIn(dialog, "OK");
            });
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            // The pack options dialog is recorded first, then the print dialog, whose printer is
            // read before OK.
            Assert.Equal(new[] { "Pack options", "Print" }, Dialogs());
            Assert.Equal("PDF", printerName);
            string pdf = null;
            // Polls for up to 100 × 200 ms, or 20 s, for the new PDF to appear.
            for (int i = 0; i < 100 && pdf == null; i++)
            {
                Thread.Sleep(200);
                pdf = Directory.Exists(pdfs) ? Directory.GetFiles(pdfs, "*.pdf").Except(before).FirstOrDefault() : null;
            }
            Assert.NotNull(pdf);
            // The file must start with the PDF header.
            Assert.StartsWith("%PDF", File.ReadAllText(pdf).Substring(0, 4));
        }

        [Fact]
        public void SacrificialTowerReachesTheLastLayerWhereThePackChanges()
        {
            // The tower is on but not full height.
            Options(0.2m, true, false, false, true, false);
            AddToPack(TestEnvironment.Job(folder, "tall", 2, 2));
            Assert.Equal(new[] { "tall" }, Rows());
            // With a lower job of 100 layers in the pack, the tower is cut to 100 layers.
            AddToPack(TestEnvironment.Job(folder, "low", 2, 2, c => { c.MaxZ = 1; c.NumLayers = 100; }));
            Assert.StartsWith("sacrifice", Rows()[0]);
            Assert.Equal(100, Jobs()[0].numLayers);
            Assert.Equal(0.01 * 98 + 0.02, Jobs()[0].boundingBox[1, 2], 5);

            // At full height, the tower is rebuilt at 200 layers rather than added a second time.
            Options(0.2m, true, true, false, true, false);
            Assert.Equal(200, Jobs()[0].numLayers);
            Assert.Equal(1, Rows().Count(r => r.StartsWith("sacrifice")));

            // The copy is made of the job selected, not of the tower in front of it.
            Select(1);
            Answer(dialog => PressIn(dialog, "OK"));
            Click("bcCopyModel");
            // The copy's place among the rows is not fixed, so the rows after the tower are sorted
            // before they are compared.
            Assert.Equal(new[] { "tall", "tall", "low" }, Rows().Skip(1).OrderByDescending(r => r));
            Assert.Equal(1, Rows().Count(r => r.StartsWith("sacrifice")));

            // With the tower off, the rows are left in pack order without it.
            Options(0.2m, false, false, false, true, false);
            Assert.Equal(new[] { "tall", "low", "tall" }, Rows());
        }

        [Fact]
        public void RefusalsTheTabExplains()
        {
            // A printer type that does not offer the job's layer height names none of its own.
            window.PrinterType("lffs");
            Answer(Button("OK"));
            // A mercury job with a 0.009 layer height is refused on lffs, and one OK closes the
            // explanation.
            AddToPack(TestEnvironment.Job(folder, "mercury", 1, 1, c => { c.MachineType = "mercury"; c.PartTip = "T12"; c.SupportTip = "T12"; c.SliceHeight = 0.009; }));
            Assert.Empty(Rows());
            Assert.Equal("Could not add the job: The job's layer height does not match." + Environment.NewLine + Environment.NewLine
                + "Job layer height: 0.009 in" + Environment.NewLine, Dialogs().Single());

            // Overlapping jobs are not sent unless the options allow it.
            window.PrinterType("kona");
            AddToPack(TestEnvironment.Job(folder, "alpha", 4, 4));
            // Yes lets the 9 by 9 job in as overlapping. OK closes the refusal the download then
            // shows.
            Answer(Button("Yes"));
            AddToPack(TestEnvironment.Job(folder, "big", 9, 9));
            Answer(Button("OK"));
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            Assert.Equal("Jobs overlap; the pack was not sent.", DuluthStatusBar.StatusText);
            Assert.StartsWith("Overlapping jobs: Some jobs overlap.", Dialogs().Last());

            // While the printer is disconnected, the download is refused with only a status
            // message; the dialog count stays at 3.
            window.Do(() => window.Printer.ModelerState = ModelerState.Disconnected);
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            window.Do(() => window.Printer.ModelerState = ModelerState.Idle);
            Assert.Equal("The printer is not connected; the pack was not sent.", DuluthStatusBar.StatusText);
            Assert.Equal(3, Dialogs().Count);

            // A cancelled Add adds nothing, so a horizontal-class printer's Add stays on.
            window.PrinterType("solo");
            // The file dialog is cancelled, which makes the fourth dialog.
            Answer(Button("Cancel"));
            Click("bcAddModel");
            Assert.Equal(4, Dialogs().Count);
            Assert.True(window.Get(() => Find<Button>("bcAddModel").Enabled));
        }

        [Fact]
        public void NewTipsOnAPrinterRemindOfItsTipWipe()
        {
            // Two downloads with the default tips on the same printer open no dialog.
            AddToPack(TestEnvironment.Job(folder, "first", 2, 2));
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            Click("bcClearPack");
            AddToPack(TestEnvironment.Job(folder, "same", 2, 2));
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            Assert.Empty(Dialogs());

            Click("bcClearPack");
            Answer(Button("OK"));
            // A job with T12 tips, sent to the same printer, brings up the tip-wipe reminder,
            // answered OK.
            AddToPack(TestEnvironment.Job(folder, "newtips", 2, 2, c => { c.PartTip = "T12"; c.SupportTip = "T12"; }));
            window.Do(() => Find<Button>("bcDownload", window.Form).PerformClick());
            Assert.Equal(new[] { "Maintenance: packer now builds with tips T12 T12. Replace its tip wipe assembly." }, Dialogs());
        }

        /// <summary>
        /// Encodes a plain solid-colour bitmap of the given size as PNG bytes, for a job's
        /// thumbnail.
        /// </summary>
        private static byte[] Png(int width, int height)
        {
            using (var image = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(image))
                    g.Clear(Color.SteelBlue);
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
