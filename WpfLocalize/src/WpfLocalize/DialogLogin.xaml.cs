/*
 * Login dialog that enables its login button only while both the user and password fields are
 * filled, and returns true on login. Clicking a flag image switches the thread cultures, reloads
 * the merged resource dictionaries and closes with false and IsLanguageChange set, so the caller
 * can reopen it in the new language.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Globalization;

namespace WpfLocalize
{
  /// <summary>
  /// Interaction logic for DialogLogin.xaml
  /// </summary>
  public partial class DialogLogin : Window
  {
    public string User { get; set; }
    public string Password { get; set; }
    public bool IsLanguageChange { get; set; }

    public DialogLogin()
    {
      InitializeComponent();
      this.IsLanguageChange = false;

      this.tbUser.Text = "Login";
      this.tbPass.Password = "Login";

      // The text is looked up once here, so an open dialog keeps its old text until it is
      // recreated.
      this.label1.Content = this.FindResource("LoginExample");
    }

    private void btCancel_Click( object sender, RoutedEventArgs e )
    {
      this.DialogResult = false;
      this.Close();
    }

    private void btLogin_Click( object sender, RoutedEventArgs eventArgs )
    {
      this.User = this.tbUser.Text;
      this.Password = this.tbPass.Password;

      this.btLogin.IsEnabled = false ;

      this.DialogResult = true;
      this.Close();
    }

    /// <summary>
    /// This and the password handler run the same check, because either field can be the one that
    /// becomes empty.
    /// </summary>
    private void tbUser_TextChanged( object sender, TextChangedEventArgs e )
    {
      if (string.IsNullOrEmpty( this.tbUser.Text ) || string.IsNullOrEmpty( this.tbPass.Password ))
      {
        this.btLogin.IsEnabled = false;
        return ;
      }
      this.btLogin.IsEnabled = true;
    }

    private void tbPass_PasswordChanged( object sender, RoutedEventArgs e )
    {
      if (string.IsNullOrEmpty( this.tbUser.Text ) || string.IsNullOrEmpty( this.tbPass.Password ))
      {
        this.btLogin.IsEnabled = false;
        return;
      }
      this.btLogin.IsEnabled = true;
    }

    private void btGb_MouseDown( object sender, MouseButtonEventArgs e )
    {
      Image image = sender as Image;

      if (image != null && image.Tag != null)
      {
        // Tag must hold a culture name; a name CultureInfo does not accept throws here.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo((string)image.Tag);
        Thread.CurrentThread.CurrentCulture = new CultureInfo((string)image.Tag);

        // The sources are copied first because the collection is cleared before each dictionary is
        // loaded again from the same Source.
        List<Uri> languages = new List<Uri>();
        foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
          languages.Add(item.Source);

        Application.Current.Resources.MergedDictionaries.Clear();

        foreach (Uri item in languages)
        {
          ResourceDictionary res = new ResourceDictionary();
          res.Source = item;
          Application.Current.Resources.MergedDictionaries.Add(res);
        }

        // Tells the App loop to show a new dialog instead of shutting down on this false result.
        IsLanguageChange = true;
        DialogResult = false;
        Close();
      }
    }

  }
}
