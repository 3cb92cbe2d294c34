namespace BraroRen.TypograFix.Pages
{
    /// <summary>
    /// Interaction logic for LinePatternGenerator.xaml
    /// </summary>
    public partial class LinePatternGenerator
    {
        public LinePatternGenerator()
        {
            InitializeComponent();
        }
    }
}
