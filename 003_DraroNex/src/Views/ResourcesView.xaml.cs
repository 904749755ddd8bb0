/*
 * A view that gives its WebPageView base the ResourcesPage key, which runs before
 * InitializeComponent loads its XAML content.
 */
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.Views
{
    public partial class ResourcesView : WebPageView, IResourcesView
    {
        public ResourcesView() : base(DynamicServerPageKeysEnum.ResourcesPage)
        {
            InitializeComponent();
        }
    }
}
