/*
 * Tests for a Windows Forms program that run its entry point on a second thread and act on the
 * window only through Invoke or BeginInvoke onto that thread. The constructor waits until the
 * window's message loop runs, and Dispose closes the window and joins the thread. A command that
 * opens a modal box is started with BeginInvoke so the test thread stays free. ShowModal then
 * polls the open forms for the box, Press clicks one of its buttons, and EndInvoke waits for the
 * command to return. The pending command is kept in a field so Dispose can cancel a box that a
 * failed test left open.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The window's state is static, so the tests run one at a time, each on a newly started program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProgramTests : IDisposable
{
    /// <summary>
    /// Thread that runs the program's entry point; Dispose joins it, and the exit test expects it
    /// to end within ten seconds.
    /// </summary>
    readonly Thread window;
    /// <summary>
    /// Pending command started by ShowModal, null until a test opens a modal box; Press and Dispose
    /// end it with EndInvoke.
    /// </summary>
    IAsyncResult command;

    /// <summary>Starts the program's entry point on an STA thread and waits for its message loop.</summary>
    public ProgramTests()
    {
        // Kept so the loop waits for the form this run creates, not the one left by the previous
        // test.
        Form previous = Program.form;
        window = new Thread(() => typeof(Program).Assembly.EntryPoint.Invoke(null, null));
        // The apartment state must be set before Start, and Windows Forms windows and the file
        // dialogs need STA.
        window.SetApartmentState(ApartmentState.STA);
        window.Start();
        // Showing the window already pumps messages, so only the message loop of Application.Run
        // tells that the window is built; a window that never reaches it fails instead of hanging.
        bool running = false;
        // If the thread dies, for example because the entry point throws, the loop ends with
        // running still false and the assert fails.
        while (!running && window.IsAlive)
        {
            Thread.Sleep(20);
            if (Program.form != previous && Program.form.IsHandleCreated)
            {
                // Application.MessageLoop answers for the calling thread, so it is read on the
                // window thread; BeginInvoke with polling keeps a dead thread from blocking the
                // test.
                IAsyncResult check = Program.form.BeginInvoke((Action)(() => running = Application.MessageLoop));
                while (!check.IsCompleted && window.IsAlive)
                {
                    Thread.Sleep(20);
                }
            }
        }
        Assert.True(running, "The window's message loop did not start.");
    }

    public void Dispose()
    {
        // A failed test may leave a modal box open: end it before the window is closed.
        if (command != null && !command.IsCompleted)
        {
            // Setting DialogResult on the last open form closes the box, so the pending command
            // can return and EndInvoke does not wait forever.
            OnWindow(() => Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.Cancel);
            Program.form.EndInvoke(command);
        }
        // After File Exit the form is already disposed and cannot be invoked on, so Close is
        // skipped.
        if (!Program.form.IsDisposed)
        {
            OnWindow(Program.form.Close);
        }
        // Waits for the entry point to return, so the next test starts with no window left
        // running.
        window.Join();
    }

    static void OnWindow(Action action)
    {
        // Invoke blocks until the action has run on the window thread, so each test step sees the
        // effects of the one before.
        Program.form.Invoke(action);
    }

    /// <summary>Clicks a menu item whose command shows a modal box, and returns that box.</summary>
    Form ShowModal(MenuItem item)
    {
        // The modal box runs its own message loop on the window thread, which still serves the
        // Invoke calls made while polling.
        command = Program.form.BeginInvoke((Action)(() => item.PerformClick()));
        Form box = null;
        while (box == null)
        {
            Thread.Sleep(50);
            OnWindow(() => box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Program.form));
        }
        return box;
    }

    /// <summary>Presses a button of a modal box and waits until the command behind it has returned.</summary>
    void Press(Form box, string button)
    {
        OnWindow(() => box.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick());
        // Returns only after the click handler has finished, so the file or text it changed is in
        // place for the asserts.
        Program.form.EndInvoke(command);
    }

    static ComboBox FileNameBox(Form dialog)
    {
        // The exact type check skips controls of types derived from ComboBox.
        return dialog.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
    }

    static string Text(Control control)
    {
        string text = null;
        OnWindow(() => text = control.Text);
        return text;
    }

    [Fact]
    public void StartShowsTheWindowWithItsMenusBoxesAndButton()
    {
        Assert.Equal("Sam Example - F# - Reverse Words", Text(Program.form));
        Assert.Equal(new[] { "&File", "&Help" }, Program.form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        Assert.Equal(new[] { "&New", "&Open", "&Save As...", "&Exit" }, Program.mFile.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        Assert.Equal(new[] { "&About" }, Program.mHelp.MenuItems.Cast<MenuItem>().Select(m => m.Text));
        Assert.Equal(new Control[] { Program.textBoxInput, Program.textBoxOutput, Program.buttonOutput }, Program.form.Controls.Cast<Control>());
        Assert.Equal("Hello World", Text(Program.textBoxInput));
        Assert.True(Program.textBoxOutput.ReadOnly);
        Assert.Equal("Reverse Words", Text(Program.buttonOutput));
    }

    [Fact]
    public void ReverseWordsButtonReplacesTheOutputWithTheInputsWordsReversed()
    {
        OnWindow(() => Program.textBoxOutput.Text = "old");
        OnWindow(Program.buttonOutput.PerformClick);
        // The words of "Hello World" come back last first, each with a space in front, and the old
        // text is replaced rather than appended to.
        Assert.Equal(" World Hello", Text(Program.textBoxOutput));
    }

    [Fact]
    public void ReverseWordsSplitsOnlyOnSpacesAndLineFeedsAndKeepsEmptyWords()
    {
        // A tab stays inside a word: the input splits into "b\ta" and "c".
        Assert.Equal(" c b\ta", Program.reverseWords("b\ta c"));
        // Splitting at the line feed leaves the carriage return on "a".
        Assert.Equal(" b a\r", Program.reverseWords("a\r\nb"));
        Assert.Equal(" b  a", Program.reverseWords("a  b"));
        // Empty input is one empty word, so the result is a single space.
        Assert.Equal(" ", Program.reverseWords(""));
    }

    [Fact]
    public void FileNewEmptiesBothBoxes()
    {
        OnWindow(Program.buttonOutput.PerformClick);
        OnWindow(() => Program.miNew.PerformClick());
        Assert.Equal("", Text(Program.textBoxInput));
        Assert.Equal("", Text(Program.textBoxOutput));
    }

    [Fact]
    public void FileExitClosesTheWindowAndMainReturns()
    {
        OnWindow(() => Program.miExit.PerformClick());
        Assert.True(window.Join(10000));
    }

    [Fact]
    public void FileOpenPutsTheChosenFilesTextInTheInputBoxAndProposesItNextTime()
    {
        // GetTempFileName creates an empty file, which is then filled.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "first line\nsecond line");
        Form dialog = ShowModal(Program.miOpen);
        Assert.Equal("*.txt", Text(FileNameBox(dialog)));
        OnWindow(() => FileNameBox(dialog).Text = path);
        Press(dialog, "Open");
        Assert.Equal("first line\nsecond line", Text(Program.textBoxInput));
        dialog = ShowModal(Program.miOpen);
        // The second open proposes only the file name of the file chosen before.
        Assert.Equal(Path.GetFileName(path), Text(FileNameBox(dialog)));
        Press(dialog, "Cancel");
        File.Delete(path);
    }

    [Fact]
    public void FileOpenCancelledLeavesTheInputBox()
    {
        Press(ShowModal(Program.miOpen), "Cancel");
        Assert.Equal("Hello World", Text(Program.textBoxInput));
    }

    [Fact]
    public void FileSaveAsWritesTheInputBoxToTheChosenFile()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        OnWindow(() => Program.textBoxInput.Text = "saved\ntext");
        // The reverse button is clicked first to show that the input box is what gets saved, not
        // the output.
        OnWindow(Program.buttonOutput.PerformClick);
        Form dialog = ShowModal(Program.miSave);
        Assert.Equal("*.txt", Text(FileNameBox(dialog)));
        OnWindow(() => FileNameBox(dialog).Text = path);
        Press(dialog, "Save");
        Assert.Equal("saved\ntext", File.ReadAllText(path));
        File.Delete(path);
    }

    [Fact]
    public void FileSaveAsCancelledWritesNothing()
    {
        // A new GUID gives a name that cannot already exist, so the Exists check below can only
        // see a file written by the command.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        Form dialog = ShowModal(Program.miSave);
        OnWindow(() => FileNameBox(dialog).Text = path);
        Press(dialog, "Cancel");
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void HelpAboutShowsABoxCaptionedAboutAndReturnsToTheWindow()
    {
        Form box = ShowModal(Program.miAbout);
        Assert.Equal("About", Text(box));
        Press(box, "OK");
        Assert.True(Program.form.Visible);
    }
}
