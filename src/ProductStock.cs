/*
 * Shows a product's stock in one warehouse, by batch or serial and location, in a grid. The
 * constructor only sets up the form and starts a timer. When the timer fires, timer_Tick gets the
 * stock locations from the service and drops the empty ones. It then builds a DataTable with
 * GenerateTable and a matching grid style with AddStyles before binding. The loading label and the
 * grid sit in the same spot and are toggled so only one shows, and the label is reused for the
 * empty and error messages.
 */
namespace control_inventario_ce {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using control_inventario_ce.Data;

    public partial class ProductStock : Form {
        private Service service;
        private Product product;
        /// <summary>
        /// Filled by timer_Tick and read by GenerateTable, so the table can only be built after the
        /// service call.
        /// </summary>
        private List<StockLocation> stock;
        private string Warehouse;

        public ProductStock(Product currentProduct, string warehouse) {
            InitializeComponent();
            this.service = new Service();
            this.product = currentProduct;
            this.Warehouse = warehouse;
            this.loading.Visible = true;
            this.stockList.Visible = false;
            this.timer.Tick += new EventHandler(timer_Tick);
            // Delays the load by one second so the form can appear with the loading label showing;
            // the tick turns the timer off, so the load runs once.
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
        }

        private void timer_Tick(object sender, EventArgs e) {
            this.timer.Enabled = false;
            try {
                // Picks the stock kind passed to the service: both flags 0 gives an empty string,
                // manage_batch 1 gives LOTE, and any other nonzero mix, such as batch 0 and serie
                // 1, gives SERIE.
                string manageType = this.product.manage_batch == 0 && this.product.manage_serie == 0
                    ? ""
                    : this.product.manage_batch == 1 ? "LOTE" : "SERIE";
                this.stock = this.service.GetStockLocations(this.product.itemcode, this.Warehouse, manageType);
                if (this.stock.Count > 0) {
                    // Keeps only locations with stock above zero; if every location is zero, the
                    // list ends up empty and the no-stock message below is shown.
                    this.stock = this.stock.Where(location => location.stock > 0).ToList();
                }
                if (this.stock.Count == 0) {
                    this.loading.Text = "El producto no tiene stock";
                    this.loading.Visible = true;
                    this.stockList.Visible = false;
                    return;
                }
                DataTable table = GenerateTable();
                DataView view = new DataView(table);
                AddStyles();
                this.stockList.DataSource = view;
                this.loading.Visible = false;
                this.stockList.Visible = true;
            } catch (WMSConnectionException ex) {
                MessageBox.Show(ex.Message);
                this.loading.Text = "Fallo la carga del stock";
                this.loading.Visible = true;
                this.stockList.Visible = false;
            } catch (Exception ex) {
                this.loading.Text = "Fallo la carga del stock: " + ex.Message;
                this.loading.Visible = true;
                this.stockList.Visible = false;
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
            // Buttons are told apart by tooltip text, so this string must match the one set in
            // InitializeComponent.
            if (e.Button.ToolTipText == "Volver") {
                volver_Click();
            }
        }

        private void volver_Click() {
            this.Close();
        }

        private void AddStyles() {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            // The grid applies this style only when the table name matches the Stock table built
            // by GenerateTable, and each column MappingName must match a DataColumn name in the
            // same way.
            tableStyle.MappingName = "Stock";

            DataGridTextBoxColumn qtyColumn = new DataGridTextBoxColumn();
            qtyColumn.MappingName = "QTY";
            qtyColumn.HeaderText = "QTY";
            qtyColumn.Width = 50;
            tableStyle.GridColumnStyles.Add(qtyColumn);

            DataGridTextBoxColumn batchColumn = new DataGridTextBoxColumn();
            batchColumn.MappingName = "LOTE/SERIE";
            batchColumn.HeaderText = "LOTE/SERIE";
            batchColumn.Width = 150;
            tableStyle.GridColumnStyles.Add(batchColumn);

            DataGridTextBoxColumn positionColumn = new DataGridTextBoxColumn();
            positionColumn.MappingName = "UBICACION";
            positionColumn.HeaderText = "UBICACION";
            positionColumn.Width = 300;
            tableStyle.GridColumnStyles.Add(positionColumn);

            this.stockList.TableStyles.Add(tableStyle);
        }

        private DataTable GenerateTable() {
            DataTable table = new DataTable("Stock");

            DataColumn qtyColumn = new DataColumn();
            // All three columns hold strings, so the numeric stock value is stored in a text
            // column.
            qtyColumn.DataType = Type.GetType("System.String");
            qtyColumn.ColumnName = "QTY";
            qtyColumn.Caption = "QTY";
            qtyColumn.ReadOnly = true;
            table.Columns.Add(qtyColumn);

            DataColumn batchColumn = new DataColumn();
            batchColumn.DataType = Type.GetType("System.String");
            batchColumn.ColumnName = "LOTE/SERIE";
            batchColumn.Caption = "LOTE/SERIE";
            batchColumn.ReadOnly = true;
            table.Columns.Add(batchColumn);

            DataColumn positionColumn = new DataColumn();
            positionColumn.DataType = Type.GetType("System.String");
            positionColumn.ColumnName = "UBICACION";
            positionColumn.Caption = "UBICACION";
            positionColumn.ReadOnly = true;
            table.Columns.Add(positionColumn);

            if (this.stock != null) {
                DataRow row;
                foreach (StockLocation location in this.stock) {
                    row = table.NewRow();
                    row["QTY"] = location.stock;
                    row["LOTE/SERIE"] = location.batchserie;
                    row["UBICACION"] = location.position;
                    table.Rows.Add(row);
                }
            }
            return table;
        }
    }
}
