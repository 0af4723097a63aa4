/*
 * Main window shown after login; its close button ends the application.
 */
using System.Windows;
using System.Windows.Controls;

namespace WpfLocalize
{
  /// <summary>
  /// Interaction logic for WindowMain.xaml
  /// </summary>
  public partial class WindowMain : Window
  {
    public WindowMain()
    {
      InitializeComponent();
      this.label1.Content = this.FindResource("Congratulations");
    }

    private void btClose_Click( object sender, RoutedEventArgs e )
    {
      this.Close();
      // Called explicitly so the app ends even if other windows remain open.
      System.Windows.Application.Current.Shutdown();
    }
  }
}
