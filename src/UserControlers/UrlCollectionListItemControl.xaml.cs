/*
 * List item for a saved URL. AddContent stores an index, id, URL and date and shows them. Two menu
 * handlers act on those stored values: one raises MenuDelete_MouseLeave with all four, the other
 * opens the URL in the phone's browser.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace MyBus.UserControlers
{
    /// <summary>
    /// Handlers receive the item's index, id, URL and date exactly as AddContent stored them.
    /// </summary>
    public delegate void UrlCollectioDelegage(int index, int id, string url, string time);

    public partial class UrlCollectionListItemControl : UserControl
    {
        public event UrlCollectioDelegage MenuDelete_MouseLeave;
        public int Id;
        public int Index;
        public string UrlAddress;
        public string Date;
      
        public UrlCollectionListItemControl()
        {
            InitializeComponent();
        }
        public void AddContent(int index,int id,String urlstr,String date)
        {
            this.Index = index;
          
            this.Id = id;
            this.UrlAddress = urlstr;
            this.Date=date;
            this.tbkIndex.Text = index.ToString();
            this.tbkDate.Text = date;
            // The title shows the stored URL after a fixed label; the index and date go to their
            // own text blocks.
            this.tbkTitle.Text = String.Format("网址 ：{0}", UrlAddress);
        }

        private void menuDelete_MouseLeave(object sender, MouseEventArgs e)
        {

            // The event is raised without a null check, so a handler must be attached before this
            // menu item is used.
            MenuDelete_MouseLeave(this.Index, this.Id, this.UrlAddress, this.Date);
        }

        private void menuForParam_MouseLeave(object sender, MouseEventArgs e)
        {
            WebBrowserTask wbtask = new WebBrowserTask();
            // UrlAddress must be an absolute URL; the Uri constructor throws on a relative or
            // malformed one.
            Uri uri = new Uri(this.UrlAddress);
            wbtask.Uri = uri;
            wbtask.Show();
        }
    }
}
