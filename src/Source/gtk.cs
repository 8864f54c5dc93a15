/*
 * A GTK editor window for C source that keeps the current file's path in sysfiles/filename.txt,
 * which the open, save, new, sample and reset handlers write and the startup, save and compile
 * handlers read. An empty stored path means the buffer has no file yet, so saving then asks for a
 * location. Running writes the buffer to run.c and compiling passes the stored path, and both
 * start an external executable through cmd. Report generation fills an HTML template with the form
 * fields and the encoded code, then renders it to an A4 PDF.
 */
using System;
using Gtk;
using System.IO;
using System.Diagnostics;
using PdfSharp;
using TheArtOfDev;
using TheArtOfDev.HtmlRenderer.Core.Entities;
using TheArtOfDev.HtmlRenderer.PdfSharp;
using TheArtOfDev.HtmlRenderer.Core;
using Gdk;
using Pango;


public partial class MainWindow: Gtk.Window
{
	public MainWindow (): base (Gtk.WindowType.Toplevel)
	{
		Build ();
		Gdk.Color co  = new Gdk.Color ();
		Gdk.Color.Parse ("darkblue", ref co);
		Gdk.Color cf = new Gdk.Color ();
			Gdk.Color cc = new Gdk.Color ();
			Gdk.Color.Parse ("green", ref cc);
		Gdk.Color.Parse ("red", ref cf);

			TextTag boldTag = new TextTag (null);
			textview1.Buffer.TagTable.Add (boldTag);
			toolbar1.ModifyText (Gtk.StateType.Normal, cc);
			boldTag.Weight= Pango.Weight.Bold;

			TextIter ITER = textview1.Buffer.GetIterAtLine (0);
			textview1.Buffer.ApplyTag (boldTag, ITER, textview1.Buffer.GetIterAtLine (0));    

			textview1.ModifyText (Gtk.StateType.Normal, co);
			textview1.ModifyCursor (cf, co);

		// Reading the path file throws if sysfiles/filename.txt is missing, unlike the target
		// file, which falls back to an empty buffer.
		string filenam = File.ReadAllText ("sysfiles/filename.txt");
			// An empty stored path makes File.Exists return false, so a new session starts with an
			// empty editor.
			string filecontent = File.Exists (filenam) ? File.ReadAllText (filenam) : "";
			textview1.Buffer.Text= filecontent;


			this.statusbar1.Push (1, "opened " + filenam);


			// The combo box holds relative paths such as samples/x.c, so showExamples can open
			// ActiveText directly.
			String[] examples = Directory.GetFiles ("samples", "*.c");
			foreach (String exampl in examples) {
				this.combobox2.AppendText (exampl);
			}

			// This date becomes the second value in the PDF template.
			this.entry2.Text = DateTime.Now.ToShortDateString ();


	}
	
	protected void OnDeleteEvent (object sender, DeleteEventArgs a)
	{
		Application.Quit ();
		// Setting RetVal marks the delete event as handled, so GTK skips its default destroy.
		a.RetVal = true;
	}

	protected void startType(object o, Gtk.InsertAtCursorArgs args)
	{

	}
	protected void cursorMove(object o, Gtk.MoveCursorArgs args)
	{

	}

	protected void onQuit (object sender, EventArgs e)
	{
		Application.Quit ();
	}
	protected void onQuitmenubar (object sender, EventArgs e)
	{
		Application.Quit ();
	}

	protected void OnTextview1KeyPressEvent (object o, KeyPressEventArgs args)
	{

	}

	protected void onRunCode (object sender, EventArgs e)/// Runner With Exe
	{

		try {
			// FileMode.Create truncates run.c, so each run sees only the current buffer, whether
			// or not it was saved.
			FileStream fs = new FileStream ("run.c", FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter (fs);
			sw.Write (textview1.Buffer.Text);
			sw.Flush ();
			sw.Close ();
			fs.Close ();
			Process process = new Process ();
			process.StartInfo.CreateNoWindow = true;
			// With cmd /C start the tool opens in its own console and Start returns at once, so
			// the editor is not blocked; errors only reach the console.
			process.StartInfo.Arguments = "/C start sun.exe -run run.c";
			process.StartInfo.FileName = "cmd";
			process.StartInfo.UseShellExecute = false;
			process.Start ();
		} catch (Exception es) {
			Console.WriteLine (es);

		}
	
	}
	protected void onFileOpener (object sender, EventArgs e)///On Clicked Open
	{


		FileChooserDialog FileSearch = new FileChooserDialog ("Choose file to open", this, FileChooserAction.Open, new object[] {
			"Cancel",
			ResponseType.Cancel,
			"Open",
			ResponseType.Accept
		});
		FileSearch.Filter = new FileFilter ();
		FileSearch.Filter.AddPattern ("*.c");
		FileSearch.Filter.AddPattern ("*.cpp");
		FileSearch.Filter.AddPattern ("*.txt");
		FileSearch.Show ();

		int response = FileSearch.Run ();
		// Only Accept loads the file; Cancel or closing the dialog still reaches Destroy below.
		if (response == (int)ResponseType.Accept) {
			string filename = FileSearch.Filename;
			// The path is stored before reading, so later saves and compiles target the opened
			// file.
			File.WriteAllText ("sysfiles/filename.txt", filename);
			string txt = File.ReadAllText (filename);


			textview1.Buffer.Text = txt;

		}
		FileSearch.Destroy ();



	}

	protected void onEverySave (object sender, EventArgs e)///On Clicked Save
	{
		// When the global flag is set, only an error dialog appears and nothing is written.
		if (globals.isSaved) {
			MessageDialog mee = new MessageDialog (this, DialogFlags.Modal, MessageType.Error, ButtonsType.None, "Please save before running it :(");
			mee.Show ();
		} else {
			string path = File.ReadAllText ("sysfiles/filename.txt");
			// No stored path means a new buffer, so the user picks a target; Cancel returns before
			// anything is written or stored.
			if (path == "") {
				FileChooserDialog FileSearch = new FileChooserDialog ("Choose file to save", this, FileChooserAction.Save, new object[] {
					"Cancel",
					ResponseType.Cancel,
					"Save",
					ResponseType.Accept
				});
				FileSearch.DoOverwriteConfirmation = true;
				int response = FileSearch.Run ();
				path = FileSearch.Filename;
				FileSearch.Destroy ();
				if (response != (int)ResponseType.Accept)
					return;
				File.WriteAllText ("sysfiles/filename.txt", path);
			}
			// FileMode.Create replaces any earlier contents of the target file.
			FileStream fs = new FileStream (path, FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter (fs);
			sw.Write (textview1.Buffer.Text);
			sw.Flush ();
			sw.Close ();
			fs.Close ();

			MessageDialog mee = new MessageDialog (this, DialogFlags.Modal, MessageType.Info, ButtonsType.None, "Success ! Your File Is Saved to " + path + " :)");
			mee.Show ();
			this.statusbar1.Push (4, "Saved " + path + "  Successfully !");
		}
	}

	
	protected void onNewCreate (object sender, EventArgs e)
	{
		textview1.Buffer.Text = "";
		File.WriteAllText ("sysfiles/filename.txt", "");
	}

	protected void onCompilerRun (object sender, EventArgs e)
	{
		string path = File.ReadAllText ("sysfiles/filename.txt");
		Process process = new Process ();
		process.StartInfo.CreateNoWindow = true;
		// The path is quoted so paths with spaces reach the tool as one argument.
		process.StartInfo.Arguments = "/C start sun.exe -c \"" + path + "\"";
		process.StartInfo.FileName = "cmd";
		process.StartInfo.UseShellExecute = false;
		process.Start ();

		MessageDialog mee = new MessageDialog (this, DialogFlags.DestroyWithParent, MessageType.Info, ButtonsType.Close, "Successfully compiled :)  you can run it now !");
		mee.Show ();
		this.statusbar1.Push (3, "Compiled " + path + "successfully ");
	}
	protected void OnTextview1ButtonPressEvent (object o, ButtonPressEventArgs arg)
	{

	}
		


	protected void onCNV (object sender, EventArgs e)
	{
		string code = textview1.Buffer.Text;
		// Wraps the buffer as the body of main with a header; for example "x=1;" becomes "...void
		// main() {x=1; \n getch() ; \n} \n".
		string output = "// author : \n//  date and time  : " + (DateTime.Now.ToString () + " \n#include <stdio.h>\nvoid main() {" + code + " \n getch() ; \n} \n");
		textview1.Buffer.Text = output;
	}

	protected void onAbout (object sender, EventArgs e)
	{
		Gtk.AboutDialog ga = new Gtk.AboutDialog ();
		ga.Comments = "Sun CPP is a minimalistic C and CPP Editor aimed to give better Visuality than Turbo CPP";
		ga.ProgramName = "Sun CPP 2017";
		ga.Copyright = "open-source -2017";
		ga.Version = "1.0.0";
		ga.Website = "https://sun-cpp.example";
		ga.Show ();
	}

	protected void onLogGer (object sender, EventArgs e)
	{
		

	}

	protected void showExamples (object sender, EventArgs e)
	{
		// Clearing the stored path makes a later save ask for a location instead of overwriting
		// the sample.
		File.WriteAllText ("sysfiles/filename.txt", "");

		try {
			FileStream fs = new FileStream (this.combobox2.ActiveText, FileMode.Open, FileAccess.Read);
			StreamReader sr = new StreamReader (fs);
			this.textview1.Buffer.Text = sr.ReadToEnd ();
			fs.Close ();
			sr.Close ();
		} catch (Exception io) {
			// On failure the buffer shows the exception text in place of code.
			this.textview1.Buffer.Text = "Please select another sample . We are unable to open that file :( \n\nError:\n\n\n\n  " + io;

		}
	}

	protected void onUndoReseter (object sender, EventArgs e)
	{
		FileStream fs = new FileStream ("sysfiles/intro.c", FileMode.Open, FileAccess.Read);
		StreamReader sr = new StreamReader (fs);
		this.textview1.Buffer.Text = sr.ReadToEnd ();
		fs.Close ();
		sr.Close ();
		// As with samples, the intro text is not tied to a file, so the next save prompts for a
		// path.
		File.WriteAllText ("sysfiles/filename.txt", "");
	}

	protected void onOverwriteActive (object sender, EventArgs e)
	{

		if (indexAction.Active) {
			textview1.Overwrite = true; 
		} else {
			indexAction.Activate ();
			textview1.Overwrite = false;
		}
	}

	protected void onProjectGenerate (object sender, EventArgs e)
	{
	try {
		var templateData = File.ReadAllText ("sysfiles/outline.html");
		string expno = entry1.Text;
		string wdate = entry2.Text;
		string topic = entry3.Text;
		string remark = entry4.Text;

		// Placeholders {0} to {4} take number, date, topic, encoded code and remark; encoding
		// keeps "<stdio.h>" from being read as a tag, and a stray brace in the template makes
		// string.Format throw into the catch below.
		var pdf = PdfGenerator.GeneratePdf (string.Format (templateData, expno,wdate,topic,System.Net.WebUtility.HtmlEncode (textview1.Buffer.Text),remark), PageSize.A4);

		// The output path is fixed, so each run replaces the previous PDF, and a locked file
		// raises the error reported below.
		pdf.Save ("PDF/pdf.pdf");
				MessageDialog mee = new MessageDialog (this, DialogFlags.DestroyWithParent, MessageType.Info, ButtonsType.None, "Pdf file Sucessfully created as /PDF/pdf.pdf");
		mee.Show ();
				statusbar1.Push (6, "Generated pdf pdf.pdf");
			}
			catch (Exception io) {
				MessageDialog me = new MessageDialog (this, DialogFlags.DestroyWithParent, MessageType.Error, ButtonsType.None, "Error Occured . Maybe the destination file is open ");
				me.Show ();
			}
	


	}

}
