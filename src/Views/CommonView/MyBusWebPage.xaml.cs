/*
 * Hosts an in-app web browser that starts at the address held in CommonParameter and keeps its own
 * back history. webBrowser_Navigated appends each completed navigation to historyUriList unless
 * BtnBack_Click has set isback. The progress bar is shown on Navigating and hidden when a
 * navigation completes or fails. The buttons go to a typed, start or previous address, save the
 * current address, reload it, or share it by text message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using MyBus.Common;

namespace MyBus.Views.CommonView
{
    public partial class MyBusWebPage : PhoneApplicationPage
    {
        private string uri;
        private List<Uri> historyUriList=new List<Uri>();//历史记录列表
        /// <summary>
        /// Set only by BtnBack_Click, so the navigation it starts is not appended to the history a
        /// second time. webBrowser_Navigated clears it after one navigation.
        /// </summary>
        private bool isback;//后退
        public MyBusWebPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("掌上公交",this);

            uri = CommonParameter.GetInstance().SingleWebUir;
            webBrowser.Source = new Uri(uri);
            webBrowser.Navigating += new EventHandler<NavigatingEventArgs>(webBrowser_Navigating);
            webBrowser.Navigated += new EventHandler<NavigationEventArgs>(webBrowser_Navigated);
            webBrowser.NavigationFailed += new NavigationFailedEventHandler(webBrowser_NavigationFailed);
        }

        private void webBrowser_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            
            progressBar.Visibility = Visibility.Collapsed;
        }

        private void webBrowser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            progressBar.Visibility = Visibility.Collapsed;
            if (!isback)
            {
                historyUriList.Add(new Uri(webBrowser.Source.ToString()));
            }
            isback = false;
        }

        private void webBrowser_Navigating(object sender, NavigatingEventArgs e)
        {
            
            progressBar.Visibility = Visibility.Visible;
 
        }


        /// <summary>
        /// An address typed without a scheme is taken as http; text that is no address even so
        /// leaves the page where it is.
        /// </summary>
        private void BtnGo_Click(object sender, RoutedEventArgs e)
        {
            Uri address;
            if (Uri.TryCreate(TxbUrl.Text, UriKind.Absolute, out address) || Uri.TryCreate("http://" + TxbUrl.Text, UriKind.Absolute, out address))
                webBrowser.Source = address;
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If there is no page to go back to, the exception is swallowed and this page
                // stays open.
                NavigationService.GoBack();
            }
            catch
            {
                
            }
        }

        private void BtnHome_Click(object sender, RoutedEventArgs e)
        {
            webBrowser.Source = new Uri(CommonParameter.GetInstance().SingleWebUir);
        }

        private void BtnCollection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from reading Source or from saving the address is reported as the
                // page still loading.
                CommonFunctions.addWebAddressCollection(webBrowser.Source.ToString());
            }
            catch
            {
                MessageBox.Show("页面正在加载，请稍后再试。");
            }
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            webBrowser.Source = webBrowser.Source;
        }

        private void BtnShare_Click(object sender, RoutedEventArgs e)
        {
            SmsComposeTask smsComposeTask = new SmsComposeTask();
            string msg = string.Format("{0}(掌上公交http://wap.busportal.example)", webBrowser.Source.ToString());
            smsComposeTask.Body = msg;
            smsComposeTask.Show();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // The last entry is the page on screen, so going back removes it and loads the entry
            // before it. With history [A, B, C] the list becomes [A, B] and B loads. With one
            // entry there is nothing earlier, so nothing happens.
            if (historyUriList.Count > 1)
            {
                isback = true;
                historyUriList.RemoveAt(historyUriList.Count - 1);
                this.webBrowser.Source = historyUriList.Last();
            }
        }
    }
}
