/*
 * A list item that shows one News row's title and type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Resources;

namespace MyBus.UserControlers
{
    public partial class NewsListItemControl : UserControl
    {
        public News news;
        public NewsListItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the row in the public news field, which NewsPage reads from the selected item to
        /// open its details.
        /// </summary>
        public void AddContent(News news) 
        {
            this.news=news;
            tbkTitle.Text = this.news.title;
            tbkType.Text = this.news.type;
        }
    }
}
