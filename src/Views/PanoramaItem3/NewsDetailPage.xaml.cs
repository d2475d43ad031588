/*
 * Shows the news item currently held in CommonParameter's SingleNews: its title, then its body
 * with each URL found by CommonFunctions.GetURLFromContent turned into a blue hyperlink. When
 * imgtype is "1", a fixed-size image button is added that opens its click URL in the browser. The
 * menu handler sends the raw content through an SMS compose task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using MyBus.Common;
using MyBus.Resources;

namespace MyBus.Views.PanoramaItem3
{
    public partial class NewsDetailPage : PhoneApplicationPage
    {
        private News news;
        private string newsContentstr;

        public NewsDetailPage()
        {
            InitializeComponent();
            // SingleNews is read once in the constructor, so it must be set before navigating
            // here; a null value throws at the next line.
            news = CommonParameter.GetInstance().SingleNews;
            tbkTitle.Text = news.title;
            newsContentstr = news.content;
            List<string> URLList = CommonFunctions.GetURLFromContent(news.content);
         
            // URLs are handled in the order returned; for example, content "ab U cd" with one URL
            // U gives the inlines "ab ", a link U, then " cd".
            foreach (string item in URLList)
            {
                try
                {
                    // The text before the link is shown, and the text up to the link's end is cut
                    // from newsContentstr, so the next link is looked for after this one.
                    paragraph.Inlines.Add(newsContentstr.Substring(0, newsContentstr.IndexOf(item)));
                    newsContentstr = newsContentstr.Remove(0, newsContentstr.IndexOf(item) + item.Length);
                        
                    Hyperlink myHyperlink = new Hyperlink();
                    myHyperlink.NavigateUri = new Uri(item);
                    myHyperlink.Inlines.Add(item);
                    myHyperlink.Foreground = new SolidColorBrush(Colors.Blue);
                    paragraph.Inlines.Add(myHyperlink);
                }
                catch
                {
                    // If a URL is not found in the remaining text or is not a valid Uri, the
                    // remaining text falls back to the full content and no further links are
                    // built.
                    newsContentstr = news.content;
                    break;
                }
            }
            // The text after the last link, or the full content when there are no URLs.
            paragraph.Inlines.Add(newsContentstr);
            if (news.imgtype == "1")
            {
                ImageBrush brush = new ImageBrush();
                brush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(news.imgdata, UriKind.Absolute));

                Button button = new Button();
                button.Height = 193;
                button.Width = 367;
                button.Background = brush;
                button.Tag = news.clickurl;
                button.Click += delegate(object s, RoutedEventArgs e)
                                      {
                                          // An empty click URL leaves the button inert; otherwise
                                          // the URL has to parse as a Uri.
                                          if ((s as Button).Tag.ToString() != "")
                                          {
                                              Microsoft.Phone.Tasks.WebBrowserTask webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask();
                                              webBrowserTask.Uri = new Uri((s as Button).Tag.ToString());
                                              webBrowserTask.Show();
                                          }
                                      };
                stackPanel.Children.Add(button);
            }
        }

        #region 通话短信分享
        private void ApplicationBarMenuItem_Click_Share(object sender, EventArgs e)
        {
            Microsoft.Phone.Tasks.SmsComposeTask myMsg = new Microsoft.Phone.Tasks.SmsComposeTask();
            myMsg.Body = news.content;
            myMsg.Show();
        }
        #endregion

    }
}
