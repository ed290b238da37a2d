/*
 * Shows the count lines recorded so far for the current inventory document and lets the user add,
 * edit, delete or finish them through other forms. Every time the form is activated it checks that
 * a pending document still exists, then arms a short timer whose single tick loads the lines
 * through Service, builds a DataTable and binds it to the grid. The operation field gates that
 * tick, and the items list it fills is shared with the edit, delete and reader forms. Child forms
 * open non-modally, so when one closes and this form is reactivated, the list reloads.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class InventoryCount : System.Windows.Forms.Form
    {
        /// <summary>
        /// Data access object used for loading, deleting and checking for a pending document.
        /// </summary>
        Service service;
        /// <summary>
        /// Fetched once in the constructor; its doc_entry keys every reload.
        /// </summary>
        DocumentItem document;
        /// <summary>
        /// Count lines from the last successful load, in the same order as the grid rows; null
        /// until a load returns data or when the service returns none.
        /// </summary>
        List<InventoryCountItem> items;
        /// <summary>
        /// Set to "loading" just before the timer is armed; timer_Tick does nothing unless it holds
        /// that value, and resets it to null on every exit path.
        /// </summary>
        string operation;
        /// <summary>
        /// Whether the grid's table style has been added.
        /// </summary>
        bool Loaded;

        /// <summary>
        /// Count mode passed in by the caller; "selectivo" hides Eliminar and Ubicaciones and makes
        /// the Qty column show quantity instead of stock.
        /// </summary>
        string CurrentType;



        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton leerBtn;
        private System.Windows.Forms.ToolBarButton modificarBtn;
        private System.Windows.Forms.ToolBarButton finalizarBtn;
        private System.Windows.Forms.ToolBarButton ubicacionesBtn;
        private System.Windows.Forms.ToolBarButton eliminarBtn;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The timer is not enabled here; the first load starts when the form is activated and
        /// InventoryCount_GotFocus arms it.
        /// </summary>
        public InventoryCount(string type)
        {
            InitializeComponent();
            service = new Service();
            this.document = service.CurrentDocument();
            this.CurrentType=type;
            loading.Visible = true;
            productList.Visible = false;

            if(this.CurrentType=="selectivo")
            {
                this.eliminarBtn.Visible = false;
                this.ubicacionesBtn.Visible = false;
            }

            this.timer.Tick += new EventHandler(timer_Tick);
        }

        /// <summary>
        /// Runs one load per arming: the timer is disabled first so the tick fires once, even
        /// though the service call may take longer than the 100 ms interval.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            if (operation == "loading")
            {
                try
                {
                    items = this.service.GetInventoryCount(this.document.doc_entry.ToString(), this.CurrentType);
                    // A null result means nothing has been counted yet, so the grid stays hidden
                    // and the user is prompted to press Leer.
                    if (items == null)
                    {
                        loading.Visible = true;
                        loading.Text = "Pulsa leer para comenzar a agregar productos";
                        productList.Visible = false;
                        operation = null;
                        return;
                    }
                    
                    DataTable products = GenerateTable(items);
                    DataView view = new DataView(products);
                    
                    // AddStyles appends a new table style on every call, so this flag keeps it to
                    // one per form across reloads.
                    if (!Loaded)
                    {
                        AddStyles();
                        Loaded = true;
                    }
                    
                    productList.DataSource = view;
                    
                    loading.Visible = false;
                    productList.Visible = true;
                    
                    operation = null;
                }
                catch (WMSConnectionException ex)
                {
                    MessageBox.Show(ex.Message);
                    loading.Text = "Error cargando el recuento de inventario pendiente";
                    loading.Visible = true;
                    productList.Visible = false;
                    operation = null;
                }
                catch (Exception ex)
                {
                    loading.Text = "Error cargando el recuento de inventario pendiente: " + ex.Message;
                    loading.Visible = true;
                    productList.Visible = false;
                    operation = null;
                }
            }
        }

        /// <summary>
        /// Buttons are told apart by their tooltip text, so renaming a ToolTipText in
        /// InitializeComponent breaks its action.
        /// </summary>
        private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
                return;
            }
            if (e.Button.ToolTipText == "Leer")
            {
                this.leer_Click();
                return;
            }
            if (e.Button.ToolTipText == "Modificar")
            {
                this.modificar_Click();
                return;
            }
            if (e.Button.ToolTipText == "Eliminar")
            {
                this.eliminar_Click();
                return;
            }
            if (e.Button.ToolTipText == "Finalizar")
            {
                this.finalizar_Click();
                return;
            }
            if (e.Button.ToolTipText == "Ubicaciones")
            {
                this.ubicaciones_Click();
                return;
            }
        }

         private void ubicaciones_Click()
         {
            InventoryCountReadLocations reader=new InventoryCountReadLocations();
            reader.Show();
         }

        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Passes the shared items list, which is null when nothing has been loaded; the list is
        /// refreshed when this form is reactivated after the reader closes.
        /// </summary>
        private void leer_Click()
        {
            InventoryCountLocationReader reader=new InventoryCountLocationReader(this.items,this.CurrentType);
            reader.Show();
        }

        /// <summary>
        /// Nothing happens with no loaded lines or no selected row.
        /// </summary>
        private void modificar_Click()
        {
            try
            {
                if (this.items == null)
                {
                    return;
                }

                if (this.productList.CurrentRowIndex < 0)
                {
                    return;
                }

                // The grid row index maps directly to the list because GenerateTable adds rows in
                // list order and the view is unsorted.
                InventoryCountItem item = this.items[this.productList.CurrentRowIndex];
                ReaderInventoryCount reader = new ReaderInventoryCount(this.items, item, this.CurrentType,null);
                reader.Show();
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
        }

        /// <summary>
        /// Deletes the selected line through the service, then reloads the list through the same
        /// timer path used on activation.
        /// </summary>
        private void eliminar_Click()
        {
            try
            {
                if (this.items == null)
                {
                    return;
                }

                if (this.productList.CurrentRowIndex < 0)
                {
                    return;
                }

                InventoryCountItem item = this.items[this.productList.CurrentRowIndex];
               

                this.service.RemoveInventoryCount(item);

                this.productList.Visible = false;
                this.loading.Text = "Cargando...";
                this.loading.Visible = true;
                operation = "loading";
                timer.Interval = 100;
                this.timer.Enabled = true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error: " + e.Message);
            }
        }
        /// <summary>
        /// Opens Finish only when lines have been loaded.
        /// </summary>
        private void finalizar_Click()
        {
            if (this.items == null)
            {
                return;
            }

            Finish f = new Finish(null);
            f.Show();

        }

        /// <summary>
        /// Wired to Activated, so this runs when the form first appears and again whenever it
        /// regains activation, for example after a child form closes.
        /// </summary>
        private void InventoryCount_GotFocus(object sender, EventArgs e)
        {
            // If the service reports no pending document, the form closes instead of loading.
            if (!this.service.pendientDocument())
            {
                this.Close();
                return;
            }

            this.productList.Visible = false;
            this.loading.Text = "Cargando...";
            this.loading.Visible = true;
            operation = "loading";
            timer.Interval = 100;
            this.timer.Enabled = true;
        }
        /// <summary>
        /// Builds the grid layout: Qty 50, Codigo 100, Ubicacion 200 and Lote/Serie 150 pixels
        /// wide.
        /// </summary>
        private void AddStyles()
        {
            //style for data grid
            DataGridTableStyle productListStilo = new DataGridTableStyle();
            productListStilo.MappingName = "Products";

            DataGridTextBoxColumn Qty = new DataGridTextBoxColumn();
            Qty.MappingName = "Qty";
            Qty.HeaderText = "Qty";
            Qty.Width = 50;
            productListStilo.GridColumnStyles.Add(Qty);

            DataGridTextBoxColumn Codigo = new DataGridTextBoxColumn();
            Codigo.MappingName = "Codigo";
            Codigo.HeaderText = "Codigo";
            Codigo.Width = 100;
            productListStilo.GridColumnStyles.Add(Codigo);

            DataGridTextBoxColumn Ubicacion = new DataGridTextBoxColumn();
            Ubicacion.MappingName = "Ubicacion";
            Ubicacion.HeaderText = "Ubicacion";
            Ubicacion.Width = 200;
            productListStilo.GridColumnStyles.Add(Ubicacion);
            
            DataGridTextBoxColumn batch = new DataGridTextBoxColumn();
            batch.MappingName = "Lote/Serie";
            batch.HeaderText = "Lote/Serie";
            batch.Width = 150;
            productListStilo.GridColumnStyles.Add(batch);

            this.productList.TableStyles.Add(productListStilo);
        }

        /// <summary>
        /// Builds a read-only table with one row per count line, in list order.
        /// </summary>
        private DataTable GenerateTable(List<InventoryCountItem> products)
        {

            DataTable dt = new DataTable("products");

            DataColumn dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.Int32");
            dc.ColumnName = "Qty";
            dc.Caption = "Qty";
            dc.ReadOnly = true;

            dt.Columns.Add(dc);

            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "Codigo";
            dc.Caption = "Codigo";
            dc.ReadOnly = true;

            dt.Columns.Add(dc);


            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "Ubicacion";
            dc.Caption = "Ubicacion";
            dc.ReadOnly = true;

            dt.Columns.Add(dc);
            
            dc = new DataColumn();
            dc.DataType = System.Type.GetType("System.String");
            dc.ColumnName = "Lote/Serie";
            dc.Caption = "Lote/Serie";
            dc.ReadOnly = true;

            dt.Columns.Add(dc);


            foreach (InventoryCountItem d in products)
            {
                DataRow dr = dt.NewRow();
                // For example, a line with quantity 3 and stock 10 shows 3 in "selectivo" mode and
                // 10 in any other mode.
                dr["Qty"] = this.CurrentType=="selectivo"?d.quantity:d.stock;
                dr["Codigo"] = d.itemcode;
                dr["Ubicacion"] = d.location;
                dr["Lote/Serie"] = d.batchs;
                
            dt.Rows.Add(dr);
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
        /// Creates the panel, labels, grid, six toolbar buttons and image list; each button's
        /// ImageIndex points into the six images loaded from resources, and Activated is wired to
        /// the reload handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryCount));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.productList = new System.Windows.Forms.DataGrid();
            this.title = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.leerBtn = new System.Windows.Forms.ToolBarButton();
            this.modificarBtn = new System.Windows.Forms.ToolBarButton();
            this.finalizarBtn = new System.Windows.Forms.ToolBarButton();
            this.ubicacionesBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.eliminarBtn = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 156);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // productList
            // 
            this.productList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.productList.Location = new System.Drawing.Point(3, 32);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 236);
            this.productList.TabIndex = 5;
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
            this.title.Text = "Recuento de inventario";
            this.title.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.leerBtn);
            this.toolbar.Buttons.Add(this.modificarBtn);
            this.toolbar.Buttons.Add(this.eliminarBtn);
            this.toolbar.Buttons.Add(this.finalizarBtn);
            this.toolbar.Buttons.Add(this.ubicacionesBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // leerBtn
            // 
            this.leerBtn.ImageIndex = 1;
            this.leerBtn.ToolTipText = "Leer";
            // 
            // modificarBtn
            // 
            this.modificarBtn.ImageIndex = 3;
            this.modificarBtn.ToolTipText = "Modificar";
            // 
            // finalizarBtn
            // 
            this.finalizarBtn.ImageIndex = 2;
            this.finalizarBtn.ToolTipText = "Finalizar";
            // 
            // ubicacionesBtn
            // 
            this.ubicacionesBtn.ImageIndex = 4;
            this.ubicacionesBtn.ToolTipText = "Ubicaciones";
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
            // 
            // eliminarBtn
            // 
            this.eliminarBtn.ImageIndex = 5;
            this.eliminarBtn.ToolTipText = "Eliminar";
            // 
            // InventoryCount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "InventoryCount";
            this.Text = "Conteo Inventario";
            this.Activated += new System.EventHandler(this.InventoryCount_GotFocus);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
