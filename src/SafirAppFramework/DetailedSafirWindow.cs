/*
 * Turns a SafirAppDefinition into one window with a module list, a read-only grid of the chosen
 * module's records and an edit form, all backed by a SafirDataStore file under the user's
 * application-data folder. Choosing a module runs ShowModule, which rebuilds the grid columns and
 * form inputs from the field definitions and then calls Refresh. Refresh reloads the grid, the
 * count text and each module's count in the list. Selecting a grid row loads it through LoadForm,
 * which keeps it in editing so that Save replaces that record instead of adding one. Theme changes
 * go through static members found on the running Application by reflection, and Paint then
 * recolours.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace SafirAppFramework
{
    public class DetailedSafirWindow : Window
    {
        private readonly SafirAppDefinition definition;
        private readonly SafirDataStore store;
        private readonly ListBox moduleList = new ListBox { Width = 240 };
        private readonly TextBlock moduleTitle = new TextBlock { FontSize = 20, FontWeight = FontWeights.Bold };
        private readonly TextBlock moduleSubtitle = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock metric = new TextBlock { FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 8, 0, 8) };
        private readonly DataGrid grid = new DataGrid { AutoGenerateColumns = false, IsReadOnly = true, SelectionMode = DataGridSelectionMode.Single, Height = 320 };
        private readonly TextBlock workflowHint = new TextBlock { FontStyle = FontStyles.Italic, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 8) };
        private readonly WrapPanel form = new WrapPanel();
        /// <summary>
        /// Form inputs keyed by field key; Save reads back exactly these keys, so a saved record
        /// holds one entry per field of the shown module.
        /// </summary>
        private readonly Dictionary<string, Control> inputs = new Dictionary<string, Control>();
        private readonly Button newButton = new Button { Padding = new Thickness(12, 4, 12, 4), Margin = new Thickness(0, 0, 8, 0) };
        private readonly Button themeButton = new Button { Padding = new Thickness(12, 4, 12, 4), VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// The module currently shown, set by ShowModule and read by Refresh, LoadForm, Save and
        /// delete; the constructor sets it by selecting index 0.
        /// </summary>
        private SafirModuleDefinition module;
        /// <summary>
        /// The stored record the form was loaded from, or null for a new one; store.Save matches it
        /// by reference to decide between replacing and adding.
        /// </summary>
        private Dictionary<string, string> editing;

        public DetailedSafirWindow(SafirAppDefinition definition)
        {
            this.definition = definition;
            // The store reads the whole data file here, once, from
            // ApplicationData\AppName\DataFileName.
            store = new SafirDataStore(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), definition.AppName, definition.DataFileName));
            Title = $"{definition.AppName} {definition.AppVersion}";
            Width = 1280;
            Height = 800;

            var header = new DockPanel { Margin = new Thickness(16) };
            DockPanel.SetDock(themeButton, Dock.Right);
            header.Children.Add(themeButton);
            // AccentColor must be a string BrushConverter accepts, such as a colour name or
            // #RRGGBB; otherwise the conversion throws and the window is not built.
            header.Children.Add(new StackPanel
            {
                Children =
                {
                    new TextBlock { Text = definition.Brand, FontSize = 24, FontWeight = FontWeights.Bold, Foreground = (Brush)new BrushConverter().ConvertFromString(definition.AccentColor) },
                    new TextBlock { Text = definition.Title, FontSize = 16 },
                    new TextBlock { Text = definition.Subtitle },
                }
            });

            var saveButton = new Button { Content = "Kaydet", Padding = newButton.Padding, Margin = newButton.Margin };
            var deleteButton = new Button { Content = "Sil", Padding = newButton.Padding };
            var root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            DockPanel.SetDock(moduleList, Dock.Left);
            root.Children.Add(header);
            root.Children.Add(moduleList);
            root.Children.Add(new ScrollViewer
            {
                Content = new StackPanel
                {
                    Margin = new Thickness(16),
                    Children = { moduleTitle, moduleSubtitle, metric, grid, workflowHint, form, new StackPanel { Orientation = Orientation.Horizontal, Children = { newButton, saveButton, deleteButton } } }
                }
            });
            Content = root;

            // One empty item per module, in the same order as definition.Modules, so a list index
            // maps straight to a module; Refresh fills in their text.
            foreach (var _ in definition.Modules)
            {
                moduleList.Items.Add(new ListBoxItem { Padding = new Thickness(8) });
            }

            // Looks the module up by list index, which works because the items were added in
            // module order.
            moduleList.SelectionChanged += (s, e) => ShowModule(definition.Modules[moduleList.SelectedIndex]);
            grid.SelectionChanged += (s, e) =>
            {
                // The pattern skips a null SelectedItem, as when Refresh clears the selection, so
                // the form is only reloaded for a real row.
                if (grid.SelectedItem is Dictionary<string, string> record)
                {
                    LoadForm(record);
                }
            };
            // Clears the selection and loads a blank record with fresh autonumber values.
            newButton.Click += (s, e) => Refresh(null);
            saveButton.Click += (s, e) => Save();
            deleteButton.Click += (s, e) =>
            {
                if (grid.SelectedItem is Dictionary<string, string> record)
                {
                    // Removal is by reference, which works because the grid item is the same
                    // dictionary object held in the store's list.
                    store.Delete(module.Key, record);
                    Refresh(null);
                }
            };
            themeButton.Click += (s, e) =>
            {
                // Calls a static SetTheme on the app's Application type with the opposite of the
                // current state; if no such method exists, nothing is invoked and Paint just
                // re-reads the same theme.
                Application.Current.GetType().GetMethod("SetTheme")?.Invoke(null, new object[] { !IsDarkTheme });
                Paint();
            };

            // Paint runs before a module is chosen so the first view is already coloured; setting
            // SelectedIndex to 0 fires SelectionChanged, which shows the first module.
            Paint();
            moduleList.SelectedIndex = 0;
        }

        /// <summary>
        /// True only when the Application type has a static IsDarkTheme that returns boolean true;
        /// a missing property or any other value counts as light.
        /// </summary>
        private bool IsDarkTheme => Application.Current.GetType().GetProperty("IsDarkTheme")?.GetValue(null) is true;

        private void Paint()
        {
            var dark = IsDarkTheme;
            // One new brush per call is shared by the window, the list, the grid and its rows.
            var background = new SolidColorBrush(dark ? Color.FromRgb(30, 30, 46) : Colors.White);
            var foreground = dark ? Brushes.WhiteSmoke : Brushes.Black;
            Background = background;
            Foreground = foreground;

            foreach (var control in new Control[] { moduleList, grid })
            {
                control.Background = background;
                control.Foreground = foreground;
            }

            grid.RowBackground = background;
            // The button names the theme it switches to, not the one in use.
            themeButton.Content = dark ? "Açık Tema" : "Koyu Tema";
        }

        private void ShowModule(SafirModuleDefinition shown)
        {
            module = shown;
            moduleTitle.Text = module.Title;
            moduleSubtitle.Text = module.Subtitle;
            workflowHint.Text = module.WorkflowHint;
            newButton.Content = $"Yeni {module.SingularName}";
            // Columns, inputs and form are cleared together so they always hold exactly the
            // current module's fields.
            grid.Columns.Clear();
            form.Children.Clear();
            inputs.Clear();

            foreach (var field in module.Fields)
            {
                // The binding path [key] reads the record dictionary's indexer, so each cell shows
                // that field's stored string; the double Width becomes a fixed pixel column width.
                grid.Columns.Add(new DataGridTextColumn { Header = field.Label, Width = field.Width, Binding = new Binding($"[{field.Key}]") });

                // The field type picks the editor: autonumber gets a read-only box filled from
                // NewRecord, select a drop-down over Options, date a date picker; any other type,
                // money included, gets a plain text box.
                Control input = field.Type switch
                {
                    "autonumber" => new TextBox { IsReadOnly = true },
                    "select" => new ComboBox { ItemsSource = field.Options },
                    "date" => new DatePicker(),
                    _ => new TextBox(),
                };
                input.Width = 200;
                inputs[field.Key] = input;
                // Required fields get a trailing asterisk on their label; the real check happens
                // in store.Save.
                form.Children.Add(new StackPanel
                {
                    Margin = new Thickness(0, 0, 12, 8),
                    Children = { new TextBlock { Text = field.Required ? $"{field.Label} *" : field.Label }, input }
                });
            }

            // Opens the module with no row selected and a blank form.
            Refresh(null);
        }

        private void Refresh(Dictionary<string, string> selected)
        {
            // GetRecords returns the store's own list object, so the grid shows the stored data
            // itself.
            var records = store.GetRecords(module.Key);
            // Needed because the same list object comes back each time; assigning an equal
            // reference would not make the grid re-read its rows.
            grid.ItemsSource = null;
            grid.ItemsSource = records;
            metric.Text = $"{module.MetricLabel}: {records.Count}";

            // Every module's count is recomputed after any change; asking for a module seen for
            // the first time also makes the store hold an empty list for it.
            for (var i = 0; i < definition.Modules.Count; i++)
            {
                ((ListBoxItem)moduleList.Items[i]).Content = $"{definition.Modules[i].Title} ({store.GetRecords(definition.Modules[i].Key).Count})";
            }

            // Selecting the just-saved record fires grid.SelectionChanged, which calls LoadForm
            // and sets editing to it, so a second Save replaces it instead of adding a copy.
            grid.SelectedItem = selected;

            // With null, the selection handler loads nothing, so the blank form is loaded here.
            if (selected == null)
            {
                LoadForm(null);
            }
        }

        private void LoadForm(Dictionary<string, string> record)
        {
            editing = record;
            // A new record carries only autonumber values; every other field falls back to an
            // empty string below.
            var values = record ?? store.NewRecord(module);

            foreach (var (key, input) in inputs)
            {
                var value = values.GetValueOrDefault(key) ?? "";

                switch (input)
                {
                    case ComboBox comboBox:
                        // IndexOf gives -1 for a value not among the options, which leaves the
                        // drop-down with no selection.
                        comboBox.SelectedIndex = comboBox.Items.IndexOf(value);
                        break;
                    case DatePicker datePicker:
                        // Dates are kept as Turkish-culture text; text that does not parse clears
                        // the picker instead of throwing.
                        datePicker.SelectedDate = DateTime.TryParse(value, SafirDataStore.Turkish, DateTimeStyles.None, out var date) ? date : null;
                        break;
                    case TextBox textBox:
                        textBox.Text = value;
                        break;
                }
            }
        }

        private void Save()
        {
            // Builds a new dictionary from the inputs, so the saved record is a fresh object, not
            // the one in editing; dates are written in the Turkish short date pattern that
            // LoadForm parses, and the read-only autonumber box passes its number through.
            var record = inputs.ToDictionary(i => i.Key, i => i.Value switch
            {
                ComboBox comboBox => comboBox.SelectedItem as string ?? "",
                DatePicker datePicker => datePicker.SelectedDate?.ToString("d", SafirDataStore.Turkish) ?? "",
                _ => ((TextBox)i.Value).Text,
            });
            // Returns null on success, or a message naming the first invalid field.
            var error = store.Save(module, record, editing);

            if (error != null)
            {
                // On refusal the form keeps what the user typed and editing stays as it was.
                MessageBox.Show(error, definition.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Refresh(record);
            }
        }
    }
}
