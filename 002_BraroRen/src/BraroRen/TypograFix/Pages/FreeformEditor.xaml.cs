/*
 * Renders the Markup text into a preview image and offers ways to copy or upload images. A 100 ms
 * Windows Forms timer calls UpdatePreview while Active is set. That call either runs the markup
 * through the Generator and a native text renderer, or feeds it line by line to a directed-graph
 * renderer. Both paths end in SetBitmap, which turns a System.Drawing bitmap into the CurrentImage
 * BitmapSource through a GDI handle kept in lastBitmap. The upload handlers send PNG file bytes or
 * JPEG-encoded images to the upload SOAP service with App's key. They put the returned string on
 * the clipboard and show it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using BraroRen.TypograFix.Common;
using BraroRen.TypograFixImpl;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using WindowsFormsControl = System.Windows.Forms.Control;
using Image = System.Windows.Controls.Image;
using Microsoft.Win32;

namespace BraroRen.TypograFix.Pages
{
    public partial class FreeformEditor
    {
        /// <summary>
        /// Frees GDI handles created by Bitmap.GetHbitmap, which makes a new GDI bitmap on every
        /// call that the caller must release.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Only gates the tick handler: the timer keeps firing while this is false, but no render
        /// happens.
        /// </summary>
        public bool Active { get; set; }

        public static readonly DependencyProperty CurrentImageProperty =
            DependencyProperty.Register("CurrentImage", typeof (BitmapSource), typeof (FreeformEditor),
                new UIPropertyMetadata(null));

        /// <summary>
        /// The change callback is empty, so a new Markup value reaches the preview only at the next
        /// timer tick or render-mode toggle.
        /// </summary>
        public static readonly DependencyProperty MarkupProperty =
            DependencyProperty.Register("Markup", typeof (string), typeof (FreeformEditor),
                new UIPropertyMetadata(
                    "Your text here...",
                    MarkupChanged));

        /// <summary>
        /// Selects the branch in UpdatePreview: FreeformText goes through the Generator, and every
        /// other value renders as a directed graph.
        /// </summary>
        public static readonly DependencyProperty RenderModeProperty =
            DependencyProperty.Register("RenderMode", typeof (RenderMode), typeof (FreeformEditor),
                new UIPropertyMetadata(RenderMode.FreeformText));

        public static readonly DependencyProperty ShowOptionsProperty =
            DependencyProperty.Register("ShowOptions", typeof (bool), typeof (FreeformEditor),
                new UIPropertyMetadata(true));

        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, so the render path can
        /// set dependency properties and UI content without dispatching.
        /// </summary>
        private readonly System.Windows.Forms.Timer updateTimer;
        /// <summary>
        /// Used only in freeform mode; each editor has its own generator and conversion options,
        /// unlike the static RasterizationOptions.
        /// </summary>
        private readonly Generator generator;
        private readonly ConversionOptions conversionOptions;

        public FreeformEditor()
        {
            generator = new Generator();
            conversionOptions = new ConversionOptions();
            // Must run before anything touches named elements such as propGrid2, imageSizeRun or
            // lnkToggleRenderMode.
            InitializeComponent();

            // The property is static: the first editor creates the options instance that every
            // editor and both renderers read, and later editors share it.
            if (RasterizationOptions == null)
                RasterizationOptions = new RasterizationOptions();

            Loaded += FreeformEditor_Loaded;
            // The running timer roots the editor, so it stops while the editor is unloaded and
            // starts again when it is loaded.
            Unloaded += (s, a) => updateTimer.Stop();

            updateTimer = new System.Windows.Forms.Timer();
            // 100 ms means up to ten full re-renders a second while Active, whether or not Markup
            // changed.
            updateTimer.Interval = 100;
            updateTimer.Tick += UpdateTimerTick;
            updateTimer.Start();
        }

        /// <summary>
        /// GDI handle behind the current CurrentImage, zero until the first render; SetBitmap
        /// deletes it when the next image arrives.
        /// </summary>
        private IntPtr lastBitmap = IntPtr.Zero;

        ~FreeformEditor()
        {
            updateTimer.Stop();
        }

        public BitmapSource CurrentImage
        {
            get { return (BitmapSource) GetValue(CurrentImageProperty); }
            set { SetValue(CurrentImageProperty, value); }
        }

        public static RasterizationOptions RasterizationOptions { get; set; }

        public string Markup
        {
            get { return (string) GetValue(MarkupProperty); }
            set { SetValue(MarkupProperty, value); }
        }

        public RenderMode RenderMode
        {
            get { return (RenderMode) GetValue(RenderModeProperty); }
            set { SetValue(RenderModeProperty, value); }
        }

        public bool ShowOptions
        {
            get { return (bool) GetValue(ShowOptionsProperty); }
            set { SetValue(ShowOptionsProperty, value); }
        }

        /// <summary>
        /// Width and Height of a BitmapSource are device-independent units, so the message shows
        /// pixel counts only for a 96 dpi image.
        /// </summary>
        private void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            // Nothing has been rendered yet.
            if (CurrentImage == null)
                return;
            Clipboard.SetImage(CurrentImage);
            MessageBox.Show(string.Format("Image with size {0}x{1} has been placed on the clipboard",
                CurrentImage.Width, CurrentImage.Height));
        }

        void FreeformEditor_Loaded(object sender, RoutedEventArgs e)
        {
            updateTimer.Start();
            // The grid edits the shared options object directly, so changes reach the next render
            // of every editor.
            propGrid2.SelectedObject = RasterizationOptions;
        }

        private static void MarkupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnEditorKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Splitting on both CR and LF with RemoveEmptyEntries drops blank lines and the empty
        /// entry between CR and LF, so "a-&gt;b\r\n\r\nb-&gt;c" yields exactly two instructions,
        /// passed in order.
        /// </summary>
        private static void RenderDirectedGraph(FreeformEditor fe, string markup)
        {
            var lines = markup.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            var renderer = new DirectedGraphRenderer(RasterizationOptions);
            foreach (string line in lines)
            {
                renderer.AddInstruction(line);
            }

            // SetBitmap works from its own GDI handle obtained with GetHbitmap, so the Bitmap can
            // be disposed right after.
            using (Bitmap bitmap = renderer.ToBitmap())
            {
                SetBitmap(fe, bitmap);
            }
        }

        private HRESULT RenderFreeformAndSet(FreeformEditor fe, string markup)
        {
            // Whitespace-only markup returns S_OK without rendering, so the previous preview stays
            // on screen.
            if (markup.Trim().Length == 0)
                return HRESULT.S_OK;

            // The text is drawn onto a fixed 1024x1024 canvas; new Bitmap(w, h) is 32bpp ARGB, so
            // the stride passed on is 4096 bytes.
            var size = new Rectangle(0, 0, 1024, 1024);
            using (Bitmap bmp = new Bitmap(size.Width, size.Height))
            {
                System.Drawing.Imaging.BitmapData bitmapData = bmp.LockBits(size, System.Drawing.Imaging.ImageLockMode.ReadWrite,
                    bmp.PixelFormat);

                HRESULT result = NativeMethods
                    .RenderMarkup(
                        bitmapData.Scan0,
                        markup,
                        bitmapData.Width,
                        bitmapData.Height,
                        bitmapData.Stride,
                        RasterizationOptions.PrimaryFont,
                        RasterizationOptions.PrimaryFontSize,
                        false,
                        false,
                        false,
                        true,
                        false,
                        0,
                        10, 20);

                // The bits must be unlocked before Crop and GetHbitmap can read the bitmap; the
                // native result is returned after the image is set whatever its value.
                bmp.UnlockBits(bitmapData);

                // The Bitmap returned by Crop, not the full canvas, becomes the preview; both are
                // disposed once SetBitmap has its handle.
                using (Bitmap croppedBitmap = FlowBasedRenderer.Crop(bmp, true))
                {
                    SetBitmap(fe, croppedBitmap);
                }

                return result;
            }
        }

        /// <summary>
        /// The previous handle is deleted first and the new one stored, so at most one handle per
        /// editor is held between renders.
        /// </summary>
        private static void SetBitmap(FreeformEditor freeformEditor, System.Drawing.Bitmap bitmap)
        {

            if (freeformEditor.lastBitmap != IntPtr.Zero)
            {
                DeleteObject(freeformEditor.lastBitmap);
            }
        
            try
            {
                freeformEditor.lastBitmap = bitmap.GetHbitmap();
                // Int32Rect.Empty converts the whole bitmap, and FromEmptyOptions keeps its size.
                freeformEditor.CurrentImage =
                    Imaging.CreateBitmapSourceFromHBitmap(freeformEditor.lastBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty,
                                                          BitmapSizeOptions.FromEmptyOptions());

                freeformEditor.imageSizeRun.Content = string.Format("{0}x{1}", freeformEditor.CurrentImage.Width, freeformEditor.CurrentImage.Height);
            }
            catch
            {
            }
        }

        private void ToggleRenderMode(object sender, RoutedEventArgs e)
        {
            // Anything other than DirectedGraph switches to DirectedGraph, so after this line the
            // mode is always one of the two cases below.
            RenderMode = RenderMode == RenderMode.DirectedGraph ? RenderMode.FreeformText : RenderMode.DirectedGraph;

            string caption = string.Empty;
            switch (RenderMode)
            {
                case RenderMode.FreeformText:
                    caption = "Freeform Text";
                    break;
                case RenderMode.DirectedGraph:
                    caption = "Directed Graph";
                    break;
            }
            ((Run) lnkToggleRenderMode.Inlines.FirstInline).Text = caption;

            // Re-renders immediately, even when Active is false.
            UpdatePreview(this, Markup);
        }

        private void UpdatePreview(FreeformEditor fe, string markup)
        {
            switch (fe.RenderMode)
            {
                case RenderMode.FreeformText:
                    ConversionStatus conversionStatus;
                    string htmlExtract;
                    // The conversion status and HTML extract are discarded; only the generated
                    // text is used.
                    var processedText = generator.Generate(markup, conversionOptions, 5000, false, out conversionStatus,
                                                           out htmlExtract);
                    // HtmlDecode turns entities in the generated text back into characters, for
                    // example "&amp;" into "&", before the native renderer draws it.
                    this.RenderFreeformAndSet(fe, System.Net.WebUtility.HtmlDecode(processedText));
                    break;
                default:
                    RenderDirectedGraph(fe, markup);
                    break;
            }
        }

        private void UpdateTimerTick(object sender, EventArgs e)
        {
            if (Active)
            {
                UpdatePreview(this, Markup);
            }
        }

        private void UploadFile(object sender, RoutedEventArgs e)
        {
            var fileDialog = new OpenFileDialog();
            if (fileDialog.ShowDialog() == true)
            {
                // EndsWith here is case-sensitive, so "IMAGE.PNG" is skipped silently; matching
                // files are sent as raw bytes without re-encoding.
                if (fileDialog.FileName.EndsWith(".png"))
                {
                    using (TypograFix.UploadServiceSoapClient uploadServiceSoapClient = new TypograFix.UploadServiceSoapClient())
                    {
                        var uploadImage = uploadServiceSoapClient.UploadImage(File.ReadAllBytes(fileDialog.FileName), App.ConversionOptions.ImageUploadApiKey);
                        Clipboard.SetText(uploadImage);
                        MessageBox.Show(uploadImage);
                    }
                }
            }
        }

        /// <summary>
        /// Uploads thisImage when it is non-null, otherwise orThisBitmap. Either one is encoded as
        /// a JPEG at quality 100. Exceptions, including both arguments being null, are shown in an
        /// ExceptionMessageBox instead of propagating.
        /// </summary>
        private void UploadImage(BitmapSource thisImage, Bitmap orThisBitmap)
        {
            try
            {
                var jpegBitmapEncoder = new JpegBitmapEncoder();
                BitmapFrame bitmapFrame;

                if (thisImage != null)
                {
                    bitmapFrame = BitmapFrame.Create(thisImage);
                }
                else
                {
                    // The Bitmap goes through a temporary GDI handle spanning its full size; the
                    // handle is deleted once the frame has been created from it.
                    IntPtr bitmapHandle = orThisBitmap.GetHbitmap();
                    System.Windows.Int32Rect sourceRect = new System.Windows.Int32Rect(0, 0, orThisBitmap.Width, orThisBitmap.Height);
                    BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(
                        bitmapHandle, IntPtr.Zero, sourceRect, BitmapSizeOptions.FromEmptyOptions());

                    bitmapFrame = BitmapFrame.Create(source);
                    DeleteObject(bitmapHandle);
                }

                jpegBitmapEncoder.Frames.Add(bitmapFrame);
                jpegBitmapEncoder.QualityLevel = 100;

                using (var stream = new MemoryStream())
                {
                    jpegBitmapEncoder.Save(stream);

                    using (TypograFix.UploadServiceSoapClient uploadServiceSoapClient = new TypograFix.UploadServiceSoapClient())
                    {
                        var uploadImage = uploadServiceSoapClient.UploadImage(stream.ToArray(), App.ConversionOptions.ImageUploadApiKey);
                        Clipboard.SetText(uploadImage);

                        MessageBox.Show(uploadImage);
                    }
                }
            }
            catch (Exception ex)
            {
                Microsoft.SqlServer.MessageBox.ExceptionMessageBox exceptionMessageBox =
                    new Microsoft.SqlServer.MessageBox.ExceptionMessageBox(ex);
                exceptionMessageBox.Show(null);
            }
        }

        /// <summary>
        /// CopyPixels does no format conversion, so the source is first converted to 4 bytes per
        /// pixel in premultiplied ARGB order. For 800x600 the stride is 3200 and the buffer is
        /// 1,920,000 bytes.
        /// </summary>
        static Bitmap GetBitmap(BitmapSource source)
        {
            source = new FormatConvertedBitmap(source, System.Windows.Media.PixelFormats.Pbgra32, null, 0);
            Bitmap bmp = new Bitmap(
              source.PixelWidth,
              source.PixelHeight,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            System.Drawing.Imaging.BitmapData data = bmp.LockBits(
              new System.Drawing.Rectangle(System.Drawing.Point.Empty, bmp.Size),
              System.Drawing.Imaging.ImageLockMode.WriteOnly,
              System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            source.CopyPixels(
              System.Windows.Int32Rect.Empty,
              data.Scan0,
              data.Height * data.Stride,
              data.Stride);
            // The caller owns the returned Bitmap and must dispose it.
            bmp.UnlockBits(data);
            return bmp;
        }

        private void UploadFromClipboard(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsImage())
            {
                // The clipboard image is uploaded uncropped through the BitmapSource branch of
                // UploadImage.
                UploadImage(Clipboard.GetImage(), null);
            }
            else
            {
                MessageBox.Show("There is no image in the clipboard.");
            }
        }

        private void UploadFromClipboardCropped(object sender, RoutedEventArgs e)
        {
            if (Clipboard.ContainsImage())
            {
                // The clipboard image is copied into a System.Drawing bitmap so it can be cropped,
                // then uploaded through the Bitmap branch of UploadImage.
                using (Bitmap clipboardBitmap = GetBitmap(Clipboard.GetImage()))
                {
                    using (Bitmap croppedBitmap = FlowBasedRenderer.Crop(clipboardBitmap))
                    {
                        UploadImage(null, croppedBitmap);
                    }
                }
            }
            else
            {
                MessageBox.Show("There is no image in the clipboard.");
            }
        }

        void UploadGenerated(object sender, RoutedEventArgs e)
        {
            var jpegBitmapEncoder = new JpegBitmapEncoder();
            // Uploads the current preview with the same JPEG encoding as UploadImage, but without
            // its exception handler.
            jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(CurrentImage));
            jpegBitmapEncoder.QualityLevel = 100;

            using (var stream = new MemoryStream())
            {
                jpegBitmapEncoder.Save(stream);

                using (TypograFix.UploadServiceSoapClient uploadServiceSoapClient =
                    new TypograFix.UploadServiceSoapClient())
                {
                    var uploadImage = uploadServiceSoapClient.UploadImage(stream.ToArray(),
                                                                          App.ConversionOptions.ImageUploadApiKey);
                    Clipboard.SetText(uploadImage);
                    MessageBox.Show(uploadImage);
                }
            }
        }
    }
}
