/*
 * Builds a graph from "A->B" lines, or takes one built elsewhere, and draws it into a GDI+ bitmap
 * in three steps. A breadth-first search gives each node a layer, and each layer becomes a column
 * from left to right, stacking its nodes' label boxes top to bottom in the order the graph lists
 * them. The bitmap is then sized to the outermost box plus the margin. Edges are drawn as arrows
 * between box borders, and nodes are painted over them last. AddInstruction calls add to one
 * graph, which ToBitmap may draw any number of times.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Microsoft.Msagl.Drawing;

namespace BraroRen.TypograFix
{
    /// <summary>
    /// Lays out and draws a directed graph: nodes in layers by their distance from the first node,
    /// left to right, each a boxed label; edges as straight arrows with their labels at the middle.
    /// </summary>
    public class DirectedGraphRenderer
    {
        /// <summary>
        /// Pixels left clear on every side: the first column and row start here, and the same
        /// amount is added past the right and bottom edges of the outermost box.
        /// </summary>
        private const int margin = 10;
        /// <summary>
        /// Space between a label and its box border on each side, so a box is the measured text
        /// plus twice this in each direction.
        /// </summary>
        private const int padding = 6;
        /// <summary>
        /// Horizontal space from the widest box of one column to the start of the next.
        /// </summary>
        private const int layerGap = 60;
        /// <summary>
        /// Vertical space between stacked boxes in a column.
        /// </summary>
        private const int nodeGap = 20;

        /// <summary>
        /// Fonts for node and edge labels; used by ToBitmap only, while RenderGraph draws with a
        /// fresh RasterizationOptions.
        /// </summary>
        private readonly RasterizationOptions options;
        /// <summary>
        /// Grows with every AddInstruction call and is never cleared, so each ToBitmap draws
        /// everything added so far.
        /// </summary>
        private readonly Graph graph = new Graph();

        public DirectedGraphRenderer(RasterizationOptions options)
        {
            this.options = options;
        }

        /// <summary>
        /// "A->B" adds an edge from A to B, any other line a lone node; names are trimmed and a
        /// blank line adds nothing.
        /// </summary>
        public void AddInstruction(string line)
        {
            // "A -> B" splits into "A" and "B" after trimming; "A->B->C" gives three parts, of
            // which only the first two are read. A line without "->" stays one part.
            var parts = line.Split(new[] {"->"}, StringSplitOptions.None).Select(p => p.Trim()).ToArray();
            if (parts.Length >= 2)
                graph.AddEdge(parts[0], null, parts[1]);
            else if (parts[0].Length > 0)
                graph.AddNode(parts[0]);
        }

        public Bitmap ToBitmap()
        {
            return Render(graph, options);
        }

        public static Bitmap RenderGraph(Graph graph)
        {
            return Render(graph, new RasterizationOptions());
        }

        /// <summary>
        /// Layering, box layout and drawing run in this order because each step needs the results
        /// of the one before.
        /// </summary>
        private static Bitmap Render(Graph graph, RasterizationOptions options)
        {
            var nodes = graph.Nodes.ToList();
            // With no nodes there are no boxes, and the Max calls that size the bitmap would have
            // nothing to work on.
            if (nodes.Count == 0)
                return new Bitmap(1, 1);

            // Breadth-first from the first node; a node it does not reach starts a search of its own.
            var layers = new Dictionary<string, int>();
            // Where is evaluated lazily as the loop runs, so a node already reached by an earlier
            // search is skipped rather than restarted at layer 0. Example: nodes A, B, C, D with
            // edges A->B, B->C, D->B give A 0, B 1, C 2; D starts its own search at 0, and B keeps
            // layer 1.
            foreach (var start in nodes.Where(n => !layers.ContainsKey(n.Id)))
            {
                layers[start.Id] = 0;
                var queue = new Queue<string>(new[] {start.Id});
                while (queue.Count > 0)
                {
                    var id = queue.Dequeue();
                    // Only targets without a layer are followed, so the first search to reach a
                    // node fixes its layer and a cycle ends when it meets a layered node. Every
                    // edge is scanned for each dequeued node.
                    foreach (var edge in graph.Edges.Where(e => e.Source == id && !layers.ContainsKey(e.Target)))
                    {
                        layers[edge.Target] = layers[id] + 1;
                        queue.Enqueue(edge.Target);
                    }
                }
            }

            // The 1x1 bitmap exists only to supply a Graphics for MeasureString before the final
            // size is known.
            using (var nodeFont = new Font(options.PrimaryFont, options.PrimaryFontSize))
            using (var edgeFont = new Font(options.SecondaryFont, options.SecondaryFontSize))
            using (var measureBitmap = new Bitmap(1, 1))
            using (var measure = Graphics.FromImage(measureBitmap))
            {
                var boxes = new Dictionary<string, RectangleF>();
                float left = margin;
                // GroupBy keeps nodes in their original order within each layer, and OrderBy puts
                // layer 0 in the leftmost column.
                foreach (var layer in nodes.GroupBy(n => layers[n.Id]).OrderBy(g => g.Key))
                {
                    float top = margin;
                    // Example: a label measuring 40 by 15 gives a 52 by 27 box.
                    var sizes = layer.Select(n => measure.MeasureString(n.LabelText, nodeFont) + new SizeF(2 * padding, 2 * padding)).ToList();
                    // The column is as wide as its widest box; narrower boxes stay aligned on the
                    // column's left edge.
                    var layerWidth = sizes.Max(s => s.Width);
                    // Zip pairs each node with the size measured for it, since both sequences come
                    // from the same group in the same order.
                    foreach (var pair in layer.Zip(sizes, (n, s) => new {n, s}))
                    {
                        boxes[pair.n.Id] = new RectangleF(left, top, pair.s.Width, pair.s.Height);
                        top += pair.s.Height + nodeGap;
                    }
                    left += layerWidth + layerGap;
                }

                // Example: a rightmost edge at 152.3 is rounded up to 153, and the margin of 10
                // gives a width of 163.
                var width = (int) Math.Ceiling(boxes.Values.Max(b => b.Right)) + margin;
                var height = (int) Math.Ceiling(boxes.Values.Max(b => b.Bottom)) + margin;
                var bitmap = new Bitmap(width, height);
                using (var g = Graphics.FromImage(bitmap))
                using (var pen = new Pen(Color.Black) {CustomEndCap = new AdjustableArrowCap(4, 6)})
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.Clear(Color.White);

                    // Edges go first so that the white node fill drawn afterwards hides any line
                    // passing under a box.
                    foreach (var edge in graph.Edges)
                    {
                        var from = boxes[edge.Source];
                        var to = boxes[edge.Target];
                        // Each end is taken where the line between the two centres crosses that
                        // box's border, so the arrow meets the outline instead of the centre.
                        var start = BorderPoint(from, Center(to));
                        var end = BorderPoint(to, Center(from));
                        // A self-loop yields two equal points, both the box centre, so no line is
                        // drawn for it.
                        if (start != end)
                            g.DrawLine(pen, start, end);
                        if (!string.IsNullOrEmpty(edge.LabelText))
                        {
                            var labelSize = g.MeasureString(edge.LabelText, edgeFont);
                            // Subtracting the label size before halving centres the label on the
                            // segment's midpoint.
                            var middle = new PointF((start.X + end.X - labelSize.Width) / 2, (start.Y + end.Y - labelSize.Height) / 2);
                            g.DrawString(edge.LabelText, edgeFont, Brushes.DimGray, middle);
                        }
                    }

                    foreach (var node in nodes)
                    {
                        var box = boxes[node.Id];
                        // The white fill covers edges behind the box before its outline and label
                        // are drawn.
                        g.FillRectangle(Brushes.White, box);
                        g.DrawRectangle(Pens.Black, box.X, box.Y, box.Width, box.Height);
                        g.DrawString(node.LabelText, nodeFont, Brushes.Black, box.X + padding, box.Y + padding);
                    }
                }
                return bitmap;
            }
        }

        private static PointF Center(RectangleF box)
        {
            return new PointF(box.X + box.Width / 2, box.Y + box.Height / 2);
        }

        /// <summary>
        /// Where the line from the box's centre towards the point leaves the box.
        /// </summary>
        private static PointF BorderPoint(RectangleF box, PointF towards)
        {
            // The offset toward the point is scaled until it reaches the nearer border. Example: a
            // 100 by 40 box centred at (50, 20), toward (250, 60): dx 200 and dy 40 give scales
            // 0.25 and 0.5; the smaller, 0.25, returns (100, 30) on the right edge.
            var center = Center(box);
            var dx = towards.X - center.X;
            var dy = towards.Y - center.Y;
            // With no offset there is no direction, and the divisions below would divide by zero.
            if (dx == 0 && dy == 0)
                return center;
            // A zero offset on one axis gets float.MaxValue, so the Min always picks the other
            // axis.
            var scale = Math.Min(dx == 0 ? float.MaxValue : box.Width / 2 / Math.Abs(dx),
                                 dy == 0 ? float.MaxValue : box.Height / 2 / Math.Abs(dy));
            return new PointF(center.X + dx * scale, center.Y + dy * scale);
        }
    }
}
