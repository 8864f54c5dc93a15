// Stand-in for the NuGet package HtmlRenderer.PdfSharp (TheArtOfDev.HtmlRenderer), which no registry here serves.
// It keeps only what Sun C++ calls, PdfGenerator.GeneratePdf (html, pageSize): the HTML's text in order, tags
// dropped, on pages of the size asked for. PDFsharp writes the PDF itself.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using TheArtOfDev.HtmlRenderer.Core;

namespace TheArtOfDev.HtmlRenderer.Core.Entities
{
	internal static class LineTags
	{
		// The tags that begin a new line of text.
		internal static readonly string[] Names = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "br", "pre" };
	}
}

namespace TheArtOfDev.HtmlRenderer.Core
{
	using Entities;

	internal static class HtmlText
	{
		// The lines of text that the HTML shows: inside pre each newline begins a line and spaces are kept.
		internal static List<string> Lines (string html)
		{
			var lines = new List<string> ();
			var line = new StringBuilder ();
			bool pre = false, space = false;
			void Flush ()
			{
				lines.Add (line.ToString ());
				line.Clear ();
				space = false;
			}
			int i = 0;
			while (i < html.Length) {
				if (html [i] == '<') {
					int end = html.IndexOf ('>', i);
					if (end < 0)
						end = html.Length - 1;
					string tag = html.Substring (i + 1, end - i - 1).Trim ().ToLowerInvariant ();
					string name = new string (tag.TrimStart ('/').TakeWhile (char.IsLetterOrDigit).ToArray ());
					if (name == "pre")
						pre = !tag.StartsWith ("/");
					if (LineTags.Names.Contains (name) && (line.Length > 0 || name == "br"))
						Flush ();
					i = end + 1;
					continue;
				}
				int next = html.IndexOf ('<', i);
				if (next < 0)
					next = html.Length;
				string text = WebUtility.HtmlDecode (html.Substring (i, next - i)).Replace ("\r", "");
				i = next;
				foreach (char c in text) {
					if (pre && c == '\n')
						Flush ();
					else if (!pre && " \t\n".IndexOf (c) >= 0)
						space = line.Length > 0;
					else {
						if (space)
							line.Append (' ');
						space = false;
						line.Append (c == '\t' ? "    " : c == '\u00A0' ? " " : c.ToString ());
					}
				}
			}
			if (line.Length > 0)
				Flush ();
			return lines;
		}
	}
}

namespace TheArtOfDev.HtmlRenderer.PdfSharp
{
	public static class PdfGenerator
	{
		const double Margin = 50;

		/// <summary>
		/// The real GeneratePdf lays the HTML out with its CSS, tables and images. This stub draws
		/// every line in 10-point Courier New, wrapped at spaces within fixed margins.
		/// </summary>
		public static PdfDocument GeneratePdf (string html, PageSize pageSize)
		{
			if (GlobalFontSettings.FontResolver == null)
				GlobalFontSettings.FontResolver = new global::PdfSharp.Snippets.Font.FailsafeFontResolver ();
			var document = new PdfDocument ();
			var font = new XFont ("Courier New", 10);
			double height = font.GetHeight () * 1.2;
			PdfPage page = null;
			XGraphics gfx = null;
			double y = 0;
			foreach (string text in HtmlText.Lines (html)) {
				string rest = text;
				do {
					if (page == null || y + height > page.Height.Point - Margin) {
						gfx?.Dispose ();
						page = document.AddPage ();
						page.Size = pageSize;
						gfx = XGraphics.FromPdfPage (page);
						y = Margin;
					}
					double width = page.Width.Point - 2 * Margin;
					int n = rest.Length;
					while (n > 1 && gfx.MeasureString (rest.Substring (0, n), font).Width > width)
						n--;
					if (n < rest.Length && rest.LastIndexOf (' ', n - 1) > 0)
						n = rest.LastIndexOf (' ', n - 1) + 1;
					gfx.DrawString (rest.Substring (0, n), font, XBrushes.Black, Margin, y + font.GetHeight ());
					rest = rest.Substring (n);
					y += height;
				} while (rest.Length > 0);
			}
			gfx?.Dispose ();
			return document;
		}
	}
}
