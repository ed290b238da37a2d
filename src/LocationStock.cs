/*
 * Shows the batch and serial numbers that hold stock at one location of a warehouse. The
 * constructor stores the warehouse and location and starts a one-second timer. The timer's single
 * tick loads the entries through Service, drops those with no positive quantity, and either shows
 * a message for an empty result or binds a styled table to the grid. GenerateTable reads the
 * filtered stock field, so it must run after the filtering step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class LocationStock : System.Windows.Forms.Form
    {
        Service service;
        string LocationCode;
        string Warehouse;
        /// <summary>
        /// Entries from the last load, reduced to those with quantity above zero before the table
        /// is built.
        /// </summary>
        List<BatchSerieNumber> stock;

        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.DataGrid stockList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The timer is enabled right away, so loading starts about one second after the form is
        /// created.
        /// </summary>
        public LocationStock(String warehouse, string location)
        {
            InitializeComponent();
            this.service = new Service();
            this.Warehouse = warehouse;
            this.LocationCode = location;
            this.loading.Visible=true;
            this.stockList.Visible=false;
            this.timer.Tick +=new EventHandler(timer_Tick);
            this.timer.Interval=1000;
            this.timer.Enabled=true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabling the timer first makes this a single load; the form never refreshes on its
            // own.
            this.timer.Enabled = false;
            try
            {
                this.stock = service.GetBatchSeriesByLocation(this.LocationCode,this.Warehouse);

                // Keeps only entries with positive quantity; for example, quantities 5, 0 and -2
                // leave just the entry with 5.
                if (stock.Count > 0)
                {
                    stock = stock.Where(po => po.quantity > 0).ToList();
                }
                // An empty result, either from the service or after filtering, shows the message
                // instead of the grid.
                if(this.stock.Count==0)
                {
                    this.loading.Text="La ubicacion no tiene stock";
                    this.loading.Visible=true;
                    this.stockList.Visible=false;
                    return;
                }

                DataTable table = this.GenerateTable();
                DataView view=new DataView(table);

                // Called once per form because the tick runs only once, so a single table style is
                // added.
                this.AddStyles();
                this.stockList.DataSource=view;
                this.loading.Visible=false;
                this.stockList.Visible=true;

            }catch(WMSConnectionException ex)
            {   
                MessageBox.Show(ex.Message);
                this.loading.Text="Fallo la carga del stock";
                this.loading.Visible=true;
                this.stockList.Visible=false;
            }
            catch(Exception ex)
            {
                this.loading.Text="Fallo la carga del stock: " + ex.Message;
                this.loading.Visible=true;
                this.stockList.Visible=false;
            }
        }

        /// <summary>
        /// Volver is matched by tooltip text and is the only button.
        /// </summary>
        private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if(e.Button.ToolTipText=="Volver")
            {
                this.volver_Click();
            }
        }
        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Table style widths are 50, 200, 400 and 150 pixels, so the grid scrolls horizontally on
        /// the 232-pixel-wide control.
        /// </summary>
        private void AddStyles(){
            //style for data grid
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            // Matches the "Stock" name given to the table in GenerateTable, so these column styles
            // apply to it.
            tableStyle.MappingName = "Stock";
            DataGridTextBoxColumn Qty = new DataGridTextBoxColumn();
            Qty.MappingName="QTY";
            Qty.HeaderText="QTY";
            Qty.Width=50;
            tableStyle.GridColumnStyles.Add(Qty);
            DataGridTextBoxColumn Codigo = new DataGridTextBoxColumn();
            Codigo.MappingName="CODIGO";
            Codigo.HeaderText="CODIGO";
            Codigo.Width=200;
            tableStyle.GridColumnStyles.Add(Codigo);
            DataGridTextBoxColumn Descripcion = new DataGridTextBoxColumn();
            Descripcion.MappingName="DESCRIPCION";
            Descripcion.HeaderText="DESCRIPCION";
            Descripcion.Width=400;
            tableStyle.GridColumnStyles.Add(Descripcion);
            DataGridTextBoxColumn batch = new DataGridTextBoxColumn();
            batch.MappingName="LOTE/SERIE";
            batch.HeaderText="LOTE/SERIE";
            batch.Width=150;
            tableStyle.GridColumnStyles.Add(batch);

            this.stockList.TableStyles.Add(tableStyle);
        }

        /// <summary>
        /// Every column is a read-only string column, so the numeric quantity is stored as text.
        /// </summary>
        private DataTable GenerateTable()
        {
          DataTable dt = new DataTable("Stock");

          DataColumn dc  = new DataColumn();
          dc.DataType=System.Type.GetType("System.String");
          dc.ColumnName="QTY";
          dc.Caption="QTY";
          dc.ReadOnly=true;

          dt.Columns.Add(dc);

          dc  = new DataColumn();
          dc.DataType=System.Type.GetType("System.String");
          dc.ColumnName="CODIGO";
          dc.Caption="CODIGO";
          dc.ReadOnly=true;
          
          dt.Columns.Add(dc);
          
          dc  = new DataColumn();
          dc.DataType=System.Type.GetType("System.String");
          dc.ColumnName="DESCRIPCION";
          dc.Caption="DESCRIPCION";
          dc.ReadOnly=true;
          
          dt.Columns.Add(dc);

          dc  = new DataColumn();
          dc.DataType=System.Type.GetType("System.String");
          dc.ColumnName="LOTE/SERIE";
          dc.Caption="LOTE/SERIE";
          dc.ReadOnly=true;

          dt.Columns.Add(dc);

          
          // Adds one row per remaining entry, in list order.
          if(this.stock!=null)
          {
                foreach(BatchSerieNumber s in this.stock)
                {
                    DataRow dr=dt.NewRow();
                    dr["QTY"]=s.quantity;
                    dr["CODIGO"]=s.itemcode;
                    dr["DESCRIPCION"]=s.itemname;
                    dr["LOTE/SERIE"]=s.number;
                    dt.Rows.Add(dr);
                }
          }

          return dt;
        }

        /// <summary>
        /// Disposes the designer container, which owns the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the toolbar with a single Volver button, the title label and the grid, with the
        /// loading label placed over the grid area.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LocationStock));
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.title = new System.Windows.Forms.Label();
            this.stockList = new System.Windows.Forms.DataGrid();
            this.loading = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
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
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 
            // title
            // 
            this.title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Stock Ubicacion";
            this.title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // stockList
            // 
            this.stockList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stockList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.stockList.Location = new System.Drawing.Point(3, 32);
            this.stockList.Name = "stockList";
            this.stockList.Size = new System.Drawing.Size(232, 236);
            this.stockList.TabIndex = 7;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 172);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.stockList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // LocationStock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "LocationStock";
            this.Text = "Ubicacion";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
