 /*
  * Lets the user choose a reminder mode and edit the reminder distance, keeping both in the app's
  * isolated storage settings. The constructor shows the stored distance. The picker handler writes
  * the chosen mode index. The save button checks the distance, stores it and then persists all
  * settings.
  */
 using System;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Ink;
 using System.Windows.Media.Animation;
 using Microsoft.Phone.Controls;
 using Microsoft.Phone.Shell;
 using MyBus.Common;
 using System.IO.IsolatedStorage;
 namespace MyBus.Views.CommonView
 {
    public partial class SetRemindersDistancePage : PhoneApplicationPage
    {
        /// <summary>
        /// Only the first four entries are real modes; the selection handler moves any pick of the
        /// trailing empty entries back to the last real mode.
        /// </summary>
        private string[] remindWayList = new string[] { "响铃+震动", "只响铃", "只震动", "静音", "", "", "", "" };

        public SetRemindersDistancePage()
        {
            InitializeComponent();
            RemindWayListPicker.DataContext = remindWayList;

            RemindWayListPicker.SelectionChanged += new SelectionChangedEventHandler(RemindWayListPicker_SelectionChanged);

            // Assumes the RemindersDistance key already exists; a stored 12 shows as "12.0".
            txbRemindersDistance.Text = float.Parse(IsolatedStorageSettings.ApplicationSettings["RemindersDistance"].ToString()).ToString("#0.0");
            
        }

        private void RemindWayListPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 4 to 7 are the empty entries, so they fall back to index 3.
            if (RemindWayListPicker.SelectedIndex > 3)
            {
                RemindWayListPicker.SelectedIndex = 3;
            }

            IsolatedStorageSettings.ApplicationSettings["RemindWayListPicker"] = RemindWayListPicker.SelectedIndex;

        }
        
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Text that is not a number is refused and nothing is saved.
            float distance;
            if (!float.TryParse(txbRemindersDistance.Text, out distance))
            {
                MessageBox.Show("请输入正确的提醒距离。");
                return;
            }
            IsolatedStorageSettings.ApplicationSettings["RemindersDistance"] = distance;
            IsolatedStorageSettings.ApplicationSettings.Save();
            MessageBox.Show("保存成功。");
        }
     }
 }
