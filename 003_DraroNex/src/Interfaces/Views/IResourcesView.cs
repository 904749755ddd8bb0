/*
 * Defines the resources page view: a settable visibility flag plus ReloadPage inherited from
 * INotifyReloadPage.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IResourcesView : INotifyReloadPage
	{
		bool MakeVisible { get; set; }
	}
}
