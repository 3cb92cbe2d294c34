namespace BraroRen.TypograFix.Pages
{
    /// <summary>
    /// Interaction logic for HierarchicalEditor.xaml
    /// </summary>
    public partial class HierarchicalEditor
    {
        public HierarchicalEditor()
        {
            // Builds the element tree declared in HierarchicalEditor.xaml; must run before members
            // are used.
            InitializeComponent();
        }   
    }
}
