/*
 * Loads icons for GTK widgets with fallbacks, and maps action-group lookups by type to lookups by
 * name; Initialize only records its first call.
 */
using System;
using Gtk;

namespace Stetic {

	internal class Gui {

		static bool initialized = false;

		internal static void Initialize (Gtk.Widget iconRenderer)
		{
			if (!initialized) {
				initialized = true;
			}
		}
	}
	
	internal class IconLoader 
	{
		public static Gdk.Pixbuf LoadIcon (Gtk.Widget widget, string name, Gtk.IconSize size)
		{
			Gdk.Pixbuf val = widget.RenderIcon (name, size, null);
			if (val != null) return val;
			int w, h;
			// The theme lookup uses the pixel width of the symbolic size.
			Gtk.Icon.SizeLookup (size, out w, out h);
			try {
				return Gtk.IconTheme.Default.LoadIcon (name, w, 0);
			} catch (Exception) {
				// Retries once with the missing-image name; a second failure reaches the else
				// branch, so the recursion stops there.
				if (name != "gtk-missing-image")
					return LoadIcon (widget, "gtk-missing-image", size);
				else {
					// Draws a w-square white tile with a black border and a red X; for w=16 the
					// strokes run (4,4)-(11,11) and (11,4)-(4,11).
					Gdk.Window root = Gdk.Screen.Default.RootWindow;
					int s = w;
					Gdk.Pixmap p = new Gdk.Pixmap (root, s, s);
					Gdk.GC gc = new Gdk.GC (p);
					gc.RgbFgColor = new Gdk.Color (255, 255, 255);
					p.DrawRectangle (gc, true, 0, 0, s, s);
					gc.RgbFgColor = new Gdk.Color (0, 0, 0);
					p.DrawRectangle (gc, false, 0, 0, w - 1, w - 1);
					gc.SetLineAttributes (3, Gdk.LineStyle.Solid, Gdk.CapStyle.Round, Gdk.JoinStyle.Round);
					gc.RgbFgColor = new Gdk.Color (255, 0, 0);
					p.DrawLine (gc, w / 4, w / 4, w - 1 - w / 4, w - 1 - w / 4);
					p.DrawLine (gc, w - 1 - w / 4, w / 4, w / 4, w - 1 - w / 4);
					return Gdk.Pixbuf.FromDrawable (p, p.Colormap, 0, 0, 0, 0, s, s);
				}
			}
		}
	}

	internal class ActionGroups 
	{
		public static Gtk.ActionGroup GetActionGroup (System.Type type)
		{
			// The type's namespace-qualified name is the key.
			return GetActionGroup (type.FullName);
		}

		public static Gtk.ActionGroup GetActionGroup (string name)
		{
			return null;
		}
	}
}
