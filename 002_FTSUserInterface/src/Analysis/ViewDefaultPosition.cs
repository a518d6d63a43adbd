/*
 * Lists where an attachable analysis view sits by default: floating or below the graph.
 */
namespace FTSUserInterface.Analysis
{
    public enum ViewDefaultPosition
    {
        Floating,
        BelowGraph
    }
}
