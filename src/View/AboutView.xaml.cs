namespace PrideRen.Ui.View
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView
    {
        /// <summary>
        /// This starts as an empty string, so reads never see null.
        /// </summary>
        private string _InvokeId = string.Empty;

  
    }
}
