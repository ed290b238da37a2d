/*
 * Shows the distinct stock locations of the current inventory count document in a read-only grid,
 * with one toolbar button that closes the form. The constructor does all the work. It asks Service
 * for the current document and fetches that document's count locations by its doc_entry. It then
 * collapses duplicates, sorts the result and builds a DataTable through GenerateTable. A DataView
 * of that table is bound to the grid after AddStyles has registered a matching table style, and
 * any failure while loading is shown in a message box with the form left open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using control_inventario_ce.Data;
using System.Linq;

namespace control_inventario_ce
{
    public class InventoryCountReadLocations : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.DataGrid locations;
        
        private System.Windows.Forms.ImageList icons;
        
        private System.Windows.Forms.ToolBar toolbar;
        
        private System.Windows.Forms.ToolBarButton volverBtn;
        
        private control_inventario_ce.Service service;
        
        private control_inventario_ce.Data.DocumentItem document;

        /// <summary>
        /// Location rows as returned by the service, replaced in the constructor by the
        /// de-duplicated and sorted list.
        /// </summary>
        List<control_inventario_ce.Data.StockLocationRemote> items;

        /// <summary>
        /// False on a new instance, so the constructor adds the table style exactly once.
        /// </summary>
        bool Loaded;

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(control_inventario_ce.InventoryCountReadLocations));
            this.locations = new System.Windows.Forms.DataGrid();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
            // 
            // locations
            // 
            this.locations.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.locations.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.locations.Location = new System.Drawing.Point(0, 0);
            this.locations.Name = "locations";
            this.locations.Size = new System.Drawing.Size(238, 295);
            this.locations.TabIndex = 0;
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // InventoryCountReadLocations
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.locations);
            this.Name = "InventoryCountReadLocations";
            this.Text = "Locations";
            this.ResumeLayout(false);
        }

        public InventoryCountReadLocations()
        {
            try
            {
                this.InitializeComponent();
                service = new Service();
                document = service.CurrentDocument();
                items = service.GetInventoryCountLocations(document.doc_entry.ToString());
                Dictionary<string, StockLocationRemote> uniqueLocations = new Dictionary<string, StockLocationRemote>();
                foreach (StockLocationRemote item in items)
                {
                    // Keys by BinCode, or by Warehouse when the bin is null or empty, and a later
                    // item with the same key overwrites the earlier one; for example two rows with
                    // bin 01-A1 give one entry, and rows for warehouse 01 with no bin give one
                    // entry keyed 01.
                    uniqueLocations[string.IsNullOrEmpty(item.BinCode) ? item.Warehouse : item.BinCode] = item;
                }
                // Sorts by warehouse, then by bin code within each warehouse.
                items = uniqueLocations.Values.ToList().OrderBy(x => x.Warehouse).ThenBy(x => x.BinCode).ToList();
                DataTable tbl = GenerateTable(items);
                DataView myDataView = new DataView(tbl);
                if (!Loaded)
                {
                    AddStyles();
                    Loaded = true;
                }
                locations.DataSource = myDataView;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by their tooltip text, so this string must match the one set
            // on volverBtn.
            if ((e.Button.ToolTipText == "Volver"))
            {
                this.volver_Click();
            }
        }
        
        private void volver_Click()
        {
            this.Close();
        }

        private void AddStyles()
        {
            DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();
            // Must equal the DataTable name used in GenerateTable, and the column mapping names
            // must equal its column names, or the style is not applied to the bound view.
            dataGridTableStyle.MappingName = "Locations";
            DataGridTextBoxColumn warehouseColumn = new DataGridTextBoxColumn();
            warehouseColumn.MappingName = "Bodega";
            warehouseColumn.HeaderText = "Bodega";
            warehouseColumn.Width = 100;
            dataGridTableStyle.GridColumnStyles.Add(warehouseColumn);
            DataGridTextBoxColumn binColumn = new DataGridTextBoxColumn();
            binColumn.MappingName = "Ubicacion";
            binColumn.HeaderText = "Ubicacion";
            binColumn.Width = 300;
            dataGridTableStyle.GridColumnStyles.Add(binColumn);
            locations.TableStyles.Add(dataGridTableStyle);
        }

        private System.Data.DataTable GenerateTable(List<control_inventario_ce.Data.StockLocationRemote> locations)
        {
            // Builds one read-only string row per location, in list order, with the warehouse
            // under Bodega and the bin code under Ubicacion.
            DataTable table = new DataTable("Locations");
            DataColumn warehouseColumn = new DataColumn();
            warehouseColumn.DataType = System.Type.GetType("System.String");
            warehouseColumn.ColumnName = "Bodega";
            warehouseColumn.Caption = "Bodega";
            warehouseColumn.ReadOnly = true;
            table.Columns.Add(warehouseColumn);
            DataColumn binColumn = new DataColumn();
            binColumn.DataType = System.Type.GetType("System.String");
            binColumn.ColumnName = "Ubicacion";
            binColumn.Caption = "Ubicacion";
            binColumn.ReadOnly = true;
            table.Columns.Add(binColumn);
            DataRow row;
            foreach (StockLocationRemote location in locations)
            {
                row = table.NewRow();
                row["Bodega"] = location.Warehouse;
                row["Ubicacion"] = location.BinCode;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
