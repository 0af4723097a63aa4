/*
 * Runs a login loop at startup, keeping the app alive until the user logs in or cancels. Each pass
 * creates a fresh DialogLogin, placed where the last one closed. Cancelling ends the app. A
 * language switch closes the dialog with false and sets IsLanguageChange, so the loop opens the
 * dialog again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;


namespace WpfLocalize
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
  {
    protected override void OnStartup( StartupEventArgs e )
    {
      base.OnStartup( e );
      // Without this, the default mode would shut the app down once the dialog, its only window,
      // closes.
      this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

      // -1 marks that no dialog has been shown yet, so the first one keeps its default placement.
      Point lastPosition = new Point(-1, -1);
      bool? dialogResult;

      do
      {
        DialogLogin win = new DialogLogin();

        if (lastPosition.X != -1)
        {
          win.Left = lastPosition.X;
          win.Top = lastPosition.Y;
        }

        //show dialog
        dialogResult = win.ShowDialog();
        if (!dialogResult.GetValueOrDefault() && dialogResult.HasValue && !win.IsLanguageChange)
        {
          System.Windows.Application.Current.Shutdown();
          return;
        }
        lastPosition.X = win.Left;
        lastPosition.Y = win.Top;

      } while (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue);

      // After login, closing the main window (StartupUri) in any way ends the app.
      this.ShutdownMode = ShutdownMode.OnLastWindowClose;
    }
  }
}
