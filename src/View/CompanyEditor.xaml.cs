/*
 * Dialog for editing company details, bound directly to a UserEditor. OK closes it with a true
 * result. CheckBank looks up the BIK typed into Bikbox through BankRepository. If a bank is found
 * and the user agrees, it fills the bank name box with name and city and the account box with the
 * ks field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BankInfo;

namespace Manager.View
{
    /// <summary>
    /// Логика взаимодействия для CompanyEditor.xaml
    /// </summary>
    public partial class CompanyEditor
    {
        public CompanyEditor(UserEditor userEditor)
        {
            InitializeComponent();
            // The form edits the caller's UserEditor through bindings, so changes are made on that
            // object as the user types.
            DataContext = userEditor;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// This is async void because it is an event handler; the awaited lookup does not block the
        /// UI, and the code after the await runs back on the UI thread, so it can set the text
        /// boxes.
        /// </summary>
        private async void CheckBank(object sender, RoutedEventArgs e)
        {
            var bank = new BankRepository();
            // The trimmed text is sent, but the messages below show Bikbox.Text untrimmed.
            var result = await bank.CheckBik(Bikbox.Text.Trim());
            // A null result means no bank was found, so the user is warned and the form is left
            // unchanged.
            if (result == null)
            {
                MessageBox.Show($@"Информации о банке с БИК {Bikbox.Text} не найдено", @"", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                return;
            }
            // Answering No leaves the fields as they were.
            if (MessageBox.Show($"БИК {Bikbox.Text} соответствует банку {result.name}\n" + @"Заполнить форму информацией об этом банке?", @"Есть информация", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // For example, name "A" and city "B" give "A, B".
            BankNameBox.Text = result.name + @", " + result.city;
            BankAccauntBox.Text = result.ks;
        }
    }
}
