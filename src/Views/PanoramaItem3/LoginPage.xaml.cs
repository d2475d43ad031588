/*
 * Logs in by sending the username and password as query parameters to a login endpoint and reading
 * three UTF strings from the reply: phone number, name and a status flag. A flag of "5" counts as
 * success: the login state and phone number go into CommonParameter, the number is saved in
 * isolated storage settings, and the page goes back. Any error while reading the reply is caught
 * and reported as a network problem, unless the request was cancelled by leaving the page. Logging
 * out only clears the shared state.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using MyBus.Common;

namespace MyBus.Views.PanoramaItem3
{
    public partial class LoginPage : PhoneApplicationPage
    {
        /// <summary>
        /// Kept in a field so that the Unloaded handler can cancel a request that is still pending.
        /// </summary>
        private WebClient Client;
        public LoginPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("登录系统", this);
            // When already logged in, the username box is prefilled with the stored phone number.
            if (CommonParameter.GetInstance().SingleIslogin)
            {
                txbUsername.Text = CommonParameter.GetInstance().SinglePhoneNumber;
            }
        }

        //返回到主页面
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            // Removes every back entry except the oldest, then returns to that first page.
            int stackCount = NavigationService.BackStack.Count();
            for (int i = 0; i < stackCount - 1; i++)
                NavigationService.RemoveBackEntry();
            NavigationService.GoBack();
        }

        //立即注册
        private void btnReg_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask WebTask = new WebBrowserTask();
            WebTask.Uri = new Uri("http://m.transit.example/MyPhone/jsp/reg1.jsp");
            WebTask.Show();
        }

        //登录系统
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            Client = new WebClient();
            // Uri.EscapeDataString keeps characters such as "&" or spaces in the credentials from
            // breaking the query string.
            Uri myUri = new Uri("http://m.transit.example/MyPhone/LoginClientInterFace?username=" + Uri.EscapeDataString(txbUsername.Text) + "&password=" + Uri.EscapeDataString(txbPassword.Password));
            Client.OpenReadAsync(myUri);
            progressBar.Visibility = Visibility.Visible;
            Client.OpenReadCompleted += delegate(object ws, OpenReadCompletedEventArgs we)
            {
                try
                {
                    // we.Result throws if the request failed or was cancelled, which sends control
                    // to the catch block.
                    BinaryStream bmin = new BinaryStream(we.Result);
                    string phoneNomber = bmin.readUTF();
                    string name = bmin.readUTF();
                    // The three reads must keep this order to match the layout of the reply.
                    string flag = bmin.readUTF();
                    Dispatcher.BeginInvoke(delegate()
                    {
                        // Any flag other than "5" is treated as wrong credentials.
                        if (flag == "5")
                        {
                            CommonParameter.GetInstance().SingleIslogin = true;
                            CommonParameter.GetInstance().SinglePhoneNumber = phoneNomber;
                            // Saved to isolated storage so that the phone number survives an app
                            // restart.
                            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings["PhoneNumber"] = phoneNomber;
                            System.IO.IsolatedStorage.IsolatedStorageSettings.ApplicationSettings.Save();
                            NavigationService.GoBack();
                            CommonFunctions.RegUserVisit();
                        }
                        else
                        {
                            MessageBox.Show("检查您的用户名和密码。");
                        }
                        progressBar.Visibility = Visibility.Collapsed;
                    });
                }
                catch
                {
                    // A failed request (not one cancelled on leaving the page) is told to the user.
                    Dispatcher.BeginInvoke(delegate()
                    {
                        progressBar.Visibility = Visibility.Collapsed;
                        if (!we.Cancelled)
                            MessageBox.Show("检查您的网络连接。");
                    });
                }
            };
        }
        //注销系统
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Clears only the in-memory state; the phone number saved in isolated storage settings
            // is left in place.
            CommonParameter.GetInstance().SingleIslogin = false;
            CommonParameter.GetInstance().SinglePhoneNumber = "";
            NavigationService.GoBack();
        }
        //跳出登录页面，关闭网络会话
        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The catch covers the case where Login was never tapped and Client is still null.
                Client.CancelAsync();
            }
            catch
            {
            }
        }
    }
}
