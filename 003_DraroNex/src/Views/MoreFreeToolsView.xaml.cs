/*
 * A view that gives its WebPageView base the MoreFreeToolsPage key, which runs before
 * InitializeComponent loads its XAML content.
 */
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.Views
{
    public partial class MoreFreeToolsView : WebPageView, IMoreFreeToolsView
    {
        public MoreFreeToolsView() : base(DynamicServerPageKeysEnum.MoreFreeToolsPage)
        {
            InitializeComponent();
        }
    }
}
