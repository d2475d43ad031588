/*
 * Loads the online help text from the service URL in CommonParameter and shows it in two text
 * blocks, hiding the progress bar once the request ends either way. A home button trims the
 * navigation back stack so the app returns to its first page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using MyBus.Common;
using MyBus.Models;
using MyBus.UserControlers;
using MyBus.Resources;

namespace MyBus.Views.PanoramaItem3
{
    public partial class OnlineHelpPage : PhoneApplicationPage
    {
        public OnlineHelpPage()
        {
            InitializeComponent();
            newsTitle.AddContent("在线帮助", this);
            // Id 1 is sent with the help content request to fetch the help text.
            CommonParam mycommonParam = new CommonParam();
            mycommonParam.setId(1);
            MyBus.Common.HttpProcessor httpProcessor = new MyBus.Common.HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_Help_Content, mycommonParam);
            httpProcessor.run();
            #region 绑定方法一
            // UI changes are posted through Dispatcher.BeginInvoke so they run on the UI thread,
            // whichever thread raises the event.
            httpProcessor.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)
                {
                    NewsItem newsItem = NewsItem.deserialize(bytes);
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (newsItem.getContent().Count() > 0)
                        {
                            // The text is split in half by character count; for example, 9
                            // characters give 4 in the first block and 5 in the second.
                            tbkContent1.Text = newsItem.getContent().Substring(0,
                                                                              newsItem.getContent().Count()/2);
                            tbkContent2.Text = newsItem.getContent().Substring(newsItem.getContent().Count()/2);
                        }
                        progressBar.Visibility = System.Windows.Visibility.Collapsed;
                    });
                    
                }
                else
                {
                    // Both branches show the same network message, so a failed request and a null
                    // result without failure look the same to the user.
                    if (isfailed)
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("检查您的网络连接。");
                            progressBar.Visibility = System.Windows.Visibility.Collapsed;
                        });

                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() =>
                        {
                            MessageBox.Show("检查您的网络连接。");
                            progressBar.Visibility = System.Windows.Visibility.Collapsed;
                        });
                    }
                }
            };
            #endregion
        }

        #region 返回首页
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {

            int count = NavigationService.BackStack.Count();

            // Removes every back entry except the oldest, and GoBack then lands on it; for
            // example, with 3 entries, 2 are removed and the app returns to the first page.
            for (int i = 0; i < count-1; i++)
            {
                NavigationService.RemoveBackEntry();
            }
            NavigationService.GoBack();
        }
        #endregion
    }
}
