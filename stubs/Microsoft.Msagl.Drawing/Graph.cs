// Stand-in for MSAGL's drawing library (Microsoft.Msagl.Drawing), which no registry serves: the
// graph model alone, nodes and labelled edges. BraroRen.TypograFix.DirectedGraphRenderer lays it
// out and draws it.
namespace Microsoft.Msagl.Drawing
{
    using System.Collections.Generic;
    using System.Linq;

    public class Graph
    {
        private readonly List<Node> nodes = new List<Node>();
        private readonly List<Edge> edges = new List<Edge>();

        public IEnumerable<Node> Nodes
        {
            get { return nodes; }
        }

        public IEnumerable<Edge> Edges
        {
            get { return edges; }
        }

        /// <summary>
        /// Returns the node with this id, made on first use.
        /// </summary>
        public Node AddNode(string id)
        {
            var node = nodes.FirstOrDefault(n => n.Id == id);
            if (node == null)
            {
                node = new Node(id);
                nodes.Add(node);
            }
            return node;
        }

        public Edge AddEdge(string source, string edgeLabel, string target)
        {
            AddNode(source);
            AddNode(target);
            var edge = new Edge(source, target) { LabelText = edgeLabel };
            edges.Add(edge);
            return edge;
        }
    }

    public class Node
    {
        public Node(string id)
        {
            Id = id;
            LabelText = id;
        }

        public string Id { get; private set; }

        public string LabelText { get; set; }
    }

    public class Edge
    {
        public Edge(string source, string target)
        {
            Source = source;
            Target = target;
        }

        public string Source { get; private set; }

        public string Target { get; private set; }

        public string LabelText { get; set; }
    }
}
