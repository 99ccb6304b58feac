/*
 * Collects one value for each distinct query parameter variable before a query runs.
 * InitializeGrid groups the incoming parameters by their Value string into queryParameters and
 * adds one RsDataParameter per distinct variable to Collection, starting with an empty value. It
 * then shows one row per variable. Edits in the third column are checked against every parameter
 * in that variable's group, and failures appear as row error text. Each edit is then copied into
 * the matching Collection entry, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ReportingServices.DataProcessing;

namespace XUDataExtension
{
    using QueryParameterDictionary = Dictionary<string, List<QueryDesignerParameter>>;

    public partial class DynamicParameterValuesForm : Form
    {
        private DataGridView grid;
        private Panel panel2;
        private Button btnCancel;
        private Button btnOk;
        private Panel panel1;
        private Label lblInfo;
        /// <summary>
        /// Keys are parameter Value strings; each list holds every parameter sharing that variable,
        /// and validation runs against the whole list.
        /// </summary>
        private readonly QueryParameterDictionary queryParameters = new QueryParameterDictionary();
        /// <summary>
        /// Holds exactly one entry per key of queryParameters; grid_CellValueChanged keeps its
        /// values in step with the Value column.
        /// </summary>
        public readonly RsDataParametersCollection Collection = new RsDataParametersCollection();

        public DynamicParameterValuesForm()
        {
            InitializeComponent();
            // Closing by any route other than btnOk_Click leaves the result as Cancel.
            DialogResult = DialogResult.Cancel;

            // The handlers depend on this column order: they read the variable name from index 0
            // and ignore edits below index 2.
            grid.Columns.Add(
                new DataGridViewTextBoxColumn
                {
                    Name = "QueryParameter",
                    ReadOnly = true,
                    HeaderText = "Query Parameter"
                }
            );

            grid.Columns.Add(
                new DataGridViewTextBoxColumn
                {
                    Name = "Usage",
                    ReadOnly = true,
                    DefaultCellStyle =
                    {
                        WrapMode = DataGridViewTriState.True
                    }
                }
            );

            grid.Columns.Add(
                new DataGridViewTextBoxColumn
                {
                    Name = "Value"
                }
            );
        }

        public void InitializeGrid(IEnumerable<QueryDesignerParameter> runtimeParameters)
        {
            grid.Rows.Clear();
            FillQueryParametersDictionaryAndDataParameterCollection(runtimeParameters);

            foreach (var name in queryParameters.Keys)
            {
                var row = new DataGridViewRow();

                row.Cells.Add(
                    new DataGridViewTextBoxCell
                    {
                        Value = name
                    }
                );

                row.Cells.Add(
                    new DataGridViewTextBoxCell
                    {
                        Value = ParameterUsages(queryParameters[name])
                    }
                );

                row.Cells.Add(
                    new DataGridViewTextBoxCell
                    {
                        Value = string.Empty
                    }
                );

                grid.Rows.Add(row);
                // The row just added is at RowCount - 1, and checking it against an empty string
                // shows errors before the user types anything.
                ValidateParameters(grid.RowCount - 1, name, string.Empty);
            }
        }

        private static string ParameterUsages(IEnumerable<QueryDesignerParameter> queryParameters)
        {
            // For example, "Id" described as "customer" and "Key" described as "order" give "Id
            // (customer)\r\nKey (order)", which the wrapping Usage column displays on two lines.
            return string.Join(
                "\r\n",
                queryParameters.Select(param => param.Name + " (" + param.Description + ")")
            );
        }

        private void FillQueryParametersDictionaryAndDataParameterCollection(IEnumerable<QueryDesignerParameter> runtimeParameters)
        {
            foreach (var param in runtimeParameters)
            {
                // For parameters whose Values are "a", "b" and "a", Collection gets only a and b,
                // while queryParameters["a"] gets two parameters.
                if (queryParameters.ContainsKey(param.Value))
                {
                    queryParameters[param.Value].Add(param);
                    continue;
                }

                Collection.Add(new RsDataParameter() { ParameterName = param.Value, Value = "" });
                queryParameters[param.Value] = new List<QueryDesignerParameter>() { param };
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Columns 0 and 1 are read-only, so only Value edits are copied.
            if (e.ColumnIndex < 2) return;

            var name = grid[0, e.RowIndex].Value.ToString();
            var parameter = Collection.Items.First(param => param.ParameterName == name);

            // An empty or null cell is stored as "" rather than null.
            parameter.Value = grid[e.ColumnIndex, e.RowIndex]?.Value?.ToString() ?? "";
        }

        private void grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (e.ColumnIndex < 2) return;

            // AddErrorToErrorText appends, so the previous messages are cleared first.
            grid.Rows[e.RowIndex].ErrorText = "";

            var name = grid[0, e.RowIndex].Value.ToString();
            // FormattedValue is the pending text, which is checked before it is committed;
            // e.Cancel is never set, so a failing value still commits and only shows an error.
            var value = e.FormattedValue.ToString();

            ValidateParameters(e.RowIndex, name, value);
            AutoResizeGrid();
        }

        private void ValidateParameters(int rowIndex, string name, string value)
        {
            // Each failure is caught separately, so a row can list one message for every usage
            // that rejects the value.
            foreach (var param in queryParameters[name])
            {
                try
                {
                    ValidateParameter(param, value);
                }
                catch (Exception ex)
                {
                    AddErrorToErrorText(rowIndex, ex);
                }
            }
        }

        private void AutoResizeGrid()
        {
            grid.AutoResizeColumns();
        }

        private void AddErrorToErrorText(int rowIndex, Exception ex)
        {
            // The first message is set on its own, and later ones follow on new lines.
            if (grid.Rows[rowIndex].ErrorText == string.Empty)
                grid.Rows[rowIndex].ErrorText = ex.Message;
            else
                grid.Rows[rowIndex].ErrorText += "\r\n" + ex.Message;
        }

        private static void ValidateParameter(QueryDesignerParameter param, string value)
        {
            param.Validate(value);

            // Beyond param.Validate, "Number" needs an int, so "12.5" fails, and "Flag" needs
            // "true" or "false" in any case, so "yes" fails; other types only get param.Validate.
            switch (param.Type)
            {
                case "Number" when !int.TryParse(value, out _):
                case "Flag" when !bool.TryParse(value, out _):
                    throw new CommandTextValueInvalid(value, param.Type);
            }
        }

        /// <summary>
        /// Refits column widths when the form first appears and after each user resize.
        /// </summary>
        private void WindowResizeListener(object sender, EventArgs e) => AutoResizeGrid();
    }
}
