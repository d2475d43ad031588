/*
 * Lists the saved web addresses from the local StationDataContext, lets the user delete one or all
 * of them, and opens a selected one in the shared web page. Each delete is submitted and then
 * followed by a full rebuild of the list, so the rows match the table again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using MyBus.Resources;
using MyBus.UserControlers;
using MyBus.Common;

namespace MyBus.Views.PanoramaItem2
{
    public partial class UrlCollectionPage : PhoneApplicationPage
    {
        private StationDataContext MyBusDB;

        public UrlCollectionPage()
        {
            InitializeComponent();
            MyBusDB = new StationDataContext(StationDataContext.DBConnectionString);
            loadUrlCollection();
        }

        private void loadUrlCollection()
        {
            // Rows are rebuilt from scratch, so old ones are cleared first; index is the 1-based
            // position shown on each row, not its database ID.
            lbUrlCollection.Items.Clear();
            int index = 1;
            foreach (UrlCollection urlCollection in MyBusDB.UrlAddress)
            {
                UrlCollectionListItemControl urlCollectionListItemControl = new UrlCollectionListItemControl();
                urlCollectionListItemControl.AddContent(index, urlCollection.ID, urlCollection.UrlAddress, urlCollection.Date);
                urlCollectionListItemControl.MenuDelete_MouseLeave += new UserControlers.UrlCollectioDelegage(urlCollectionListItemControl_MenuDelete_MouseLeave);
                lbUrlCollection.Items.Add(urlCollectionListItemControl);
                index++;
            }
        }

        private void urlCollectionListItemControl_MenuDelete_MouseLeave(int index,int id, string urlstr, string date)
        {
            // Matches the row by ID alone; if it is already gone nothing is deleted and the list
            // is not reloaded.
            if (MyBusDB.UrlAddress.Where(x => x.ID == id).FirstOrDefault() != null)
            {
                MyBusDB.UrlAddress.DeleteOnSubmit(MyBusDB.UrlAddress.Where(x => x.ID == id).FirstOrDefault());
                MyBusDB.SubmitChanges();
                loadUrlCollection();
            }
        }

        private void ImgDelete_MouseLeave(object sender, MouseEventArgs e)
        {
            MessageBoxResult result;
            result = MessageBox.Show("确认删除全部信息么？", "提示", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                // Deletes every saved address, and only after the user presses OK.
                MyBusDB.UrlAddress.DeleteAllOnSubmit(MyBusDB.UrlAddress);
                MyBusDB.SubmitChanges();
                loadUrlCollection();
            }
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            int i = NavigationService.BackStack.Count();
            // Removes all back entries but the oldest, so GoBack lands on the first page; with
            // four entries, three are removed.
            for (int j = 0; j < i - 1; j++)
            {
                NavigationService.RemoveBackEntry();
            }
            NavigationService.GoBack();
        }

        private void lbUrlCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection raises this event too, with SelectedIndex -1, which is
            // skipped here.
            if (lbUrlCollection.SelectedIndex != -1)
            {
                UrlCollectionListItemControl item = lbUrlCollection.SelectedItem as UrlCollectionListItemControl;
                // The address reaches the web page through the shared CommonParameter instance, so
                // it must be set before navigating.
                CommonParameter.GetInstance().SingleWebUir = item.UrlAddress;
                NavigationService.Navigate(new Uri("/MyBus;component/Views/CommonView/MyBusWebPage.xaml", UriKind.Relative));
            }
        }


        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the selection on leaving, so picking the same row again later still raises
            // SelectionChanged.
            lbUrlCollection.SelectedIndex = -1;
        }
    }
}
