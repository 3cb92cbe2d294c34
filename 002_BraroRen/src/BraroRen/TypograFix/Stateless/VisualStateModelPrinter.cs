using System;
using Microsoft.Msagl.Drawing;

namespace BraroRen.TypograFix.Stateless
{
    public class VisualStateModelPrinter : StateModelPrinter<Graph, RasterizationOptions>
    {
        public override Graph Render(StateModel model, RasterizationOptions param)
        {
            throw new NotImplementedException();
        }
    }
}
