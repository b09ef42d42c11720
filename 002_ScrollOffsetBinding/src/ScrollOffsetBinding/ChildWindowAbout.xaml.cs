/*
 * Fills the about dialog's labels and two hyperlink targets from the localized string resources,
 * and closes with a true result when OK is pressed.
 */
using System.Windows;
using System.Windows.Controls;
using ScrollOffsetBinding.Resources;
using System;

namespace ScrollOffsetBinding
{
    public partial class ChildWindowAbout : ChildWindow
    {
        public ChildWindowAbout()
        {
            InitializeComponent();

            this.labelPhotographer2.Content = StringLibrary.AboutPhotographer;
            this.labelPhotographer.Content = StringLibrary.AboutPhotgrapherTxt;
            // UriKind.Absolute makes the Uri constructor throw if the resource string is not a
            // full absolute address, so the dialog would fail to open.
            this.hyperlinkButtonHomepage.NavigateUri = new Uri(StringLibrary.AboutPhotgrapherUrl, UriKind.Absolute);

            this.labelControl2.Content = StringLibrary.AboutControl;

            this.hyperlinkButtonHelp.NavigateUri = new Uri(StringLibrary.AboutHelpUrl, UriKind.Absolute);

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

    }
}
