/*
 * Splash window that sizes itself to the primary screen's width and system DPI, and that can close
 * itself after a delay.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace RalveZa.UI.Views
{
    /// <summary>
    /// Interaction logic for SplashView.xaml
    /// </summary>
    public partial class SplashView : Window
    {
        public SplashView()
        {
            InitializeComponent();
            int pcheight = Screen.PrimaryScreen.Bounds.Height;
            int pcwidth = Screen.PrimaryScreen.Bounds.Width;
            // The system DPI values are read by reflection from non-public static SystemParameters
            // properties.
            PropertyInfo mInfoX = typeof(SystemParameters).GetProperty(
                           "DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            PropertyInfo mInfoY = typeof(SystemParameters).GetProperty(
                         "Dpi", BindingFlags.NonPublic | BindingFlags.Static);
            int sysDpiX = (int)mInfoX.GetValue(null, null);
            int sysDpiY = (int)mInfoY.GetValue(null, null);
            var window = (Window)FindName("splash");
            var viewbox = (Viewbox)FindName("splashViewbox");
            if (null != window)
            {
                // Width is 800 units per 1920 screen pixels, divided by the DPI scale. For
                // example, a 3840-pixel screen at 192 DPI gives 800 / (1920 * 2) * 3840 = 800.
                window.Width = (800f / (1920 * ((float)sysDpiX / 96.0))) * pcwidth;
                // Height keeps the 800:480 aspect ratio, so a width of 800 gives a height of 480.
                window.Height = (480 * window.Width) / 800;
            }
            if (null != viewbox)
            {
                viewbox.Width = this.splash.Width;
                viewbox.Height = this.splash.Height;
            }
        }

        /// <summary>
        /// This delayed the close by even though initiated by an external call
        /// </summary>
        /// <param name="fadeoutTimeout"></param>
        public async void Close(TimeSpan fadeoutTimeout)
        {
            // When this is started on the UI thread, the continuation resumes there, so the
            // parameterless Close runs on the window's thread; the caller gets control back
            // immediately.
            await Task.Delay(fadeoutTimeout);
            Close();
        }
    }
}
