/*
 * Dialog that lets the user pick one panorama from a grid. The grid is filtered by a "new only"
 * checkbox, a region combo filled from the first category, and a search text that matches title or
 * category name. The constructor restores the previous choices from the shared SelPanoSettings
 * object and builds the filtered list. Every change to a filter control rebuilds the grid's
 * ItemsSource through UpdatePanoList. OK or a double-click writes the choices back into the same
 * SelPanoSettings instance and closes with DialogResult true. SelectPanorama sets a flag that the
 * LayoutUpdated handler consumes once, so the selected row is scrolled into view only after the
 * grid has laid it out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PanoControlsBaseData;


using ScrollOffsetBinding.Resources;

namespace ScrollOffsetBinding
{
    public partial class ChildWindowSelPano : ChildWindow
    {
        /// <summary>
        /// Column indices used to set the translated headers, so they must follow the column order
        /// declared for the grid.
        /// </summary>
        const int ColumnLocation = 0;
        const int ColumnHeight = 1;
        const int ColumnCat1 = 2;
        const int ColumnOnlineDate = 3;

        DataPanoList panoList;
        SelPanoSettings selPanoSettings;
        DataCats dataCats;
        /// <summary>
        /// Set by SelectPanorama and cleared after one ScrollIntoView, so the scroll happens on the
        /// next layout pass only and not on every later layout.
        /// </summary>
        bool ensureVisibilitySelectedItem;

        public DataPano SelectedPano
        {
            get { return (DataPano)this.dataGridPano.SelectedItem; }
        }

        public ChildWindowSelPano(DataPanoList panoListCtor, SelPanoSettings selPanoSettingsCtor, DataCats dataCatsCtor)
        {
            this.panoList = panoListCtor;
            this.selPanoSettings = selPanoSettingsCtor;
            this.dataCats = dataCatsCtor;

            // Must run before any control is touched, because the grid, combo, checkbox and text
            // box are created here.
            this.InitializeComponent();

            this.LoadCat1(this.selPanoSettings.SelCat1);
            this.checkBoxNewPanos.IsChecked = this.selPanoSettings.NewPanosOnly;

            // --- translate SelPanoWindow -------------------------------------
            this.Title = StringLibrary.SelPanoTitle;
            this.dataGridPano.Columns[ChildWindowSelPano.ColumnLocation].Header = StringLibrary.SelPanoColumnLocation;
            this.dataGridPano.Columns[ChildWindowSelPano.ColumnHeight].Header = StringLibrary.SelPanoColumnHeight;
            this.dataGridPano.Columns[ChildWindowSelPano.ColumnCat1].Header = StringLibrary.SelPanoColumnCat1;
            this.dataGridPano.Columns[ChildWindowSelPano.ColumnOnlineDate].Header = StringLibrary.SelPanoColumnOnlineDate;
            // --- translate SelPanoWindow -------------------------------------

            if (!string.IsNullOrWhiteSpace(this.selPanoSettings.SearchText))
            {
                // The handler is detached so that restoring the search text does not refilter and
                // auto-select the first title match before the saved panorama is selected below.
                this.textBoxSearch.TextChanged -= this.textBoxSearch_TextChanged;
                this.textBoxSearch.Text = this.selPanoSettings.SearchText;
                this.textBoxSearch.SelectAll();
                this.textBoxSearch.TextChanged += this.textBoxSearch_TextChanged;
            }

            // Filtering must come first, because the grid can only select a panorama that is in
            // its current ItemsSource.
            this.UpdatePanoList();
            this.SelectPanorama(this.selPanoSettings.SelPano);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.dataGridPano.SelectedItem != null)
            {
                this.selPanoSettings.NewPanosOnly = this.checkBoxNewPanos.IsChecked.Value;

                // -1 stores "all regions". Index 0 of the combo is the plain "all regions" string,
                // so only an index above 0 holds a DataCatItem that can be cast.
                this.selPanoSettings.SelCat1 = -1;
                if (this.comboBoxCat1.SelectedItem != null && this.comboBoxCat1.SelectedIndex > 0)
                {
                    DataCatItem selItem = (DataCatItem)this.comboBoxCat1.SelectedItem;
                    if (selItem != null)
                    {
                        this.selPanoSettings.SelCat1 = selItem.Nr;
                    }
                }

                if (this.SelectedPano != null)
                {
                    this.selPanoSettings.SelPano = this.SelectedPano;
                }

                this.selPanoSettings.SearchText = this.textBoxSearch.Text;

                this.DialogResult = true;

                return;
            }

            // Without a selection the dialog stays open and only shows the message.
            MessageBox.Show(StringLibrary.SelPanoMessage1);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



        private void checkBoxNewPanos_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdatePanoList();
        }

        private void checkBoxNewPanos_Unchecked(object sender, RoutedEventArgs e)
        {
            this.UpdatePanoList();
        }

        /// <summary>
        /// After refiltering, selects the first visible panorama whose title contains the text,
        /// ignoring case through ToUpper. Empty text still selects the first row, because IndexOf
        /// of an empty string returns 0.
        /// </summary>
        private void textBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.UpdatePanoList();
            string dataUpper = this.textBoxSearch.Text.ToUpper();
            string panoTitle;
            foreach (DataPano currPano in this.dataGridPano.ItemsSource)
            {
                panoTitle = currPano.Title.ToUpper();
                if (panoTitle.IndexOf(dataUpper) >= 0)
                {
                    this.dataGridPano.SelectedItem = currPano;
                    return;
                }
            }
        }

        private void dataGridPano_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // When a double-click is detected, it commits the same way as the OK button, including
            // the message when no row is selected.
            bool doubleClicked = MouseButtonHelper.IsDoubleClick(sender, e);
            if (doubleClicked)
            {
                if (this.dataGridPano.SelectedItem != null)
                {
                    this.selPanoSettings.NewPanosOnly = this.checkBoxNewPanos.IsChecked.Value;

                    this.selPanoSettings.SelCat1 = -1;
                    if (this.comboBoxCat1.SelectedItem != null && this.comboBoxCat1.SelectedIndex > 0)
                    {
                        DataCatItem selItem = (DataCatItem)this.comboBoxCat1.SelectedItem;
                        if (selItem != null)
                        {
                            this.selPanoSettings.SelCat1 = selItem.Nr;
                        }
                    }

                    if (this.SelectedPano != null)
                    {
                        this.selPanoSettings.SelPano = this.SelectedPano;
                    }                    

                    this.selPanoSettings.SearchText = this.textBoxSearch.Text;

                    this.DialogResult = true;

                    return;
                }

                MessageBox.Show(StringLibrary.SelPanoMessage1);
            }
        }



        /// <summary>
        /// Each assignment may raise its own change handler, which already refilters. The final
        /// call covers the case where no value actually changed.
        /// </summary>
        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {
            this.textBoxSearch.Text = string.Empty;
            this.checkBoxNewPanos.IsChecked = false;
            this.comboBoxCat1.SelectedIndex = 0;

            this.UpdatePanoList();
        }

        private void UpdateCount(int countOverAll, int countVisible)
        {
            // With 80 panoramas in total and 12 shown, the label reads the count text followed by
            // "12 / 80".
            this.labelCount.Content = StringLibrary.SelPanoCount + " " + countVisible.ToString() + " / " + countOverAll.ToString();
        }

        /// <summary>
        /// Requires at least one loaded category, because dataCats[0] is read. Entry 0 is the "all
        /// regions" string and the first category's items follow in list order. A number that
        /// matches no item, such as -1, falls back to index 0.
        /// </summary>
        private void LoadCat1(int selectedItemNr)
        {
            DataCatItem selItem = null;

            this.comboBoxCat1.Items.Clear();
            this.comboBoxCat1.Items.Add(StringLibrary.SelPanoAllRegions);

            if (this.dataCats[0] != null)
            {                
                foreach (DataCatItem currCatItem in this.dataCats[0].Items)
                {
                    this.comboBoxCat1.Items.Add(currCatItem);
                    if (currCatItem.Nr == selectedItemNr)
                    {
                        selItem = currCatItem;
                    }
                }
            }

            if (selItem != null)
            {
                this.comboBoxCat1.SelectedItem = selItem;
            }
            else
            {
                this.comboBoxCat1.SelectedIndex = 0;
            }
        }

        private void comboBoxCat1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdatePanoList();
        }

        /// <summary>
        /// Rebuilds the grid's rows from the full list each time. When no filter is active, the
        /// grid is bound to panoList itself and not to a copy.
        /// </summary>
        private void UpdatePanoList()
        {
            bool onlyNewPanos = this.checkBoxNewPanos.IsChecked.Value;

            // no additional filter selected - show all
            if (!onlyNewPanos && this.comboBoxCat1.SelectedIndex == 0 && string.IsNullOrWhiteSpace(this.textBoxSearch.Text))
            {
                this.dataGridPano.ItemsSource = this.panoList;                
                this.UpdateCount(this.panoList.Count, this.panoList.Count);
                return;
            }

            // convert filter to upper case
            string filterByTitle = this.textBoxSearch.Text;
            if (!string.IsNullOrWhiteSpace(filterByTitle))
            {
                filterByTitle = filterByTitle.ToUpper();
            }

            DataPanoList panoFiltered = new DataPanoList();
            bool addThisItem;
            foreach (DataPano currPano in this.panoList)
            {
                addThisItem = true;

                // only new panoramas
                if (onlyNewPanos && !currPano.NewPano)                
                {
                    addThisItem = false;                    
                }

                // category
                if (addThisItem && this.comboBoxCat1.SelectedIndex != 0)
                {
                    DataCatItem catSelItem = (DataCatItem)this.comboBoxCat1.SelectedItem;
                    if (catSelItem != null)
                    {
                        // An item with a positive Parent is a sub-region and needs an exact Cat1
                        // match. Otherwise the panorama is kept if its Cat1 is the selected item
                        // or one of its direct children. For example, selecting root region 3
                        // keeps Cat1 3 and Cat1 7 when item 7 has Parent 3.
                        if (catSelItem.Parent > 0)
                        {
                            if (currPano.Cat1 != catSelItem.Nr)
                            {
                                addThisItem = false;
                            }
                        }
                        else
                        {
                            if (!this.dataCats[0].IsMemberOf(catSelItem, currPano.Cat1))
                            {
                                addThisItem = false;
                            }
                        }
                    }
                }

                // title - upper case search in title
                if (addThisItem && !string.IsNullOrWhiteSpace(filterByTitle))
                {
                    string panoTitleUpper = currPano.Title.ToUpper();
                    string catNameUpper = currPano.Cat1Name.ToUpper();
                    
                    // A panorama is dropped only when neither its title nor its category name
                    // contains the search text.
                    if (panoTitleUpper.IndexOf(filterByTitle) < 0 && catNameUpper.IndexOf(filterByTitle) < 0)
                    {
                        addThisItem = false;
                    }
                }

                if (addThisItem)
                {
                    panoFiltered.Add(currPano);
                }
            }

            // Assigning a new list replaces the rows, so the previous selection is lost unless it
            // is set again.
            this.dataGridPano.ItemsSource = panoFiltered;

            this.UpdateCount(this.panoList.Count, panoFiltered.Count);
        }

        /// <summary>
        /// A null argument leaves both the selection and the flag unchanged. The scroll is deferred
        /// to LayoutUpdated, because the row may not exist yet when this runs.
        /// </summary>
        public void SelectPanorama(DataPano selPano)
        {
            if (selPano != null)
            {
                this.dataGridPano.SelectedItem = selPano;
                this.ensureVisibilitySelectedItem = true;
            }
        }

        private void dataGridPano_LayoutUpdated(object sender, EventArgs e)
        {
            // If the selection is null, for example because the panorama was filtered out, the
            // flag stays set until a later layout finds a selection.
            if (this.dataGridPano.SelectedItem != null && this.ensureVisibilitySelectedItem)
            {
                this.dataGridPano.ScrollIntoView(this.dataGridPano.SelectedItem, null);
                this.ensureVisibilitySelectedItem = false;
            }
        }
    }
}
