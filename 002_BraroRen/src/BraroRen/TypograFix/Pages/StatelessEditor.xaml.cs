using System;
using System.Windows;
using System.Windows.Controls;
using BraroRen.TypograFix.Stateless;
using Microsoft.Msagl.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Interop;


namespace BraroRen.TypograFix.Pages
{
    public partial class StatelessEditor : UserControl
    {
        public static readonly DependencyProperty CurrentImageProperty =
            DependencyProperty.Register("CurrentImage", typeof (BitmapSource), typeof (StatelessEditor),
                                        new UIPropertyMetadata(null));

        public BitmapSource CurrentImage
        {
            get { return (BitmapSource) GetValue(CurrentImageProperty); }
            set { SetValue(CurrentImageProperty, value); }
        }

        public static readonly DependencyProperty RasterizationOptionsProperty =
            DependencyProperty.Register("RasterizationOptions", typeof(RasterizationOptions), typeof(StatelessEditor),
                                        new UIPropertyMetadata(new RasterizationOptions()));
        public RasterizationOptions RasterizationOptions
        {
            get { return (RasterizationOptions)GetValue(RasterizationOptionsProperty); }
            set { SetValue(RasterizationOptionsProperty, value); }
        }

        // magic object to ask Windows to delete an object
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        CSharpStateModelPrinter csharpPrinter = new CSharpStateModelPrinter();
        VisualStateModelPrinter visualPrinter = new VisualStateModelPrinter();

        public StatelessEditor()
        {
            InitializeComponent();
            RasterizationOptions = FreeformEditor.RasterizationOptions;
        }

        public bool Active { get; set; }

        private void InputTextChanged(object sender, TextChangedEventArgs e)
        {
            // While the page is inactive, typing does not reparse or redraw.
            if (!Active)
                return;

            var stateModel = StateModelParser.Parse(tbIn.Text);
            var text = csharpPrinter.Render(stateModel, null);
            tbOut.Text = text;

            Graph graph = visualPrinter.Render(stateModel, RasterizationOptions);

            var renderTask = new Task<System.Drawing.Bitmap>(() => DirectedGraphRenderer.RenderGraph(graph));
            // The render runs on a pool thread, and the continuation hands the bitmap back through
            // the Dispatcher because CurrentImage is a dependency property owned by the UI thread.
            // SetBitmap takes a GDI copy, so the bitmap is disposed once it returns.
            renderTask.ContinueWith(x => Dispatcher.Invoke(() => { using (x.Result) SetBitmap(x.Result); }));
            renderTask.Start();
        }

        IntPtr lastBitmap = IntPtr.Zero;

        void SetBitmap(System.Drawing.Bitmap bitmap)
        {
            // A null or empty render leaves the previous image on screen.
            if (bitmap == null)
                return;

            if (bitmap.Width == 0 || bitmap.Height == 0)
                return;

            try
            {
                // delete existing bitmap first
                if (lastBitmap != IntPtr.Zero)
                {
                    // Each GetHbitmap call creates a GDI bitmap that the garbage collector does
                    // not free, so without this every edit would leak one handle.
                    DeleteObject(lastBitmap);
                }

                // get handle to bitmap to bind
                var hBitmap = bitmap.GetHbitmap();
                // The handle is kept until the next image arrives, so only the newest one is alive
                // at a time.
                lastBitmap = hBitmap;

                // assign the image to the image element
                CurrentImage = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero, Int32Rect.Empty, 
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch
            {
            }
        }
    }
}
