/*
 * Initializes GTK, shows the main window with a light sky blue background in its active state,
 * then runs the event loop until it quits.
 */
using Gtk;
namespace SIde
{
    class MainClass
    {
        public static void Main(string[] args)
        {
            Application.Init();
            MainWindow win = new MainWindow();
            Gdk.Color color = new Gdk.Color();
            Gdk.Color.Parse("lightskyblue", ref color);
            win.ModifyBg(StateType.Active, color);
            win.Show();
            Application.Run();
        }
    }
}
