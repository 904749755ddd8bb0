// Stand-in for the IE HTML engine's interop assembly (a renderer, not rebuilt): the document
// interface with the one member the program reads, the page title.
namespace mshtml
{
    public interface HTMLDocument
    {
        string nameProp { get; }
    }
}
