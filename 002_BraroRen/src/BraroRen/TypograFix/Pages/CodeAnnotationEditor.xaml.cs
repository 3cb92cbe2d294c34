/*
 * Control that turns code markup into a bitmap preview whenever its Markup or ProgrammingLanguage
 * property changes. The markup is formatted and converted, rendered to an image file through the
 * shared App.ConversionOptions, and loaded as a GDI bitmap. The control then exposes the bitmap to
 * its XAML through CurrentImage. It holds one GDI handle at a time and deletes the previous handle
 * before storing a new one.
 */
namespace BraroRen.TypograFix.Pages
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Common;
    using TypograFixImpl;
    using System.Runtime.InteropServices;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for CodeAnnotationEditor.xaml
    /// </summary>
    public partial class CodeAnnotationEditor : UserControl
    {
        /// <summary>
        /// GDI bitmap handle behind the current CurrentImage. The garbage collector does not free
        /// GDI handles, so each one is released through DeleteObject.
        /// </summary>
        private IntPtr lastBitmap = IntPtr.Zero;

        /// <summary>
        /// Native release of the HBITMAP handles created by GetHbitmap.
        /// </summary>
        [
      DllImport("gdi32.dll")
        ]
        public static extern bool DeleteObject(IntPtr hObject);

        private static void UpdateRendering(DependencyObject d,
                                            DependencyPropertyChangedEventArgs e)
        {
            var editor = d as CodeAnnotationEditor;
            var theMarkup = editor.Markup;

            // Text from the first "%%%%" onward is not rendered. For example, "int x;%%%%note"
            // renders as "int x;".
            if(theMarkup.Contains("%%%%")) {
                var parts = theMarkup.Split(new[] {"%%%%"}, StringSplitOptions.None);
                theMarkup = parts[0];
            }

            // The formatted result is HTML-encoded source. It is converted back to markup, its
            // "<insertionpoint>" tags are removed, and the fixed "[Consolas][12]" prefix is put in
            // front.
            var s = Generator.CodeFormat(theMarkup, string.Empty, '#', App.ConversionOptions);
            s = "[Consolas][12]" + HtmlEncodedSourceCodeToMarkupConverter.Convert(s).Replace("<insertionpoint>", string.Empty);
            // Returns a file path, and the rendered image is loaded from that file below.
            // Rendering runs synchronously on every property change.
            var result = Generator.RegenerateFreeformImage(App.ConversionOptions,
                                                           s, int.MaxValue, false);
            var bitmap = (Bitmap) System.Drawing.Image.FromFile(result);

            try
            {
                // The old handle is deleted before the new one is stored, so only one HBITMAP is
                // held per editor.
                if (editor.lastBitmap != IntPtr.Zero)
                {
                    DeleteObject(editor.lastBitmap);
                }
                editor.lastBitmap = bitmap.GetHbitmap();

                editor.CurrentImage =  Imaging.CreateBitmapSourceFromHBitmap(editor.lastBitmap,
                                                                IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // GetHbitmap creates a separate GDI bitmap, so the managed Bitmap can be disposed
                // while the handle stays in use.
                bitmap.Dispose();
            }
        }

        #region ProgrammingLanguage DependencyProperty
        public ProgrammingLanguage ProgrammingLanguage
        {
            get { return (ProgrammingLanguage) GetValue(ProgrammingLanguageProperty); }
            set { SetValue(ProgrammingLanguageProperty, value); }
        }

        /// <summary>
        /// Registers UpdateRendering as the change callback, so changing the language redraws the
        /// preview.
        /// </summary>
        public static readonly DependencyProperty ProgrammingLanguageProperty =
            DependencyProperty.Register("ProgrammingLanguage",
                                        typeof(ProgrammingLanguage),
                                        typeof(CodeAnnotationEditor),
                                        new UIPropertyMetadata(ProgrammingLanguage.CSharp,
                                                               UpdateRendering));

        #endregion

        #region CurrentImage DependencyProperty

        public BitmapSource CurrentImage
        {
            get { return (BitmapSource) GetValue(CurrentImageProperty); }
            set { SetValue(CurrentImageProperty, value); }
        }

        public static readonly DependencyProperty CurrentImageProperty =
            DependencyProperty.Register("CurrentImage", typeof(BitmapSource),
                                        typeof(CodeAnnotationEditor),
                                        new UIPropertyMetadata(null));

        #endregion

        #region Markup DependencyProperty
        public string Markup
        {
            get { return (string) GetValue(MarkupProperty); }
            set { SetValue(MarkupProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string, which keeps the string operations in UpdateRendering from
        /// seeing null unless a caller sets it to null.
        /// </summary>
        public static readonly DependencyProperty MarkupProperty =
            DependencyProperty.Register("Markup", typeof(string),
                                        typeof(CodeAnnotationEditor),
                                        new UIPropertyMetadata(string.Empty, UpdateRendering));
        #endregion

        #region Active auto-implemented property
        public bool Active { get; set; }
        #endregion
        public CodeAnnotationEditor()
        {
            InitializeComponent();
        }

        private static void SetBitmap(CodeAnnotationEditor editor, Bitmap bitmap)
        {
            if (editor.lastBitmap != IntPtr.Zero)
            {
                DeleteObject(editor.lastBitmap);
            }

            try
            {
                editor.lastBitmap = bitmap.GetHbitmap();

                editor.CurrentImage =
                    Imaging.CreateBitmapSourceFromHBitmap(editor.lastBitmap,
                                                          IntPtr.Zero, Int32Rect.Empty,
                                                          BitmapSizeOptions.FromEmptyOptions())
                    ;
            }
            catch
            {
            }
        }
    }
}
