 /*
  * Shows a searchable list of city names read from a bundled XML resource. When a supported city
  * is picked, it downloads that city's station list and replaces the local station database with
  * it. Typing in the search box filters the full list by prefix. Picking a city starts an HTTP
  * sync whose completion handler rewrites the database, stores the station version, reloads the
  * shared station name list on the UI thread and unwinds navigation to the oldest page. While no
  * city is set or a sync is running, the back key is blocked.
  */
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Documents;
 using System.Windows.Ink;
 using System.Windows.Media.Animation;
 using Microsoft.Phone.Controls;
 using Microsoft.Phone.Shell;
 using System.Net.NetworkInformation;
 using System.Windows.Resources;
 using System.Xml;
 using System.IO.IsolatedStorage;
 using System.Windows.Threading;
 using MyBus.Resources;
 using MyBus.Common;
 using MyBus.Models;
 using Microsoft.Phone.Controls.Maps.Core;
 namespace MyBus.Views.PanoramaItem3
 {
    public partial class CityListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Full city list, loaded once in the constructor; filtering builds new lists and never
        /// changes this one.
        /// </summary>
        private List<string> cityList = new List<string>();

        public CityListPage()
        {
            InitializeComponent();
            progressBar.Visibility = System.Windows.Visibility.Collapsed;

            StreamResourceInfo sri = Application.GetResourceStream(new Uri("/MyBus;component/Resources/CityListXMLFile.xml", UriKind.Relative));
            XmlReader reader = XmlReader.Create(sri.Stream);
            // Every text node in the XML becomes one city, in document order, whatever element
            // holds it.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Text)
                {
                    cityList.Add(reader.Value);
                }
            }
            reader.Close();
            sri.Stream.Close();
            lbCityList.DataContext = cityList;
         }

        private void txbCity_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                List<string> tempCityList = new List<string>();
                foreach(string temp in cityList)
                {
                    // Ordinal, case-sensitive prefix match on the trimmed input, so leading or
                    // trailing spaces in the box do not affect the result.
                    if (temp.StartsWith(txbCity.Text.Trim(), StringComparison.Ordinal))
                    {
                        tempCityList.Add(temp);
                    }
                }
                lbCityList.DataContext = tempCityList;
                // Empty input rebinds the original list object rather than the filtered copy.
                if (txbCity.Text == "")
                {
                    lbCityList.DataContext = cityList;
                }
            }
            catch
            {
            }     
        }

        private void lbCityList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbCityList.SelectedItem == null)
            {
                return;
            }
            //请求站点信息，加载站点数据库
            if(CityInitParam.InitByCityName(lbCityList.SelectedItem.ToString()))
            { 
                // The city was accepted, so the station database is opened and the progress bar
                // shown, which also makes the back key handler cancel navigation until the sync
                // ends.
                StationDataContext stationDB = new StationDataContext(StationDataContext.DBConnectionString);
                progressBar.Visibility = System.Windows.Visibility.Visible;
                 //请求最新站点数据
                VersionParam paramter = new VersionParam();
                paramter.setStationVersion("");
                HttpProcessor stationSyncHttp = new HttpProcessor(CommonParameter.GetInstance().SingleServiceUrl, HttpRequestType.RequestTypeSyncStation, paramter);
                stationSyncHttp.run();
                stationSyncHttp.RequestCompleted += delegate(byte[] bytes, bool isfailed)
                {
                    // Only a failed request with no payload shows the network message; a null
                    // payload with isfailed false takes neither branch.
                    if (bytes != null)
                   {
                       //更新站点
                       UserVersionInfo versionInfo = UserVersionInfo.deserialize(bytes);
                       // Existing stations are deleted and committed before the new ones are
                       // inserted, so the table ends up holding just the downloaded list.
                       if (stationDB.Stations.Count() > 0)
                       {
                           stationDB.Stations.DeleteAllOnSubmit(stationDB.Stations);
                           stationDB.SubmitChanges();
                       }
                       List<LocalStation> allInsertStations = new List<LocalStation>();
                       foreach (object station in versionInfo.getStations().getStations())
                       {
                           // Each station object is stored by its ToString text as the station
                           // name.
                           LocalStation databaseStation = new LocalStation() { StationName = station.ToString() };
                           allInsertStations.Add(databaseStation);
                       }
                       stationDB.Stations.InsertAllOnSubmit(allInsertStations);
                       stationDB.SubmitChanges();
                       IsolatedStorageSettings.ApplicationSettings["StationVersion"] = versionInfo.getStationVersion();
                       IsolatedStorageSettings.ApplicationSettings.Save();
                       stationDB.Dispose();

                       // Controls and navigation are touched on the UI thread, so this work is
                       // queued to the Dispatcher; it opens a fresh context because the one above
                       // was disposed.
                       this.Dispatcher.BeginInvoke(delegate()
                       {
                           progressBar.Visibility = System.Windows.Visibility.Collapsed;
                           stationDB = new StationDataContext(StationDataContext.DBConnectionString);
                           //更新站点
                           CommonParameter.GetInstance().DbStations.Clear();
                           foreach (LocalStation oneStation in stationDB.Stations)
                           {
                               CommonParameter.GetInstance().DbStations.Add(oneStation.StationName);
                           }
                           stationDB.Dispose();
                           MessageBox.Show("站点数据同步成功。");
                           //回退到主页
                           if (NavigationService.BackStack.Count() >= 1)
                           {
                               int tempCount = NavigationService.BackStack.Count();
                               // RemoveBackEntry drops the newest entry, so removing all but one
                               // leaves only the oldest; with 3 entries, 2 are removed and GoBack
                               // lands on the first page.
                               for (int i = 0; i < tempCount - 1; i++)
                               {
                                   NavigationService.RemoveBackEntry();
                               }
                               NavigationService.GoBack();
                           }
                       });  
                   }
                   else
                   {
                       if (isfailed)
                       {
                           this.Dispatcher.BeginInvoke(delegate()
                           {
                               progressBar.Visibility = System.Windows.Visibility.Collapsed;
                               MessageBox.Show("检查您的网络连接。");
                           });
                       }
                   }
                };
            }
            else
            {
                MessageBox.Show("该城市暂时还未开通。");
            }
        }
        
        private void ApplicationBarIconButton_Click_Home(object sender, EventArgs e)
        {
            //回到主页
            if (CommonParameter.GetInstance().SingleCityName == null)
            {
                MessageBox.Show("请输入或选择一个城市。", "提示", MessageBoxButton.OK);
            }
            else
            {
                // Same unwinding as after a sync: return to the oldest page in the back stack.
                int tempCount = NavigationService.BackStack.Count();
                for (int i = 0; i < tempCount - 1; i++)
                {
                    NavigationService.RemoveBackEntry();
                }
                NavigationService.GoBack();
            }
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back is cancelled when no city has been chosen yet or while the station sync is
            // still running, as shown by the visible progress bar.
            if (CommonParameter.GetInstance().SingleCityName == null)
            {
                MessageBox.Show("请输入或选择一个城市。", "提示", MessageBoxButton.OK);
                e.Cancel = true;
            }

            if (this.progressBar.Visibility == System.Windows.Visibility.Visible)
            {
                e.Cancel = true;
            }
        }
 
    }
 }
