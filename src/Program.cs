/*
 * Backs a small Windows Forms window that reverses the word order of text typed or loaded into an
 * input box and writes the result to an output box, with menu commands to clear, open, save, exit
 * and show an About box. Static properties read the form, menus, text boxes, button and current
 * filename from AppWindow, so every command works on that one window's state. For each menu item
 * and the reverse button there are five small F# function objects: a subscriber and an
 * unsubscriber for the control's Click event, a factory that turns a curried callback into an
 * EventHandler through a bridge object, and a command that does the work. The reversal is two
 * folds: one builds a reversed F# list, and the other joins that list into text.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Windows.Forms;
using ReverseWords;

public static partial class Program
{
    /// <summary>A form window.</summary>
    public static Form form { get { return AppWindow.MainForm; } }

    /// <summary>Reverses all words in sentence</summary>

    public static string reverseWords(string input)
    {
        // Splits only on single spaces and newlines, so tabs stay inside words and each extra
        // separator yields an empty word: "a  b" gives ["a", "", "b"], and empty input gives one
        // empty string.
        string[] splitted = input.Split(' ', '\n');
        // Cons puts each word in front of the list built so far, so the array ["a","b","c"]
        // becomes the list [c; b; a], reversing the order in one pass.
        FSharpList<string> reversed = SeqModule.Fold<string, FSharpList<string>>(new Program.PrependWordFunction(), FSharpList<string>.Empty, splitted);
        // Appends each word after a space, in list order, so [c; b; a] becomes " c b a" with one
        // leading space. Newlines from the input are not kept, so every word ends up on one line,
        // and empty input yields a single space.
        StringBuilder output = SeqModule.Fold<string, StringBuilder>(new Program.AppendWordFunction(), new StringBuilder(), reversed);
        object result = output;
        if (result != null)
        {
            // StringBuilder does not implement IFormattable, so the plain ToString branch is the
            // one that returns the built text; the invariant-culture path applies only to a
            // formattable result.
            IFormattable formattable = result as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return result.ToString();
        }
        // Falls back to empty text when there is no result object.
        return "";
    }

    /// <summary>
    /// Step function for the first fold. Because it derives from the two-argument optimized
    /// closure, Fold can call Invoke with the accumulator and the word at once instead of going
    /// through a curried chain.
    /// </summary>
    [Serializable]
    internal class PrependWordFunction : OptimizedClosures.FSharpFunc<FSharpList<string>, string, FSharpList<string>>
    {
        internal PrependWordFunction()
        {
        }

        public override FSharpList<string> Invoke(FSharpList<string> acc, string elem)
        {
            // Cons makes a new node whose tail is acc, so the lists built in earlier steps are not
            // changed.
            return FSharpList<string>.Cons(elem, acc);
        }
    }

    /// <summary>
    /// Step function for the second fold. It is two-argument for the same reason as
    /// PrependWordFunction.
    /// </summary>
    [Serializable]
    internal class AppendWordFunction : OptimizedClosures.FSharpFunc<StringBuilder, string, StringBuilder>
    {
        internal AppendWordFunction()
        {
        }
        
        public override StringBuilder Invoke(StringBuilder sb, string elem)
        {
            // AppendFormat returns the same builder, and Fold passes it back as the accumulator
            // for the next word.
            return sb.AppendFormat(" {0}", elem);
        }
    }
    
    /// <summary>A menu item.</summary>
    public static MenuItem mFile { get { return AppWindow.FileMenu; } }

    /// <summary>A menu item.</summary>
    public static MenuItem mHelp { get { return AppWindow.HelpMenu; } }

    /// <summary>A menu item.</summary>
    public static MenuItem miNew { get { return AppWindow.NewMenuItem; } }

    /// <summary>
    /// Adds a delegate to the New item's Click event; NewClickUnsubscriber is its remove
    /// counterpart. Adding the same delegate twice makes it run twice per click.
    /// </summary>
    [Serializable]
    internal class NewClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal NewClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miNew.Click += eventDelegate;
            // F# represents unit as null, so null is the unit result.
            return null;
        }
    }

    /// <summary>
    /// Removes a delegate from New's Click event. Removing one that was never added leaves the
    /// event as it was.
    /// </summary>
    [Serializable]
    internal class NewClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal NewClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miNew.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Holds a curried F# callback (sender, then event args) so that it can be exposed as an
    /// ordinary EventHandler method. Each factory call creates its own bridge.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class NewHandlerBridge
    {
        /// <summary>
        /// The function applied on every click. The attribute only hides it from the debugger's
        /// variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public NewHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            // InvokeFast applies the callback to sender and then to e. When the callback is a
            // two-argument optimized closure it runs in one call; otherwise the first application
            // returns a function, which is then applied to e.
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    /// <summary>
    /// Wraps a callback in an EventHandler whose target is a new NewHandlerBridge, ready to pass to
    /// NewClickSubscriber. Two calls with the same callback give delegates with different targets,
    /// so they don't compare equal; the unsubscriber must get the very delegate that was added.
    /// </summary>
    [Serializable]
    internal class NewHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal NewHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new NewHandlerBridge(callback).Invoke);
        }
    }
    
    /// <summary>
    /// Empties both boxes but leaves filename as it was, so a later save still proposes the last
    /// opened or saved path.
    /// </summary>
    [Serializable]
    internal class ClearTextBoxesCommand : FSharpFunc<EventArgs, Unit>
    {
        internal ClearTextBoxesCommand()
        {
        }
        
        public override Unit Invoke(EventArgs e)
        {
            Program.textBoxInput.Text = "";
            Program.textBoxOutput.Text = "";
            return null;
        }
    }

    /// <summary>A menu item.</summary>
    public static MenuItem miOpen { get { return AppWindow.OpenMenuItem; } }

    /// <summary>
    /// Same add operation as for New, on the Open item.
    /// </summary>
    [Serializable]
    internal class OpenClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal OpenClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miOpen.Click += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal class OpenClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal OpenClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miOpen.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Same bridge shape as NewHandlerBridge, here for the Open item.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class OpenHandlerBridge
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public OpenHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    /// <summary>
    /// Wraps a callback in an EventHandler over a new OpenHandlerBridge. Equality follows the same
    /// rule as for the New factory.
    /// </summary>
    [Serializable]
    internal class OpenHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal OpenHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new OpenHandlerBridge(callback).Invoke);
        }
    }
    
    /// <summary>
    /// Passes the event args on to opOpen. What it does depends on the dialog and filename, not on
    /// the args.
    /// </summary>
    [Serializable]
    internal class OpenFileCommand : FSharpFunc<EventArgs, Unit>
    {
        internal OpenFileCommand()
        {
        }
        
        public override Unit Invoke(EventArgs e)
        {
            Program.opOpen<EventArgs>(e);
            return null;
        }
    }

    /// <summary>
    /// Shows an open dialog that proposes the current filename; on OK the file's text goes into the
    /// input box and its path becomes the filename.
    /// </summary>
    public static void opOpen<a>(a e)
    {
        // A fresh dialog each time, seeded with the current filename so that it proposes the last
        // used path.
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.FileName = Program.filename;
        // On Cancel nothing changes: neither the input text nor the filename.
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // The file is read before the filename is updated, so if ReadAllText throws (missing
            // file, no access) the exception propagates and filename keeps its old value. The
            // output box is not refreshed and keeps the previous reversal until the button is
            // pressed.
            Program.textBoxInput.Text = File.ReadAllText(dialog.FileName);
            Program.filename = dialog.FileName;
        }
    }

    /// <summary>A menu item.</summary>
    public static MenuItem miSave { get { return AppWindow.SaveAsMenuItem; } }

    /// <summary>
    /// Add operation for the Save As item's Click event.
    /// </summary>
    [Serializable]
    internal class SaveClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal SaveClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miSave.Click += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal class SaveClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal SaveClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miSave.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridge for the Save As item, built the same way as the others.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class SaveHandlerBridge
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public SaveHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    [Serializable]
    internal class SaveHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal SaveHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new SaveHandlerBridge(callback).Invoke);
        }
    }
    
    [Serializable]
    internal class SaveFileCommand : FSharpFunc<EventArgs, Unit>
    {
        internal SaveFileCommand()
        {
        }
        
        /// <summary>
        /// Saves the input box's text, not the reversed output, and always shows the dialog, so
        /// every save behaves like Save As.
        /// </summary>
        public override Unit Invoke(EventArgs e)
        {
            // The path comes from the filename property, which reads and writes
            // AppWindow.FileName.
            Program.SaveFile(Program.filename, Program.textBoxInput.Text);
            return null;
        }
    }

    /// <summary>
    /// Shows a save dialog that proposes the given name; on OK the text is written to the chosen
    /// path, which becomes the filename.
    /// </summary>
    public static void SaveFile(string name, string text)
    {
        // Like opOpen, a fresh dialog seeded with the given name; the user may pick another path
        // before confirming.
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.FileName = name;
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            // WriteAllText replaces an existing file. The filename changes only after the write
            // succeeds, so a failed write leaves it as before.
            File.WriteAllText(dialog.FileName, text);
            Program.filename = dialog.FileName;
        }
    }

    /// <summary>A menu item.</summary>
    public static MenuItem miExit { get { return AppWindow.ExitMenuItem; } }

    /// <summary>
    /// Add operation for the Exit item's Click event.
    /// </summary>
    [Serializable]
    internal class ExitClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal ExitClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miExit.Click += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal class ExitClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal ExitClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miExit.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridge for the Exit item.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ExitHandlerBridge
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public ExitHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    [Serializable]
    internal class ExitHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal ExitHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new ExitHandlerBridge(callback).Invoke);
        }
    }
    
    /// <summary>
    /// Closes the form from AppWindow.MainForm, which raises its closing events just like a close
    /// from the title bar.
    /// </summary>
    [Serializable]
    internal class CloseFormCommand : FSharpFunc<EventArgs, Unit>
    {
        internal CloseFormCommand()
        {
        }
        
        public override Unit Invoke(EventArgs e)
        {
            Program.form.Close();
            return null;
        }
    }

    /// <summary>A menu item.</summary>
    public static MenuItem miAbout { get { return AppWindow.AboutMenuItem; } }

    /// <summary>
    /// Add operation for the About item's Click event.
    /// </summary>
    [Serializable]
    internal class AboutClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal AboutClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miAbout.Click += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal class AboutClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal AboutClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.miAbout.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridge for the About item.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class AboutHandlerBridge
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public AboutHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    [Serializable]
    internal class AboutHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal AboutHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new AboutHandlerBridge(callback).Invoke);
        }
    }
    
    /// <summary>
    /// Passes the event args on to opAbout.
    /// </summary>
    [Serializable]
    internal class ShowAboutCommand : FSharpFunc<EventArgs, Unit>
    {
        internal ShowAboutCommand()
        {
        }
        
        public override Unit Invoke(EventArgs e)
        {
            Program.opAbout<EventArgs>(e);
            return null;
        }
    }

    /// <summary>
    /// Shows a message box captioned About that names the program by the window's title.
    /// </summary>
    public static void opAbout<a>(a e)
    {
        // The window's title is the message and "About" is the caption, so changing the form's
        // Text also changes what the box shows.
        MessageBox.Show(Program.form.Text, "About");
    }

    /// <summary>A filename for the notepad.</summary>
    public static string filename
    {
        // Backed by AppWindow.FileName, so setting this property also changes that field.
        get { return AppWindow.FileName; }
        set { AppWindow.FileName = value; }
    }

    /// <summary>A rich text box.</summary>
    public static RichTextBox textBoxInput { get { return AppWindow.InputTextBox; } }

    /// <summary>A rich text box.</summary>
    public static RichTextBox textBoxOutput { get { return AppWindow.OutputTextBox; } }

    /// <summary>A button.</summary>
    public static Button buttonOutput { get { return AppWindow.ReverseButton; } }

    /// <summary>
    /// Add operation for the reverse button's Click event. Its removal is
    /// OutputButtonClickUnsubscriber.
    /// </summary>
    [Serializable]
    internal class OutputButtonClickSubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal OutputButtonClickSubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.buttonOutput.Click += eventDelegate;
            return null;
        }
    }

    [Serializable]
    internal class OutputButtonClickUnsubscriber : FSharpFunc<EventHandler, Unit>
    {
        internal OutputButtonClickUnsubscriber()
        {
        }
        
        public override Unit Invoke(EventHandler eventDelegate)
        {
            Program.buttonOutput.Click -= eventDelegate;
            return null;
        }
    }

    /// <summary>
    /// Bridge for the reverse button, with the same curried call as the menu bridges.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class ButtonHandlerBridge
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

        public ButtonHandlerBridge(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            this.callback = callback;
        }

        internal void Invoke(object sender, EventArgs e)
        {
            FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
        }
    }
    
    [Serializable]
    internal class ButtonHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler>
    {
        internal ButtonHandlerFactory()
        {
        }
        
        public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback)
        {
            return new EventHandler(new ButtonHandlerBridge(callback).Invoke);
        }
    }
    
    /// <summary>
    /// Replaces the output box with the reversed input. For example, "hello world" becomes " world
    /// hello", leading space included, and the input box is left unchanged.
    /// </summary>
    [Serializable]
    internal class ReverseWordsCommand : FSharpFunc<EventArgs, Unit>
    {
        internal ReverseWordsCommand()
        {
        }
        
        public override Unit Invoke(EventArgs e)
        {
            // Each click recomputes the result from the current input, so repeated clicks give the
            // same output rather than reversing it back.
            Program.textBoxOutput.Text = Program.reverseWords(Program.textBoxInput.Text);
            return null;
        }
    }
}
