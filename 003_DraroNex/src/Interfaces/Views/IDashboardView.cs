/*
 * Defines the dashboard view: reset, a visibility flag, starting a storyboard, and callbacks for
 * when a search or a summary search completes.
 */
using System.Windows.Controls;

namespace DraroNex.Interfaces.Views
{
    public interface IDashboardView
    {
        void ResetAll();
		bool MakeVisible { get; set; }
        void StartStoryboard();

        void SearchCompleted();

        void SummarySearchCompleted();
    }
}
