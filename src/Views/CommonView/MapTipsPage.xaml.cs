/*
 * A page with fixed content whose application bar Home button returns to the main page through
 * CommonFunctions.GoBackMainPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using MyBus.Common;

namespace MyBus.Views.CommonView
{
    public partial class MapTipsPage : PhoneApplicationPage
    {
        public MapTipsPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
