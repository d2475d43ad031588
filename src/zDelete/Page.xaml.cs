/*
 * Phone page whose constructor only loads its XAML-defined components.
 */
using Microsoft.Phone.Controls;

namespace MyBus.zDelete
{
    public partial class Page : PhoneApplicationPage
    {
        public Page()
        {
            InitializeComponent();
        }
    }
}
