/*
 * Lets the user pick a feedback category and enter text, then posts it as an Advice through
 * HttpProcessor to the shared service URL and reports the outcome. The picker is bound to a fixed
 * array in which only the first five entries hold text, and the selection handler pulls any higher
 * index back to 4. The request callback shows its messages on the UI thread through Dispatcher.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using MyBus.Models;

namespace MyBus.Views.PanoramaItem3
{
    public partial class FeedbackPage : PhoneApplicationPage
    {
        /// <summary>
        /// Only indices 0 to 4 hold text; lpFeedbackType_SelectionChanged keeps the selection
        /// inside that range.
        /// </summary>
        private string[] feedbackType = new string[] { "其他", "表扬", "建议", "批评", "咨询", "", "", "", "", "", "" };
        public FeedbackPage()
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Collapsed;
            newsTitle.AddContent("意见反馈", this);
            lpFeedbackType.DataContext = feedbackType;
            lpFeedbackType.SelectedIndex = 0;
            txbFeedback.Text = CommonParameter.GetInstance().SingleFeedback;
        }

        //返回首页
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            // Removes every back entry except the oldest, then goes back to it. For example, with
            // 3 entries, 2 are removed and GoBack lands on the remaining one.
            int stackCount = NavigationService.BackStack.Count();
            for (int i = 0; i < stackCount - 1; i++)
                NavigationService.RemoveBackEntry();
            NavigationService.GoBack();
        }
        //反馈类型
        private void lpFeedbackType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking any empty entry (index 5 or above) snaps the selection back to 4.
            if (lpFeedbackType.SelectedIndex > 4)
            {
                lpFeedbackType.SelectedIndex = 4;
            }
        }
        //提交反馈信息
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            progressBar.Visibility = Visibility.Visible;
            Advice advice = new Advice();
            advice.setFrom_type(6);
            // The category is sent as its display text, not as an index.
            advice.setAdvice_type(lpFeedbackType.SelectedItem.ToString());
            advice.setContent(txbFeedback.Text);

            HttpProcessor requestHttp = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, CommonDefs.HttpCmdType_Advice_POST, advice);
            requestHttp.run();
            requestHttp.RequestCompleted += delegate(byte[] bytes, bool isfailed)
            {
                if (bytes != null)//请求成功
                {
                    Advice.deserialize(bytes);
                    Dispatcher.BeginInvoke(
                        delegate()
                        {
                            MessageBox.Show("提交成功。");
                            progressBar.Visibility = Visibility.Collapsed;
                        }
                        );
                }
                else
                {
                    // Both failure branches show the same message and hide the progress bar.
                    if (isfailed)//网络断开
                    {
                        Dispatcher.BeginInvoke(
                        delegate()
                        {
                            MessageBox.Show("检查您的网络连接。");
                            progressBar.Visibility = Visibility.Collapsed;
                        }
                        );
                    }
                    else//服务器没有响应
                    {
                        Dispatcher.BeginInvoke(
                        delegate()
                        {
                            MessageBox.Show("检查您的网络连接。");
                            progressBar.Visibility = Visibility.Collapsed;
                        }
                        );
                    }
                }
            };
        }
    }
}
