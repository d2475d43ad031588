/*
 * A list row that shows a bus name and status and keeps the ElecInfo it was built from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;

namespace MyBus.UserControlers
{
    public partial class DirectBusListItemControler : UserControl
    {
        /// <summary>
        /// Set by AddContent so code holding this row can reach the record behind it.
        /// </summary>
        public ElecInfo elecInfo;

        public DirectBusListItemControler()
        {
            InitializeComponent();
        }

        public void AddContent(String busName, String busStatus, ElecInfo elecInfo)
        {
            tbkBusName.Text = busName;
            tbkBusStatus.Text = busStatus;
            this.elecInfo = elecInfo;
        }
    }
}
