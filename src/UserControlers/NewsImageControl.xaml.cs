/*
 * Shows news images as a horizontal strip of buttons and pages through them on a timer. addImage
 * reads the news rows from the local database and adds one button per image entry, with the image
 * as background and the click URL in Tag; it then starts the timer. Each 3-second tick scrolls the
 * strip one step forward and wraps to the start at the end. Loaded and Unloaded start and stop the
 * same timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using MyBus.Resources;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;

namespace MyBus.UserControlers
{
    public partial class NewsImageControl : UserControl
    {
        private  StationDataContext MyBusDB;
        private  DispatcherTimer timer;
        public NewsImageControl()
        {
            InitializeComponent();
            MyBusDB = new StationDataContext(StationDataContext.DBConnectionString);
            this.timer = new DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 3);
            this.timer.Tick += timer_Tick;
        }
        public void addImage()
        {

            // With no news rows, the existing buttons and visibility are left as they are and the
            // timer is not started here.
            if (MyBusDB.NewsList.Count() > 0)
            {

                this.imageStackPanel.Children.Clear();
                foreach (News news in MyBusDB.NewsList)
                {
                    // Only rows of type "1" with a non-empty imgdata become buttons. imgdata must
                    // be an absolute URI, or the Uri constructor throws.
                    if(news.imgtype=="1"&&news.imgdata!="")
                    {
                    
                    ImageBrush brush = new ImageBrush();
                    brush.ImageSource = new BitmapImage(new Uri(news.imgdata, UriKind.Absolute));

                    Button button = new Button();
                    button.Height = 193;
                    button.Width = 367;
                    button.Background = brush;
                    button.Tag = news.clickurl;
                    button.Click += (s, e) =>
                    {
                        // An empty clickurl leaves the image with no action; otherwise the URL
                        // opens in the phone's browser.
                        if (((Button)s).Tag.ToString() != "")
                        {
                            WebBrowserTask wbtask = new WebBrowserTask();
                            Uri uri = new Uri(((Button)s).Tag.ToString());
                            wbtask.Uri = uri;
                            wbtask.Show();

                        }
                    };
                    this.imageStackPanel.Children.Add(button);
                    }
                }
                timer.Start();

                // If every row was filtered out, no buttons remain and the control collapses.
                if (this.imageStackPanel.Children.Count > 0)
                {

                    this.Visibility = System.Windows.Visibility.Visible;


                }
                else
                {
                    this.Visibility = System.Windows.Visibility.Collapsed;
                }

               

            }

        }
        private void timer_Tick(object sender, EventArgs e)
        {
            // With one image there is nothing to page through, and the step below divides by
            // Children.Count - 1, which would then be zero.
            if (this.imageStackPanel.Children.Count > 1)
            {
                double hOffset = this.imageScrollViewer.HorizontalOffset;
                // The animation's last step is clamped to the target, so after the final page the
                // offset equals ScrollableWidth exactly and the next tick jumps back to 0.
                if (hOffset == this.imageScrollViewer.ScrollableWidth)
                {
                    hOffset = 0;
                    this.imageScrollViewer.ScrollToHorizontalOffset(hOffset);
                }
                else
                {
                    // Example: three images with ScrollableWidth 734 give a step of 734 / 2 = 367,
                    // so the ticks visit offsets 0, 367 and 734 before wrapping.
                    hOffset = hOffset + this.imageScrollViewer.ScrollableWidth / (this.imageStackPanel.Children.Count-1);


                    // A fast secondary timer animates the scroll in 10-pixel steps until it reaches
                    // the target offset, where it stops.
                    DispatcherTimer timer1 = new DispatcherTimer();
                    timer1.Interval = TimeSpan.FromSeconds(0.0001);
                    int counter = (int)this.imageScrollViewer.HorizontalOffset;
                    timer1.Tick += (s, ee) =>
                    {
                        // Example: moving from 0 toward 367, the counter goes 10, 20 … 360, then
                        // 370, which Math.Min clamps to 367. The next tick sees 370 >= 367 and
                        // stops.
                        if (counter >= hOffset)
                        {
                            timer1.Stop();
                            return;
                        }
                        counter += 10;
                        this.imageScrollViewer.ScrollToHorizontalOffset(Math.Min(counter, hOffset));
                    };
                    timer1.Start();
                }

            }
            if (this.imageStackPanel.Children.Count <= 0)
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }


        }

        /// <summary>
        /// Stops paging while the control is unloaded and Loaded starts it again; exceptions from
        /// either call are ignored.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                timer.Stop();
            }
            catch
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                timer.Start();
            }
            catch
            {

            }
        }
    }
}
