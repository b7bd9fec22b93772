/*
 * Builds a Windows Forms window with File and Help menus, an editable input box, a read-only
 * output box and a button, then links each menu item's and the button's click to a command object
 * and runs the message loop. Every control is created and configured before any click is wired.
 * The wiring finishes before `Application.Run` blocks, so handlers are attached when the user
 * first interacts with the window.
 */
namespace ReverseWords
{
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core.CompilerServices;
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    internal static class AppWindow
    {
        /// <summary>
        /// Static fields are hidden from debugger variable windows and are shared state, assigned
        /// once in `Main`.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Form MainForm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem FileMenu;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem HelpMenu;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem NewMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem OpenMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem SaveAsMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem ExitMenuItem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static MenuItem AboutMenuItem;
        /// <summary>
        /// Starts as the pattern `*.txt` rather than a concrete path.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static string FileName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static RichTextBox InputTextBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static RichTextBox OutputTextBox;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static Button ReverseButton;

        /// <summary>
        /// Windows Forms requires a single-threaded apartment for features such as file dialogs and
        /// the clipboard.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            MainForm = new Form();
            Program.form.Width = 400;
            Program.form.Height = 300;
            Program.form.Visible = true;
            Program.form.Text = "Sam Example - F# - Reverse Words";
            // A `MainMenu` is attached before the top-level items are added;
            // `MenuItems.Add(string)` returns the new `MenuItem` that is stored here.
            Program.form.Menu = new MainMenu();
            FileMenu = Program.form.Menu.MenuItems.Add("&File");
            HelpMenu = Program.form.Menu.MenuItems.Add("&Help");
            NewMenuItem = new MenuItem("&New");
            OpenMenuItem = new MenuItem("&Open");
            SaveAsMenuItem = new MenuItem("&Save As...");
            ExitMenuItem = new MenuItem("&Exit");
            AboutMenuItem = new MenuItem("&About");
            // Items appear in the order added: New, Open, Save As, Exit.
            Program.mFile.MenuItems.Add(Program.miNew);
            Program.mFile.MenuItems.Add(Program.miOpen);
            Program.mFile.MenuItems.Add(Program.miSave);
            Program.mFile.MenuItems.Add(Program.miExit);
            Program.mHelp.MenuItems.Add(Program.miAbout);
            FileName = "*.txt";
            InputTextBox = new RichTextBox();
            // The input box docks to the top and starts with sample text, so a click of the button
            // has something to work on.
            Program.textBoxInput.Dock = DockStyle.Top;
            Program.textBoxInput.Text = "Hello World";
            Program.form.Controls.Add(Program.textBoxInput);
            OutputTextBox = new RichTextBox();
            Program.textBoxOutput.Dock = DockStyle.Bottom;
            Program.textBoxOutput.Text = "";
            // The output box is read-only so only the input box takes typing.
            Program.textBoxOutput.ReadOnly = true;
            Program.form.Controls.Add(Program.textBoxOutput);
            ReverseButton = new Button();
            Program.buttonOutput.Text = "Reverse Words";
            Program.buttonOutput.Dock = DockStyle.Right;
            Program.form.Controls.Add(Program.buttonOutput);
            // `CreateEvent` builds an event from an add-handler object, a remove-handler object
            // and a factory that wraps a callback as an `EventHandler`. `AddToObservable`
            // subscribes the command, so each click passes its `EventArgs` to that command.
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.NewClickSubscriber(), new Program.NewClickUnsubscriber(), new Program.NewHandlerFactory()),
                new Program.ClearTextBoxesCommand());
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.OpenClickSubscriber(), new Program.OpenClickUnsubscriber(), new Program.OpenHandlerFactory()),
                new Program.OpenFileCommand());
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.SaveClickSubscriber(), new Program.SaveClickUnsubscriber(), new Program.SaveHandlerFactory()),
                new Program.SaveFileCommand());
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.ExitClickSubscriber(), new Program.ExitClickUnsubscriber(), new Program.ExitHandlerFactory()),
                new Program.CloseFormCommand());
            // The About item is wired like the File items but to its own command.
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.AboutClickSubscriber(), new Program.AboutClickUnsubscriber(), new Program.AboutHandlerFactory()),
                new Program.ShowAboutCommand());
            // The button click runs the reverse command, the one step that produces output text.
            CommonExtensions.AddToObservable<EventArgs>(
                RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new Program.OutputButtonClickSubscriber(), new Program.OutputButtonClickUnsubscriber(), new Program.ButtonHandlerFactory()),
                new Program.ReverseWordsCommand());
            // Shows the form and blocks in the message loop until the form closes; `Main` returns
            // only then.
            Application.Run(Program.form);
        }
    }
}
