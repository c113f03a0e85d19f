using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FTM.Data;
using FTM.Shared.Controls;
using Microsoft.Practices.CompositeUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTM.Tests.Jobs
{
    /// <summary>
    /// The program as its start runs it (<see cref="MainForm"/> on an opened tree), on a copy of the
    /// sample tree, driven as a user drives it: menus, buttons, keys, and answers to its dialogs.
    /// </summary>
    public sealed class App : IDisposable
    {
        private readonly Queue<Action<Form>> _answers = new Queue<Action<Form>>();
        /// <summary>
        /// A Windows Forms timer ticks only while messages are pumped: in Pump, WaitFor or a modal
        /// loop.
        /// </summary>
        private readonly System.Windows.Forms.Timer _answerTimer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly SynchronizationContext _previousContext;
        /// <summary>
        /// Windows with an answer already posted, so a tick during that answer does not give the
        /// same window the next one.
        /// </summary>
        private readonly HashSet<Form> _answering = new HashSet<Form>();
        /// <summary>
        /// The first failure from an answer. Run rethrows it after the test with its original
        /// stack.
        /// </summary>
        private System.Runtime.ExceptionServices.ExceptionDispatchInfo _answerFailure;

        /// <summary>Starts the program on a copy of the sample tree, changed by <paramref name="edit"/> if given.</summary>
        public App(Func<string, string> edit = null)
        {
            // As under Application.Run: continuations "on the current synchronization context" run on this (UI) thread.
            _previousContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ftm-app-" + Guid.NewGuid().ToString("N") + ".xml");
            string xml = File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.ftm.xml"));
            File.WriteAllText(Path, edit == null ? xml : edit(xml));
            Data = FtmDatabase.Open(Path);
            Form = new MainForm(Data);
            Form.Show();
            _answerTimer.Tick += AnswerTick;
            _answerTimer.Start();
            // Lets the main window finish showing and loading before the test acts.
            Pump();
        }

        /// <summary>Starts the program on the UI thread, runs the test in it, and closes it.</summary>
        public static void Run(Action<App> test, Func<string, string> edit = null) => Ui.Run(() =>
        {
            using (var app = new App(edit))
            {
                test(app);
                // Rethrown here so an unexpected window fails the test even when the test's own
                // asserts passed.
                app._answerFailure?.Throw();
            }
        });

        public string Path { get; }

        public FtmDatabase Data { get; }

        public MainForm Form { get; }

        public WorkItem Root => Form.RootWorkItem;

        /// <summary>Opens the Sources workspace from the toolbar and waits for its lists.</summary>
        public void OpenSources()
        {
            // MenuStrip derives from ToolStrip, so excluding it picks the toolbar.
            Form.Controls.OfType<ToolStrip>().First(s => !(s is MenuStrip)).Items.Cast<ToolStripItem>().First(i => i.Text == "Sources").PerformClick();
            Pump(800);
        }

        /// <summary>The groups list (left pane).</summary>
        public ColorCodingListView Groups => Find<ColorCodingListView>("lstSource");

        /// <summary>The citations list (center pane).</summary>
        public SourceListView Citations => Find<SourceListView>("lstSources");

        /// <summary>The ids of the citations listed, in list order.</summary>
        public int[] CitationIds => Enumerable.Range(0, Citations.VirtualListSize).Select(i => (int)Citations.GetCitationBySortedIndex(i).ID).ToArray();

        /// <summary>Picks a group kind in the sort combo and waits for its rows.</summary>
        public void SortGroups(string kind, int rows)
        {
            ComboBox sort = Find<ComboBox>("cbxSort");
            sort.SelectedIndex = sort.Items.IndexOf(kind);
            // Waits for the combo to be enabled again as well as for the row count, so the next
            // step does not act mid-load.
            WaitFor(() => Groups.VirtualListSize == rows && sort.Enabled, rows + " rows of " + kind);
        }

        /// <summary>Selects a row of the groups list and waits for its citations.</summary>
        public void SelectGroup(int index, params int[] citationIds)
        {
            // A click on the row already selected changes nothing (and fires no selection change).
            if (Groups.SelectedIndices.Count != 1 || Groups.SelectedIndices[0] != index)
            {
                Groups.SelectedIndices.Clear();
                Groups.Items[index].Selected = true;
                Groups.Items[index].Focused = true;
            }
            // Compared sorted because the list shows citations in reference-note order, not id
            // order.
            WaitFor(() => CitationIds.OrderBy(i => i).SequenceEqual(citationIds), "the citations " + string.Join(", ", citationIds));
        }

        /// <summary>Clicks a menu item of the main menu found by its Name or text.</summary>
        public void ClickMenu(string nameOrText)
        {
            ToolStripMenuItem item = MenuItem(nameOrText);
            // Fails here on a disabled or hidden item rather than letting a click that does
            // nothing pass.
            Assert.True(item.Enabled && item.Available, nameOrText + " is not available");
            item.PerformClick();
            Pump();
        }

        /// <summary>A menu item of the main menu found by its Name or text.</summary>
        public ToolStripMenuItem MenuItem(string nameOrText) =>
            MenuItems(Form.MainMenuStrip.Items).First(i => i.Name == nameOrText || i.Text.Replace("&", "") == nameOrText);

        /// <summary>The first control of that type and Name in the main window, or in the view of that Name.</summary>
        public T Find<T>(string name, string view = null) where T : Control =>
            All(view == null ? Form : Find<Control>(view)).OfType<T>().First(c => c.Name == name);

        /// <summary>Enters a field, replaces its text and leaves it, as a user does.</summary>
        public void Edit(Control field, string text)
        {
            field.Focus();
            // Lets the focus change be handled before the text changes.
            Pump(50);
            field.Text = text;
            // Moving focus away makes the field's leave handling save it. This needs the edit
            // pane, where comboBoxMaster lives.
            Find<ComboBox>("comboBoxMaster").Focus();
            Pump();
        }

        /// <summary>Raises a control's protected On… event method as the user's action would.</summary>
        public void Raise(Control control, string onEvent, EventArgs args = null)
        {
            args = args ?? EventArgs.Empty;
            // The method is looked up by the exact runtime type of args. A method with another
            // parameter type is not found and the invoke then fails.
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
            Pump();
        }

        /// <summary>Selects the citation at that place in the citations list and waits for the edit pane to show it.</summary>
        public void SelectCitation(int index)
        {
            Citations.SelectedIndices.Clear();
            Citations.SelectedIndices.Add(index);
            Citations.FocusedItem = Citations.Items[index];
            WaitFor(() => Root.State["SelectedCitation"] == Citations.GetCitationBySortedIndex(index), "citation " + index + " selected");
        }

        /// <summary>The citation as saved in the tree file.</summary>
        public TaldaTor.Shared.Interfaces.ICitation Saved(int citationId) => Reload().Citations.Get(new TaldaTor.Shared.Interfaces.SourceID(citationId));

        /// <summary>Types into a text box as the keyboard does: a key down, then the character.</summary>
        public void Type(Control control, string text)
        {
            control.Focus();
            MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in text)
            {
                // The key code is the upper-cased character, which maps to Keys only for letters
                // and digits. Text is appended after the key down, one character at a time.
                keyDown.Invoke(control, new object[] { new KeyEventArgs((Keys)char.ToUpperInvariant(c)) });
                control.Text += c;
            }
            Pump(700);
        }

        /// <summary>Answers the next modal window (a dialog or message box) with <paramref name="answer"/>.</summary>
        public void Answer(Action<Form> answer) => _answers.Enqueue(answer);

        /// <summary>Answers the next modal window by clicking the button with that text.</summary>
        public void AnswerWith(string buttonText) => Answer(f => Click(f, buttonText));

        /// <summary>Clicks the button with that text (without '&amp;') in a window.</summary>
        public static void Click(Control window, string buttonText) =>
            All(window).OfType<Button>().First(b => b.Text.Replace("&", "") == buttonText).PerformClick();

        /// <summary>Runs the message loop for a while (background work reports through it).</summary>
        public void Pump(int milliseconds = 300)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs the message loop until the condition holds; fails after a few seconds.</summary>
        public void WaitFor(Func<bool> condition, string what)
        {
            // The condition is checked once more after the loop, so a change on the last pass
            // still passes.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(condition(), "Timed out waiting for " + what);
        }

        /// <summary>The tree file as saved; the program's tree stays the current one.</summary>
        public FtmDatabase Reload()
        {
            FtmDatabase saved = FtmDatabase.Open(Path);
            // Opening the file made it the current tree. Putting the program's own database back
            // in the private static keeps the running app on its tree.
            typeof(FtmDatabase).GetField("_current", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Data);
            return saved;
        }

        /// <summary>
        /// Depth first, each parent before its children.
        /// </summary>
        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static IEnumerable<ToolStripMenuItem> MenuItems(ToolStripItemCollection items) =>
            items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(MenuItems(i.DropDownItems)));

        private void AnswerTick(object sender, EventArgs e)
        {
            // The topmost unanswered modal window. If no answer is queued it stays open, and the
            // test blocks until it times out.
            Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Form && f.Visible && f.Modal && !_answering.Contains(f));
            if (modal != null && _answers.Count > 0)
            {
                // Answered from the message queue, not in this tick, so the timer ticks on for windows the answer opens.
                Action<Form> answer = _answers.Dequeue();
                _answering.Add(modal);
                modal.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        answer(modal);
                    }
                    catch (Exception ex)
                    {
                        // A window the test did not expect: close it so the program goes on, and fail the test.
                        _answerFailure = _answerFailure ?? System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex);
                        modal.Close();
                    }
                    finally
                    {
                        _answering.Remove(modal);
                    }
                }));
            }
        }

        public void Dispose()
        {
            // The timer goes first so nothing is answered while the program closes.
            _answerTimer.Dispose();
            Form.Close();
            Form.Dispose();
            FtmDatabase.Current?.Close();
            File.Delete(Path);
            // Restores the context this thread had before the constructor replaced it.
            SynchronizationContext.SetSynchronizationContext(_previousContext);
        }
    }
}
