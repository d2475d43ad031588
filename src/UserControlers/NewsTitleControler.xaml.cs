/*
 * Shows a rotating news headline on a page. AddContent shows a first title, copies the news rows
 * from the local database into memory and creates a five-second timer. Loaded starts the timer and
 * Unloaded stops it. Each tick shows the next headline, and MouseLeave on the text stores the
 * shown item in CommonParameter and sends the owning page to the news detail view. AddContent must
 * run before Loaded, because the timer is only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using MyBus.Resources;
using MyBus.Common;

namespace MyBus.UserControlers
{
    public partial class NewsTitleControler : UserControl
    {
        private DispatcherTimer timer;

        List<News> newslist = new List<News>();
        /// <summary>
        /// -1 means no headline from the list has been shown yet, so MouseLeave does nothing before
        /// the first tick.
        /// </summary>
        private int showIndex = -1;
        private StationDataContext MyBusDB;

        public PhoneApplicationPage appPage;

        public string FirstTitle = "";
        public NewsTitleControler()
        {
            InitializeComponent();
        }


        public void AddContent(string FirstTitle, PhoneApplicationPage appPage)
        {
            this.appPage = appPage;
            this.tbkMessage.Text = FirstTitle;

            // The context is disposed right after copying, so the list is a snapshot taken when
            // AddContent runs.
            MyBusDB = new StationDataContext(StationDataContext.DBConnectionString);
            if (MyBusDB.NewsList.Count() > 0)
            {
                foreach (var news in MyBusDB.NewsList)
                {
                    this.newslist.Add(news);
                }
            }
            MyBusDB.Dispose();

            //启动计时器
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Tick += new EventHandler(timer_Tick);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            if (newslist.Count > 0)
            {
                try
                {
                    // Wraps around the list: with 3 items the index goes -1, 0, 1, 2, 0.
                    showIndex = (showIndex + 1) % newslist.Count;
                    this.tbkMessage.Text = newslist[showIndex].title;
                }
                catch
                {

                }
            }
        }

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

        private void tbkMessage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (showIndex != -1)
            {
                try
                {
                    timer.Stop();
                    // Stores the item being shown, then increments showIndex, so a later tick
                    // moves on from the item after it.
                    CommonParameter.GetInstance().SingleNews = newslist[showIndex++];
                    this.appPage.NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/NewsDetailPage.xaml", UriKind.Relative));
                }
                catch
                {

                }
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
