using System;
using System.Drawing;
using Microsoft.Msagl.Drawing;

namespace BraroRen.TypograFix
{
    public class DirectedGraphRenderer
    {
        public DirectedGraphRenderer(RasterizationOptions options)
        {
        }

        public void AddInstruction(string line)
        {
            throw new NotImplementedException();
        }

        public Bitmap ToBitmap()
        {
            throw new NotImplementedException();
        }

        public static Bitmap RenderGraph(Graph graph)
        {
            throw new NotImplementedException();
        }
    }
}
