/*
 * A WinForms control for picking an extraction, editing its runtime parameters in three grids and
 * previewing or running it, with every data operation delegated to the parent designer. Refreshing
 * fills the combo box from parent.UpdateExtractions, and selecting an entry calls
 * parent.SelectExtractionByName and then loads the parameters into runtimeParameters. Grid edits
 * are written straight into those parameter objects, found by row position, and the read-only
 * query text is re-rendered from runtimeParameters.CommandText after each change. Preview and Run
 * execute parent.Command, may first prompt for parameterized values, and afterwards reset the
 * command's parameters and the temporary preview flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;

namespace XUDataExtension
{
    public partial class QueryDesignerControl : UserControl
    {
        /// <summary>
        /// Source of extraction names, runtime parameters and the command; all loading and
        /// executing goes through it.
        /// </summary>
        private readonly RsQueryDesigner parent;
        /// <summary>
        /// Latest result of parent.UpdateRuntimeParameters, replaced on each selection; grid
        /// handlers and RunPreview read it, so they assume an extraction has been loaded.
        /// </summary>
        private RsQueryDesigner.UpdateRuntimeParametersResult runtimeParameters;

        public QueryDesignerControl(RsQueryDesigner parent)
        {
            this.parent = parent;
            // Columns are added only after InitializeComponent, because the grids do not exist
            // before it.
            InitializeComponent();
            InitializeDataGridView(gridExtractionParameters);
            InitializeDataGridView(gridConnectionParameters);
            InitializeDataGridView(gridCustomParameters);
        }

        /// <summary>
        /// Fixed column order: 0–3 read-only text, 4 the behavior combo, 5 the editable value; the
        /// validating, key and resize handlers rely on indexes 4 and 5.
        /// </summary>
        private static void InitializeDataGridView(DataGridView grid)
        {
            grid.Columns.Add(CreateDataGridViewReadonlyTextColumn("Name"));
            grid.Columns.Add(CreateDataGridViewReadonlyTextColumn("Description"));
            grid.Columns.Add(CreateDataGridViewReadonlyTextColumn("Type"));
            grid.Columns.Add(CreateDataGridViewReadonlyTextColumn("Default"));
            grid.Columns.Add(CreateDataGridViewBehaviorColumn("Behavior"));
            grid.Columns.Add("Value", "Value");
        }
        /// <summary>
        /// Lists every ParameterBehavior value, and ValueType makes the cell hold the enum rather
        /// than its name as text.
        /// </summary>
        private static DataGridViewComboBoxColumn CreateDataGridViewBehaviorColumn(string name)
        {
            return new DataGridViewComboBoxColumn
            {
                Name = name,
                DataSource = Enum.GetValues(typeof(ParameterBehavior)),
                ValueType = typeof(ParameterBehavior)
            };
        }
        private static DataGridViewTextBoxColumn CreateDataGridViewReadonlyTextColumn(string name)
        {
            return new DataGridViewTextBoxColumn { Name = name, ReadOnly = true };
        }

        private void btnRefreshExtractions_Click(object sender, EventArgs e) => UpdateExtractions();
        private void QueryDesignerControl_Paint(object sender, PaintEventArgs e)
        {
        }

        /// <summary>
        /// The previous name is read before the combo box is cleared so it can be reselected; both
        /// groups stay disabled until a selection loads parameters successfully.
        /// </summary>
        public void UpdateExtractions()
        {
            string lastExtractionName = parent.CurrentExtractionName;
            groupOptions.Enabled = false;
            groupPreview.Enabled = false;
            cbxExtraction.Items.Clear();

            // The button is disabled while the parent call runs and re-enabled on both the success
            // and the failure path.
            DisableRefreshButton();
            RsQueryDesigner.UpdateExtractionsResult result = parent.UpdateExtractions();

            if (!result.WasSuccessful) {
                var messages = BuildRefreshExtractionErrorMessage(result.Error);
                DisplayErrorMessage(string.Join("\r\n", messages));
                EnableRefreshButton();
                return;
            }

            HideErrorMessagePanel();
            EnableRefreshButton();
            FillExtractionsComboBox(result.ExtractionNames, lastExtractionName);
        }

        /// <summary>
        /// Reselects the previous extraction by exact name, which raises SelectedIndexChanged and
        /// reloads parameters; e.g. names A, B, C with previous B selects index 1. With duplicates
        /// the last match wins; with no match the list drops open for the user.
        /// </summary>
        private void FillExtractionsComboBox(string[] resultExtractionNames, string lastExtractionName)
        {
            int lastIndexAt = -1;
            cbxExtraction.BeginUpdate();
            for (int i = 0; i < resultExtractionNames.Length; i++) {
                string name = resultExtractionNames[i];
                cbxExtraction.Items.Add(name);
                if (name == lastExtractionName) lastIndexAt = i;
            }
            cbxExtraction.EndUpdate();
            if (lastIndexAt >= 0)
                cbxExtraction.SelectedIndex = lastIndexAt;
            else
                cbxExtraction.DroppedDown = true;
        }

        /// <summary>
        /// An AggregateException gives one "TypeName: message" line per inner exception, and Handle
        /// returns true for each so nothing is rethrown; any other exception gives only its
        /// message.
        /// </summary>
        private static IEnumerable<string> BuildRefreshExtractionErrorMessage(Exception e)
        {
            var messages = new List<string>();
            if (e is AggregateException aggregate) {
                aggregate.Handle((exception) => {
                    messages.Add($"{exception.GetType().Name}: {exception.Message}");
                    return true;
                });
                return messages;
            }

            messages.Add(e.Message);
            return messages;

        }
        private void EnableRefreshButton()
        {
            btnRefreshExtractions.Text = "Refresh";
            btnRefreshExtractions.Enabled = true;
        }

        private void DisableRefreshButton()
        {
            btnRefreshExtractions.Text = "Refreshing...";
            btnRefreshExtractions.Enabled = false;
        }

        /// <summary>
        /// The parent must switch extraction before the parameters are fetched, since
        /// UpdateRuntimeParameters asks the parent for the current one.
        /// </summary>
        private void cbxExtraction_SelectedIndexChanged(object sender, EventArgs e)
        {
            parent.SelectExtractionByName(cbxExtraction.SelectedItem.ToString());
            UpdateRuntimeParameters();
        }

        private void UpdateRuntimeParameters()
        {
            runtimeParameters = parent.UpdateRuntimeParameters();
            // On failure the grids are emptied and the groups disabled; the query text keeps its
            // previous contents.
            if (!runtimeParameters.WasSuccessful) {
                // Reuses the extraction error formatter, so parameter failures look the same.
                var messages = BuildRefreshExtractionErrorMessage(runtimeParameters.Error);
                DisplayErrorMessage(string.Join("\r\n", messages));
                gridExtractionParameters.Rows.Clear();
                gridConnectionParameters.Rows.Clear();
                gridCustomParameters.Rows.Clear();
                groupOptions.Enabled = false;
                groupPreview.Enabled = false;

            } else {

                FillDataGridViewWithParameters(gridExtractionParameters, runtimeParameters.ExtractionParameters);
                FillDataGridViewWithParameters(gridConnectionParameters, runtimeParameters.SourceParameters);
                FillDataGridViewWithParameters(gridCustomParameters, runtimeParameters.CustomParameters);

                // The query string is shown as an escaped URI.
                textBoxQueryString.Text = EscapeUriString(runtimeParameters.CommandText);

                groupOptions.Enabled = true;
                groupPreview.Enabled = true;
            }
        }

        /// <summary>
        /// Uri.EscapeUriString leaves '#' as it is, so it is replaced afterwards: "a#b" becomes
        /// "a%23b". The collection is null for normal rendering and holds the dialog values during
        /// a preview.
        /// </summary>
        private static string EscapeUriString(CommandText commandText, RsDataParametersCollection collection = null)
        {
            return Uri.EscapeUriString(commandText.ToQueryString(collection)).Replace("#", "%23");
        }

        /// <summary>
        /// One row per parameter in enumeration order; QueryParameterAtGridRow depends on that
        /// order matching.
        /// </summary>
        private static void FillDataGridViewWithParameters(DataGridView grid, IEnumerable<QueryDesignerParameter> parameters)
        {
            grid.Rows.Clear();

            foreach (var parameter in parameters)
            {
                grid.Rows.Add(CreateDataGridViewRow(parameter));
            }

            AutoResizeParameterGridColumns(grid);
        }

        /// <summary>
        /// After auto-sizing, the behavior combo column is given a fixed width of 134; grids with
        /// fewer than five columns are left as sized.
        /// </summary>
        private static void AutoResizeParameterGridColumns(DataGridView grid)
        {
            grid.AutoResizeColumns();
            if (grid.ColumnCount < 5) return;
            grid.Columns[4].Width = 134;
        }

        /// <summary>
        /// Cells follow the column order from InitializeDataGridView. A parameter that fails
        /// Validate is still added, with the exception message as the row's error text.
        /// </summary>
        private static DataGridViewRow CreateDataGridViewRow(QueryDesignerParameter parameter)
        {
            var row = new DataGridViewRow();
            row.Cells.Add(CreateDataGridViewTextBoxCell(parameter.Name));
            row.Cells.Add(CreateDataGridViewTextBoxCell(parameter.Description));
            row.Cells.Add(CreateDataGridViewTextBoxCell(parameter.Type));
            row.Cells.Add(CreateDataGridViewTextBoxCell(parameter.Default));
            row.Cells.Add(CreateDataGridViewBehaviorComboBoxCell(parameter.Behavior));
            row.Cells.Add(CreateDataGridViewTextBoxCell(parameter.Value));

            try
            {
                parameter.Validate();
            }
            catch (Exception ex)
            {
                row.ErrorText = ex.Message;
            }

            return row;
        }
        private static DataGridViewTextBoxCell CreateDataGridViewTextBoxCell(string value) => new DataGridViewTextBoxCell { Value = value };
        /// <summary>
        /// The cell gets the same enum data source as its column, so the stored enum value matches
        /// an item in the list.
        /// </summary>
        private static DataGridViewComboBoxCell CreateDataGridViewBehaviorComboBoxCell(ParameterBehavior value)
        {
            var cell = new DataGridViewComboBoxCell();
            cell.Value = value;
            cell.ValueType = typeof(ParameterBehavior);
            cell.DataSource = Enum.GetValues(typeof(ParameterBehavior));
            return cell;
        }

        /// <summary>
        /// Only the behavior and value columns are editable, so other columns are skipped. The new
        /// value is written into the parameter before validation; a failure only sets the row error
        /// text and never cancels the edit.
        /// </summary>
        private void gridParameters_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex < 4) return;

            var grid = sender as DataGridView;
            // Cleared first so an error from an earlier value does not stay after a valid edit.
            grid.Rows[e.RowIndex].ErrorText = "";
            var param = QueryParameterAtGridRow(grid, e.RowIndex);
            var value = e.FormattedValue.ToString();

            try
            {
                ApplyCellValueToQueryDesignerParameter(e.ColumnIndex, param, value);
                param.Validate();
            }
            catch (Exception ex)
            {
                grid.Rows[e.RowIndex].ErrorText = ex.Message;
            }
            textBoxQueryString.Text = EscapeUriString(runtimeParameters.CommandText);
            AutoResizeParameterGridColumns(grid);
        }
        /// <summary>
        /// Column 4 takes an enum name, and Enum.Parse throws on an unknown one, which the caller
        /// shows as a row error; any other column sets Value.
        /// </summary>
        private static void ApplyCellValueToQueryDesignerParameter(int column, QueryDesignerParameter parameter, string value)
        {
            if (column == 4) {
                parameter.Behavior = (ParameterBehavior)Enum.Parse(typeof(ParameterBehavior), value);
                return;
            }
            parameter.Value = value;
        }

        private void btnPreview_Click(object sender, EventArgs e) => RunPreview(true);

        private void btnRun_Click(object sender, EventArgs e) => RunPreview(false);


        /// <summary>
        /// Preview passes true and temporarily forces the preview parameter; Run passes false and
        /// leaves it unchanged. The steps after the try block run after success, cancel and error
        /// alike, clearing the command's parameters and re-rendering the query without dialog
        /// values.
        /// </summary>
        private void RunPreview(bool runAsPreview = true)
        {
            HideErrorMessagePanel();
            // True only when this call changed the preview parameter, so a value the user set is
            // not undone.
            bool restorePreviewParameter = false;
            if (runAsPreview)
                restorePreviewParameter = SetPreviewParameterIfNotAlreadySet();

            List<QueryDesignerParameter> parameterized = ParameterizedRuntimeParameters();

            try
            {
                if (parameterized.Count > 0)
                    ShowDynamicParameterValuesFormAndApplyValuesIfNotCanceled(parameterized);

                using (var reader = parent.Command.ExecuteReader(CommandBehavior.SingleResult))
                    DisplayPreview(reader);
            }
            catch (ApplicationException) { } //Since we cancel the preview by throwing an ApplicationException
            catch (Exception ex)
            {
                DisplayErrorMessage($"There was an error running the Extraction preview: {ex.Message} ({ex.GetType().Name})\r\nAttempted query: {textBoxQueryString.Text}");
            }

            (parent.Command as RsCommand).Parameters = new RsDataParametersCollection();
            if (restorePreviewParameter) RestorePreviewParameter();
            textBoxQueryString.Text = EscapeUriString(runtimeParameters.CommandText);
        }

        /// <summary>
        /// Parameterized entries from extraction, source and custom groups, in that order; the
        /// dialog is shown only when there is at least one.
        /// </summary>
        private List<QueryDesignerParameter> ParameterizedRuntimeParameters() =>
            runtimeParameters.ExtractionParameters.Concat(runtimeParameters.SourceParameters).Concat(runtimeParameters.CustomParameters)
                .Where(param => param.Behavior == ParameterBehavior.Parameterized).ToList();

        /// <summary>
        /// Cancelling throws, which aborts RunPreview before execution. Otherwise the entered
        /// values both render the query text and become the command's parameters for ExecuteReader.
        /// </summary>
        private void ShowDynamicParameterValuesFormAndApplyValuesIfNotCanceled(List<QueryDesignerParameter> parameterized)
        {
            using (var dynamicParameterValuesForm = new DynamicParameterValuesForm())
            {
                dynamicParameterValuesForm.InitializeGrid(parameterized);
                DialogResult dynamicParameterValuesFormResult = dynamicParameterValuesForm.ShowDialog(this);
                if (dynamicParameterValuesFormResult == DialogResult.Cancel) throw new ApplicationException("You have canceled the preview.");

                textBoxQueryString.Text = EscapeUriString(runtimeParameters.CommandText, dynamicParameterValuesForm.Collection);
                (parent.Command as RsCommand).Parameters = dynamicParameterValuesForm.Collection;
            }
        }

        /// <summary>
        /// Resets the same way as DEL on a row: Default behavior with an empty value.
        /// </summary>
        private void RestorePreviewParameter()
        {
            var param = runtimeParameters.ExtractionParameters.First((p) => p.Name == "preview");
            param.Behavior = ParameterBehavior.Default;
            param.Value = "";
        }
        /// <summary>
        /// Requires an extraction parameter named exactly "preview", since First throws otherwise,
        /// and this call runs outside RunPreview's try block. A non-Default behavior counts as
        /// user-set and is left alone.
        /// </summary>
        private bool SetPreviewParameterIfNotAlreadySet()
        {
            var param = runtimeParameters.ExtractionParameters.First((p) => p.Name == "preview");
            if (param.Behavior != ParameterBehavior.Default) return false;
            param.Value = "True";
            param.Behavior = ParameterBehavior.Constant;
            return true;
        }

        /// <summary>
        /// Old rows and columns are cleared before rebuilding from the reader's schema; if reading
        /// fails midway, the rows already added stay and the error is shown.
        /// </summary>
        private void DisplayPreview(IDataReader reader)
        {
            gridPreview.SuspendLayout();
            gridPreview.Rows.Clear();
            gridPreview.Columns.Clear();
            try
            {
                CreatePreviewColumns(reader);
                while (reader.Read()) CreatePreviewRow(reader);
            }
            catch (Exception ex)
            {
                DisplayErrorMessage($"{ex.GetType().Name}: {ex.Message}");
            }
            gridPreview.AutoResizeColumns();
            gridPreview.ResumeLayout();
        }

        private void CreatePreviewRow(IDataReader reader)
        {
            var row = new DataGridViewRow();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Raw field values are stored without formatting.
                row.Cells.Add(new DataGridViewTextBoxCell { Value = reader.GetValue(i) });
            }
            gridPreview.Rows.Add(row);
        }

        private void CreatePreviewColumns(IDataReader reader)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // Name and header both come from the field name; ValueType follows the reader's
                // field type.
                gridPreview.Columns.Add(new DataGridViewTextBoxColumn {
                    Name = reader.GetName(i),
                    HeaderText = reader.GetName(i),
                    ValueType = reader.GetFieldType(i)
                });
            }
        }

        /// <summary>
        /// The extraction panel grows to 145 to make room for the error box; HideErrorMessagePanel
        /// shrinks it back to 75.
        /// </summary>
        private void DisplayErrorMessage(string message)
        {
            tbErrors.Text = message;
            panelExtraction.Height = 145;
            panelExtractionError.Show();
            tbErrors.Show();
        }
        private void HideErrorMessagePanel()
        {
            panelExtraction.Height = 75;
            panelExtractionError.Hide();
            tbErrors.Hide();
        }

        /// <summary>
        /// Row index equals position in the matching collection because the grids were filled in
        /// enumeration order; any grid other than the first two is treated as custom.
        /// </summary>
        private QueryDesignerParameter QueryParameterAtGridRow(DataGridView grid, int rowIndex)
        {
            if (grid == gridExtractionParameters) return runtimeParameters.ExtractionParameters.ElementAt(rowIndex);
            if (grid == gridConnectionParameters) return runtimeParameters.SourceParameters.ElementAt(rowIndex);
            return runtimeParameters.CustomParameters.ElementAt(rowIndex);
        }

        /// <summary>
        /// DEL or Backspace resets the whole row's parameter, whichever cell is current; a Y below
        /// zero means no current cell.
        /// </summary>
        private void gridParameters_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back) return;
            var grid = sender as DataGridView;
            if (grid.CurrentCellAddress.Y < 0) return;
            var param = QueryParameterAtGridRow(grid, grid.CurrentCellAddress.Y);

            param.Behavior = ParameterBehavior.Default;
            param.Value = string.Empty;
            grid.Rows[grid.CurrentCellAddress.Y].ErrorText = string.Empty;
            // The cells are set by hand because the grid is not bound to the parameter objects.
            grid.Rows[grid.CurrentCellAddress.Y].Cells[4].Value = param.Behavior;
            grid.Rows[grid.CurrentCellAddress.Y].Cells[5].Value = param.Value;

            textBoxQueryString.Text = EscapeUriString(runtimeParameters.CommandText);
            AutoResizeParameterGridColumns(grid);
        }

        /// <summary>
        /// Every grid is refitted on resize, and the parameter grids get their fixed behavior width
        /// again.
        /// </summary>
        private void QueryDesignerControl_Resize(object sender, EventArgs e)
        {
            gridPreview.AutoResizeColumns();
            AutoResizeParameterGridColumns(gridConnectionParameters);
            AutoResizeParameterGridColumns(gridCustomParameters);
            AutoResizeParameterGridColumns(gridExtractionParameters);
        }
    }
}
