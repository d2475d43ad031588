/*
 * A tips page whose only behaviour is the app bar home button, which passes this page to
 * CommonFunctions.GoBackMainPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Common;


namespace MyBus.Views.CommonView
{
    public partial class BusLiveTipsPage : PhoneApplicationPage
    {
        public BusLiveTipsPage()
        {
            InitializeComponent();
        }

        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            CommonFunctions.GoBackMainPage(this);
        }
    }
}
