/*
 * Lets the user delete entries from a History of favourites. The list box is filled with the same
 * items in the same order, so a list position maps to the same History index. Each deletion
 * changes the caller's History at once, whichever button later closes the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using ScrollOffsetBinding.Resources;

namespace ScrollOffsetBinding
{
    public partial class ChildWindowDelFavorit : ChildWindow
    {
        private History favorites;

        public ChildWindowDelFavorit(History favoritesCtor)
        {
            favorites = favoritesCtor;
            InitializeComponent();
            this.Title = StringLibrary.DelFavoriteTitle;

            foreach (HistoryItem hi in favoritesCtor)
            {
                this.listBoxFavorites.Items.Add(hi);
            }
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void buttonDel_Click(object sender, RoutedEventArgs e)
        {
            if (this.listBoxFavorites.SelectedItem != null)
            {
                // Removal from History comes first, while SelectedIndex still points at the chosen
                // row. Once the item leaves the list box, the selection is gone and the index no
                // longer matches.
                favorites.RemoveAt(this.listBoxFavorites.SelectedIndex);
                HistoryItem hi = (HistoryItem)this.listBoxFavorites.SelectedItem;
                this.listBoxFavorites.Items.Remove(hi);
            }
        }
    }
}
