/*
 * Exercises the Gtk editor window end to end. The constructor copies the data folders into a fresh
 * temporary folder, makes it the working directory and builds the window, and Dispose destroys the
 * dialogs and main windows still open and deletes the folder. Tests reach private widgets and
 * actions by reflection through Field, and read the editor and status bar through Editor and
 * Status. File choosers are answered by a GLib timeout that Answer sets before the action that
 * opens them. Compiling and running finish outside the call, so WaitFor polls for their files, and
 * generated PDFs are read back with PdfReader and the external pdftotext tool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Gtk;
using PdfSharp.Pdf.IO;
using Xunit;

// Each test builds MainWindow as MainClass.Main does, in a new working folder that holds copies of the program's data files,
// and drives it through the actions, combo and button that the menu, the toolbar and Project Management hold.
public class JobTests : IDisposable
{
	/// <summary>
	/// Runs once for the class, so Gtk is initialised a single time before any test creates a
	/// widget.
	/// </summary>
	static JobTests ()
	{
		Application.Init ();
		// Setting ExitApplication to false keeps an exception thrown in a GLib callback from
		// ending the whole test process.
		GLib.ExceptionManager.UnhandledException += args => args.ExitApplication = false;
	}

	/// <summary>
	/// The GUID makes each test instance's folder unique, so no two tests share data files.
	/// </summary>
	readonly string folder = Path.Combine (Path.GetTempPath (), "side-" + Guid.NewGuid ().ToString ("N"));
	readonly MainWindow window;

	public JobTests ()
	{
		// Only the top-level files of sysfiles and samples are copied from the build output;
		// subfolders are not.
		foreach (string data in new[] { "sysfiles", "samples" }) {
			Directory.CreateDirectory (Path.Combine (folder, data));
			foreach (string file in Directory.GetFiles (Path.Combine (AppDomain.CurrentDomain.BaseDirectory, data)))
				File.Copy (file, Path.Combine (folder, data, Path.GetFileName (file)));
		}
		// GenerateWritesTheReport reads the report from PDF/pdf.pdf inside this folder.
		Directory.CreateDirectory (Path.Combine (folder, "PDF"));
		// The window uses relative paths such as sysfiles/intro.c, so the working directory must
		// be set before the window is built.
		Directory.SetCurrentDirectory (folder);
		window = new MainWindow ();
	}

	public void Dispose ()
	{
		// This also destroys extra MainWindow instances that a test creates, such as the second
		// window in the start test.
		foreach (Gtk.Window open in Gtk.Window.ListToplevels ().Where (w => w is Dialog || w is MainWindow))
			open.Destroy ();
		// The working directory is moved out of the folder before the folder is deleted.
		Directory.SetCurrentDirectory (AppDomain.CurrentDomain.BaseDirectory);
		Directory.Delete (folder, true);
	}

	T Field<T> (string name, MainWindow of = null)
	{
		// The of argument selects another window and defaults to this test's window. A misspelled
		// name makes GetField return null, so the call throws.
		return (T)typeof (MainWindow).GetField (name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue (of ?? window);
	}

	string Editor {
		get { return Field<TextView> ("textview1").Buffer.Text; }
		set { Field<TextView> ("textview1").Buffer.Text = value; }
	}

	string Status {
		get { return Text (Field<Statusbar> ("statusbar1")); }
	}

	static string Text (Widget widget)
	{
		// Walks containers depth-first and joins every label's text; any other widget adds an
		// empty string. This is how the status bar's message is read out of the labels nested
		// inside it.
		return widget is Label ? ((Label)widget).Text : widget is Container ? string.Concat (((Container)widget).Children.Select (Text)) : "";
	}

	static T Shown<T> () where T : Gtk.Window
	{
		// Returns null when no visible window of type T exists.
		return Gtk.Window.ListToplevels ().OfType<T> ().LastOrDefault (w => w.Visible);
	}

	// Picks the file in the chooser that the next action shows, then answers it.
	static void Answer (string chosen, ResponseType answer)
	{
		// Fires every 100 ms while it returns true. On the first tick that sees a chooser, it
		// moves to the folder and sets the name; on a later tick where Filename already equals
		// chosen, it responds and returns false to stop.
		GLib.Timeout.Add (100, () => {
			var chooser = Shown<FileChooserDialog> ();
			if (chooser == null)
				return true;
			if (chooser.Filename != chosen) {
				chooser.SetCurrentFolder (Path.GetDirectoryName (chosen));
				if (chooser.Action == FileChooserAction.Save)
					chooser.CurrentName = Path.GetFileName (chosen);
				else
					chooser.SelectFilename (chosen);
				return true;
			}
			chooser.Respond (answer);
			return false;
		});
	}

	static bool WaitFor (Func<bool> done)
	{
		// Polls up to 100 times at 100 ms, so it gives up after roughly ten seconds. The final
		// check decides the result.
		for (int i = 0; i < 100 && !done (); i++)
			Thread.Sleep (100);
		return done ();
	}

	[Fact]
	public void StartShowsTheNamedFileTheSamplesAndToday ()
	{
		Assert.Equal (File.ReadAllText ("sysfiles/intro.c"), Editor);
		Assert.Equal ("opened sysfiles/intro.c", Status);
		var listed = new List<string> ();
		Field<ComboBox> ("combobox2").Model.Foreach ((model, path, iter) => {
			listed.Add ((string)model.GetValue (iter, 0));
			return false;
		});
		// The first row is a heading, followed by the sample files in the order Directory.GetFiles
		// returns them.
		Assert.Equal (new[] { "Sample C Codes" }.Concat (Directory.GetFiles ("samples", "*.c")), listed);
		Assert.Equal (DateTime.Now.ToShortDateString (), Field<Entry> ("entry2").Text);
		// When filename.txt names a file that does not exist, a newly built window starts with an
		// empty editor.
		File.WriteAllText ("sysfiles/filename.txt", "gone.c");
		Assert.Equal ("", Field<TextView> ("textview1", new MainWindow ()).Buffer.Text);
	}

	[Fact]
	public void NewEmptiesTheEditor ()
	{
		foreach (string action in new[] { "newAction1", "newAction" }) {
			Editor = "int x;";
			Field<Gtk.Action> (action).Activate ();
			Assert.Equal ("", Editor);
		}
	}

	[Fact]
	public void OpenLoadsTheChosenFileAndNamesIt ()
	{
		string chosen = Path.Combine (folder, "chosen.c");
		File.WriteAllText (chosen, "int chosen;");
		foreach (string action in new[] { "openAction1", "openAction" }) {
			foreach (ResponseType answer in new[] { ResponseType.Cancel, ResponseType.Accept }) {
				File.WriteAllText ("sysfiles/filename.txt", "sysfiles/intro.c");
				Editor = "int before;";
				Answer (chosen, answer);
				Field<Gtk.Action> (action).Activate ();
				bool accepted = answer == ResponseType.Accept;
				Assert.Equal (accepted ? "int chosen;" : "int before;", Editor);
				Assert.Equal (accepted ? chosen : "sysfiles/intro.c", File.ReadAllText ("sysfiles/filename.txt"));
			}
		}
	}

	[Fact]
	public void SaveWritesTheEditorToTheNamedFile ()
	{
		foreach (string action in new[] { "saveAction1", "saveAction" }) {
			Editor = "int saved_by_" + action + ";";
			Field<Gtk.Action> (action).Activate ();
			Assert.Equal (Editor, File.ReadAllText ("sysfiles/intro.c"));
			Assert.Equal ("Saved sysfiles/intro.c  Successfully !", Status);
		}
		// After New, Redo or a sample, Save asks for the file and leaves the one named before alone.
		File.WriteAllText ("mine.c", "int mine;");
		string chosen = Path.Combine (folder, "chosen.c");
		foreach (System.Action replace in new System.Action[] { () => Field<Gtk.Action> ("newAction1").Activate (), () => Field<Gtk.Action> ("redoAction1").Activate (), () => Field<ComboBox> ("combobox2").Active = 1 }) {
			foreach (ResponseType answer in new[] { ResponseType.Cancel, ResponseType.Accept }) {
				// Setting Active to -1 first makes setting it to 1 a real change, so selecting the
				// sample fires each time.
				Field<ComboBox> ("combobox2").Active = -1;
				File.WriteAllText ("sysfiles/filename.txt", "mine.c");
				File.Delete (chosen);
				replace ();
				Answer (chosen, answer);
				Field<Gtk.Action> ("saveAction1").Activate ();
				Assert.Equal ("int mine;", File.ReadAllText ("mine.c"));
				Assert.Equal (answer == ResponseType.Accept ? Editor : null, File.Exists (chosen) ? File.ReadAllText (chosen) : null);
			}
		}
		// Accept is the last answer in the loop, so filename.txt ends up naming the chosen file.
		Assert.Equal (chosen, File.ReadAllText ("sysfiles/filename.txt"));
	}

	[Fact]
	public void CompileWritesTheObjectFileOfTheNamedFile ()
	{
		Field<Gtk.Action> ("propertiesAction").Activate ();
		Assert.True (WaitFor (() => File.Exists ("intro.o")));
		// The expected text matches the window's message exactly, including the missing space
		// after the file name.
		Assert.Equal ("Compiled sysfiles/intro.csuccessfully ", Status);
	}

	[Fact]
	public void RunRunsTheEditorsProgram ()
	{
		Editor = "#include <stdio.h>\nint main() { FILE *f = fopen(\"ran.txt\", \"w\"); fputs(\"it ran\", f); return fclose(f); }\n";
		Field<Gtk.Action> ("executeAction1").Activate ();
		Assert.Equal (Editor, File.ReadAllText ("run.c"));
		Assert.True (WaitFor (() => File.Exists ("ran.txt") && File.ReadAllText ("ran.txt") == "it ran"));
	}

	[Fact]
	public void SmartModeWrapsTheCodeInTheSkeleton ()
	{
		Editor = "puts(\"hi\");";
		Field<Gtk.Action> ("convertAction").Activate ();
		Assert.StartsWith ("// author : \n//  date and time  : ", Editor);
		Assert.EndsWith (" \n#include <stdio.h>\nvoid main() {puts(\"hi\"); \n getch() ; \n} \n", Editor);
	}

	[Fact]
	public void RedoReloadsTheIntro ()
	{
		foreach (string action in new[] { "redoAction1", "redoAction" }) {
			Editor = "";
			Field<Gtk.Action> (action).Activate ();
			Assert.Equal (File.ReadAllText ("sysfiles/intro.c"), Editor);
		}
	}

	[Fact]
	public void OverwriteModeTurnsOverwriteOn ()
	{
		Field<Gtk.Action> ("indexAction").Activate ();
		Assert.True (Field<TextView> ("textview1").Overwrite);
	}

	[Fact]
	public void SamplesPutTheChosenSampleInTheEditor ()
	{
		var combo = Field<ComboBox> ("combobox2");
		string[] samples = Directory.GetFiles ("samples", "*.c");
		for (int i = 0; i < samples.Length; i++) {
			combo.Active = i + 1;
			Assert.Equal (File.ReadAllText (samples [i]), Editor);
		}
		// Index 0 is the heading row rather than a file, so loading it fails and the editor shows
		// the error text.
		combo.Active = 0;
		Assert.StartsWith ("Please select another sample . We are unable to open that file :( \n\nError:", Editor);
	}

	[Fact]
	public void AboutNamesSunCpp ()
	{
		Field<Gtk.Action> ("aboutAction").Activate ();
		Assert.Equal ("Sun CPP 2017", Shown<AboutDialog> ().ProgramName);
	}

	[Fact]
	public void QuitEndsTheMainLoop ()
	{
		bool stuck = false;
		// Quit is triggered from inside Application.Run. If the loop has not ended after ten
		// seconds, the guard quits it and sets stuck.
		GLib.Timeout.Add (100, () => {
			Field<Gtk.Action> ("quitAction1").Activate ();
			return false;
		});
		uint guard = GLib.Timeout.Add (10000, () => {
			stuck = true;
			Application.Quit ();
			return false;
		});
		Application.Run ();
		// The guard is removed so it cannot fire during a later test's main loop.
		GLib.Source.Remove (guard);
		Assert.False (stuck);
	}

	void FillAndGenerate ()
	{
		Field<Entry> ("entry1").Text = "7";
		Field<Entry> ("entry3").Text = "To print a greeting";
		Field<Entry> ("entry4").Text = "Checked by hand";
		Editor = "#include <stdio.h>\nint main() {\n    return 0;\n}";
		Field<Button> ("button1").Click ();
	}

	[Fact]
	public void GenerateWritesTheReport ()
	{
		FillAndGenerate ();
		using (var pdf = PdfReader.Open ("PDF/pdf.pdf", PdfDocumentOpenMode.Import))
			Assert.True (pdf.PageCount >= 1);
		// The -layout option keeps leading spaces, so the indented "    return 0;" can be matched.
		// The "-" argument sends the text to standard output.
		var pdftotext = Process.Start (new ProcessStartInfo ("pdftotext", "-layout PDF/pdf.pdf -") { UseShellExecute = false, RedirectStandardOutput = true });
		string text = pdftotext.StandardOutput.ReadToEnd ();
		foreach (string shown in new[] { "7", Field<Entry> ("entry2").Text, "To print a greeting", "#include <stdio.h>", "    return 0;", "Checked by hand" })
			Assert.Contains (shown, text);
		Assert.Equal ("Generated pdf pdf.pdf", Status);
	}

	[Fact]
	public void GenerateWithoutTheTemplateShowsTheError ()
	{
		// With the HTML template gone, Generate must show an error dialog and must not write a
		// PDF.
		File.Delete ("sysfiles/outline.html");
		FillAndGenerate ();
		Assert.Equal (MessageType.Error, Shown<MessageDialog> ().MessageType);
		Assert.False (File.Exists ("PDF/pdf.pdf"));
	}
}
