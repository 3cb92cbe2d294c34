/*
 * Tests that a short state-model text becomes Stateless C# code and a drawn graph, that graph
 * instructions are drawn, that bitmaps are cropped to their inked area, and that code HTML is
 * turned into bracket markup. Three tests judge their pictures with the shared HasInk helper.
 */
using System;
using System.Drawing;
using BraroRen.TypograFix;
using BraroRen.TypograFix.Stateless;
using BraroRen.TypograFixImpl;
using Xunit;

namespace TypograFix.Tests
{
    public class RendererTests
    {
        /// <summary>
        /// Stops at the first pixel whose ARGB differs from opaque white, so a transparent pixel
        /// (ARGB 0) also counts as ink.
        /// </summary>
        private static bool HasInk(Bitmap bitmap)
        {
            for (var y = 0; y < bitmap.Height; y++)
                for (var x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb())
                        return true;
            return false;
        }

        [Fact]
        public void StateModelBecomesStatelessCodeAndAGraphPicture()
        {
            // The assertions show the header naming the machine, state type and trigger type,
            // trigger:From->To lines with an optional |guard, and Open:Ajar,Wide declaring
            // substates of Open.
            var model = StateModelParser.Parse("machine: Door DoorState DoorTrigger\nopen:Closed->Open\nclose:Open->Closed|isUnlocked\nOpen:Ajar,Wide\n");

            var code = new CSharpStateModelPrinter().Render(model, null);
            var nl = Environment.NewLine;
            // States follow the order of first mention, with substates after. Each member gets a
            // trailing comma, the last one included.
            Assert.Contains("enum DoorState" + nl + "{" + nl + "  Closed," + nl + "  Open," + nl + "  Ajar," + nl + "  Wide," + nl + "}", code);
            Assert.Contains("enum DoorTrigger" + nl + "{" + nl + "  open," + nl + "  close," + nl + "}", code);
            // In this example the first state mentioned, Closed, becomes the initial state.
            Assert.Contains("var Door = new StateMachine<DoorState, DoorTrigger>(DoorState.Closed);", code);
            Assert.Contains("Door.Configure(DoorState.Closed)" + nl + "  .Permit(DoorTrigger.open, DoorState.Open);", code);
            // The text after | becomes the PermitIf guard lambda.
            Assert.Contains("  .PermitIf(DoorTrigger.close, DoorState.Closed, () => isUnlocked);", code);
            Assert.Contains("Door.Configure(DoorState.Ajar)" + nl + "  .SubstateOf(DoorState.Open);", code);

            // The graph text printed from the model goes straight into the static RenderGraph.
            var graph = new VisualStateModelPrinter().Render(model, new RasterizationOptions());
            using (var bitmap = DirectedGraphRenderer.RenderGraph(graph))
                Assert.True(HasInk(bitmap));
        }

        [Fact]
        public void DirectedGraphInstructionsAreDrawnAndBlankLinesIgnored()
        {
            var renderer = new DirectedGraphRenderer(new RasterizationOptions());
            renderer.AddInstruction("a->b");
            // A whitespace-only instruction must add nothing to the graph.
            renderer.AddInstruction("  ");
            renderer.AddInstruction("b -> c");

            using (var bitmap = renderer.ToBitmap())
            {
                // The chain a, b, c has three layers, so the picture is wider than it is tall.
                Assert.True(bitmap.Width > bitmap.Height, "three layers laid out left to right");
                Assert.True(HasInk(bitmap));
            }
        }

        [Fact]
        public void CropKeepsTheInkedRectangleAndShrinksAnEmptyPictureToOnePixel()
        {
            using (var bitmap = new Bitmap(20, 10))
            {
                // A new Bitmap starts transparent, and HasInk would count that as ink, so the
                // picture is cleared to white first.
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.White);
                using (var empty = FlowBasedRenderer.Crop(bitmap))
                    Assert.Equal(new Size(1, 1), empty.Size);

                using (var g = Graphics.FromImage(bitmap))
                    g.FillRectangle(Brushes.Black, 5, 4, 3, 2);
                // The 3 by 2 black rectangle at (5,4) is cut out exactly.
                using (var cropped = FlowBasedRenderer.Crop(bitmap))
                    Assert.Equal(new Size(3, 2), cropped.Size);
                // The true flag adds two pixels on every side: 3+2*2=7 wide and 2+2*2=6 high.
                using (var withMargin = FlowBasedRenderer.Crop(bitmap, true))
                    Assert.Equal(new Size(7, 6), withMargin.Size);
            }
        }

        [Fact]
        public void CodeHtmlBecomesFreeformMarkup()
        {
            var html = "<font face=\"Consolas\" size=\"2\"><font color=\"#00008B\">if</font>&nbsp;(a&nbsp;&lt;&nbsp;b)&nbsp;<em>x</em><br /><strong>y</strong></font>";

            // The face and size attributes vanish. The color font opens [#00008B], and each
            // closing font emits [#000000]. &nbsp; and &lt; decode, em and strong become [i] and
            // [b], and <br /> becomes a newline.
            Assert.Equal("[#00008B]if[#000000] (a < b) [i]x[/i]" + Environment.NewLine + "[b]y[/b][#000000]",
                         HtmlEncodedSourceCodeToMarkupConverter.Convert(html));
        }
    }
}
