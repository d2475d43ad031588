/*
 * Shows app information, with links that open the portal site in the browser, start a phone call
 * or return home.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace MyBus.Views.PanoramaItem3
{
    public partial class AboutUsPage : PhoneApplicationPage
    {
        public AboutUsPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            //删除历史栈中的页面,返回首页
            int back_count = NavigationService.BackStack.Count();
            // RemoveBackEntry drops the newest entry, so removing all but one leaves only the
            // oldest page for GoBack. With three entries, two are removed and GoBack lands on the
            // first.
            for (int i = 0; i < back_count - 1; i++)
            {
                NavigationService.RemoveBackEntry();
            }
            NavigationService.GoBack();
        }

        private void hlb_Click(object sender, RoutedEventArgs e)
        {
            WebBrowserTask wbTask = new WebBrowserTask();
            //入口地址
            wbTask.Uri = new Uri("http://wap.busportal.example");
            wbTask.Show();
        }

        private void PhoneCall_Click(object sender, RoutedEventArgs e)
        {            
            // PhoneCallTask asks the user to confirm before the fixed number is dialled.
            PhoneCallTask task = new PhoneCallTask();            
            task.PhoneNumber = "5550100";            
            task.Show();
        }
    }
}
