/*
 * Lists news items cached in the local database and opens NewsDetailPage for the one picked,
 * passing it through CommonParameter.SingleNews. The refresh menu item fetches all news from the
 * service and replaces the cached rows when the reply holds at least one item. It then reloads the
 * list on the UI thread. The list is always built from the database, never directly from the
 * reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using MyBus.Common;
using MyBus.UserControlers;
using MyBus.Resources;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem3
{
    public partial class NewsPage : PhoneApplicationPage
    {
        public NewsPage()
        {
            InitializeComponent();
            
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("活动咨询",this);
            getNews();
        }
        private void getNews()
        {
            // Clearing first lets a refresh rebuild the list without duplicate items.
            lbNewsList.Items.Clear();
            StationDataContext db = new StationDataContext(StationDataContext.DBConnectionString);
            foreach (News singleNews in db.NewsList)
            {
                NewsListItemControl newsItemControl = new NewsListItemControl();
                newsItemControl.AddContent(singleNews);
                lbNewsList.Items.Add(newsItemControl);
            }
            // Dispose comes after the loop because the table query runs only as the foreach
            // enumerates it.
            db.Dispose();
        }

        private void lbNewsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbNewsList.SelectedIndex != -1)
            {
                NewsListItemControl newsListItemControl = lbNewsList.SelectedItem as NewsListItemControl;

                CommonParameter.GetInstance().SingleNews = newsListItemControl.news;

                NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/NewsDetailPage.xaml", UriKind.Relative)); 
            }
        }

        private void ApplicationBarMenuItem_Click_refresh(object sender, EventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;

            NewsParam newsParam = new NewsParam();
            HttpProcessor processor = new HttpProcessor(
                    CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_New_Get_All, newsParam);
            processor.run();
            processor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                // A null reply only hides the progress bar; the cached list stays as it was.
                if (bytes != null)
                {
                    NewsVector mNewsVector=MyBus.Models.NewsVector.deserialize(bytes);
                    // An empty reply skips the delete and the inserts, so the cached rows are
                    // kept; the list is still reloaded below.
                    if (mNewsVector.getNewsVector().Count > 0)
                    {
                        StationDataContext db = new StationDataContext(StationDataContext.DBConnectionString);
                        // All old rows are marked for deletion and the new ones for insert, and
                        // one SubmitChanges applies both. The database assigns fresh ID values,
                        // while id_ keeps each item's server id.
                        db.NewsList.DeleteAllOnSubmit(db.NewsList);
                        foreach (NewsItem news in mNewsVector.getNewsVector())
                        {
                            db.NewsList.InsertOnSubmit(new News()
                            {
                                id_ = news.getId(),
                                title = news.getTitle(),
                                type = news.getType(),
                                content = news.getContent(),
                                imgdata = news.getImgdata(),
                                clickurl = news.getClickurl(),
                                imgtype = news.getImgtype()
                            });
                        }
                        db.SubmitChanges();
                        db.Dispose();
                    }
                    // getNews touches the ListBox, so it runs through the Dispatcher like the
                    // progress bar change.
                    Dispatcher.BeginInvoke(delegate()
                    {
                        getNews();
                        progressBar.Visibility = Visibility.Collapsed;
                    });
                }
                else
                {
                    Dispatcher.BeginInvoke(delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                    });
                }        
            };            
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            //清空选择
            lbNewsList.SelectedIndex = -1;
        }          
    }
}
