/*
 * Start-up page that, once loaded, sends the user to the city list when CommonParameter holds no
 * city name, and to the main page otherwise.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using MyBus.Common;
using System.IO.IsolatedStorage;


namespace MyBus
{
    public partial class SplashScreenPage : PhoneApplicationPage
    {
        
        public SplashScreenPage()
        {
            InitializeComponent();
        }
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        
        {
            // Only null counts as no city; an empty string still leads to the main page.
            if (CommonParameter.GetInstance().SingleCityName == null)
            {
                NavigationService.Navigate(new Uri("/MyBus;component/Views/PanoramaItem3/CityListPage.xaml", UriKind.Relative));
            }
            else 
            {
                NavigationService.Navigate(new Uri("/MyBus;component/MainPage.xaml", UriKind.Relative));
            }
            
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (CommonParameter.GetInstance().SingleCityName == null)
            { 
            
            }
            else
            { 
                
            }
        }
    }
}
