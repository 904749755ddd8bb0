/*
 * Tab that shows the LevelUpPage web page, loaded through WebPageView.
 */
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.Views
{
    public partial class LevelUpView : WebPageView, ILevelUpView
    {
        public LevelUpView() : base(DynamicServerPageKeysEnum.LevelUpPage)
        {
            InitializeComponent();
        }
    }
}
