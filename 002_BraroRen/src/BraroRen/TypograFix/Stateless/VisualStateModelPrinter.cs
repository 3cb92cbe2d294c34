using Microsoft.Msagl.Drawing;

namespace BraroRen.TypograFix.Stateless
{
    /// <summary>
    /// The model as a graph: a node per state, an edge per transition labelled with its trigger
    /// and, where one was given, its [guard].
    /// </summary>
    public class VisualStateModelPrinter : StateModelPrinter<Graph, RasterizationOptions>
    {
        public override Graph Render(StateModel model, RasterizationOptions param)
        {
            var graph = new Graph();
            foreach (var state in model.States)
                graph.AddNode(state.Name);
            foreach (var t in model.Transitions)
                graph.AddEdge(t.From.Name, t.Guard == null ? t.Trigger : t.Trigger + " [" + t.Guard + "]", t.To.Name);
            return graph;
        }
    }
}
