/*
 * Item control for one step of a transfer route. AddContent copies its five strings as given into
 * five text blocks and keeps the Transfer argument in the public transfer field, where code
 * holding the control can read it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;

namespace MyBus.UserControlers
{
    public partial class TransferDetailItemControl : UserControl
    {
        public Transfer transfer;

        /// <summary>
        /// AddContent does not set these three fields; they hold whatever a caller assigns.
        /// </summary>
        public String RouteNumber;
        public String StationName;
        public String UpperOrDown;

        public TransferDetailItemControl()
        {
            InitializeComponent();
        }
        public void AddContent(String chengOrHuan, String stationName, String upStation, String passingNumber, String downStation, Transfer transfer)
        {
            this.tbkchengOrHuan.Text = chengOrHuan;
            this.tbkStationName.Text = stationName;
            this.tbkUpStation.Text = upStation;
            this.tbkPassingNumber.Text = passingNumber;
            this.tbkDownStation.Text = downStation;
            this.transfer = transfer;
        }
    }
}
