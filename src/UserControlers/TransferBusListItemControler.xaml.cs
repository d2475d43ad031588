/*
 * A list row for one transfer plan, filled with strings formatted by its caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using MyBus.Models;

namespace MyBus.UserControlers
{
    public partial class TransferBusListItemControler : UserControl
    {
        public Transfer transfer;
        public TransferBusListItemControler()
        {
            InitializeComponent();
        }

        public void AddContent(string id,string transferBus,string stationNumber,Transfer transfer)
        {
            this.tbkId.Text = id;
            this.tbkTransferBus.Text = transferBus;
            this.tbkStationNumber.Text = stationNumber;
            // The Transfer object stays on the row so a selection handler can read it back from
            // the list's SelectedItem.
            this.transfer = transfer;
        }
    }
}
