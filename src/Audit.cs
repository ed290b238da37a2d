/*
 * Shows the stock movement history of one inventory item in a grid. Each time the form is
 * activated, Audit_GotFocus shows a loading message and arms the timer. One second later,
 * timer_Tick fetches the movements through Service, turns them into a DataTable with GenerateTable
 * and binds it, adding the grid column styles on the first successful load only. The field
 * operation carries the state between these calls: "loading" makes the next tick fetch, "error"
 * makes it close the form, and null makes it do nothing. An empty result or a failed fetch shows a
 * message and arms a three-second tick that closes the form.
 */
namespace control_inventario_ce
{
    using control_inventario_ce.Data;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;

    public class Audit : Form
    {
        /// <summary>
        /// Data access object that runs the audit query for the item.
        /// </summary>
        private Service service;
        /// <summary>
        /// State read by timer_Tick: "loading", "error" or null.
        /// </summary>
        private string operation;
        /// <summary>
        /// The item whose itemcode is queried; set once by the constructor.
        /// </summary>
        private InventoryItem product;
        /// <summary>
        /// Last list returned by the service, replaced on every load.
        /// </summary>
        private List<AuditItem> audit;
        /// <summary>
        /// True once AddStyles has run, so the column styles are registered on the grid only once
        /// per form instance and not on every reload.
        /// </summary>
        private bool Loaded;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Used as a one-shot trigger: each tick disables it first, and only Audit_GotFocus and the
        /// two failure paths turn it on again.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.ToolBarButton volverBtn;


        /// <summary>
        /// Starts with the loading label shown and the grid hidden. The fetch waits for the
        /// Activated event, wired in InitializeComponent, which arms the timer.
        /// </summary>
        public Audit(InventoryItem item)
        {
            this.InitializeComponent();
            this.service = new Service();
            this.product = item;
            this.loading.Visible = true;
            this.productList.Visible = false;
            this.timer.Tick += new EventHandler(this.timer_Tick);
        }

        /// <summary>
        /// Disabling the timer first makes each arming fire a single tick; a successful load leaves
        /// it off until the next activation.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            if (this.operation == "loading")
            {
                try
                {
                    this.audit = this.service.GetStockAudit(this.product.itemcode);
                    // An item with no movements is not thrown as an error, but it still ends in
                    // the error state, so the form closes three seconds later.
                    if (this.audit.Count == 0)
                    {
                        this.loading.Text = "El articulo no tiene movimentos registrados";
                        this.loading.Visible = true;
                        this.productList.Visible = false;
                        this.operation = "error";
                        this.timer.Interval = 3000;
                        this.timer.Enabled = true;
                    }
                    else
                    {
                        // The grid gets a new DataView over a freshly built table on every load;
                        // the styles from AddStyles stay on the grid between loads.
                        DataTable dt = this.GenerateTable(this.audit);
                        DataView dv = new DataView(dt);
                        if (!this.Loaded)
                        {
                            this.AddStyles();
                            this.Loaded = true;
                        }

                        this.productList.DataSource = dv;
                        this.loading.Visible = false;
                        this.productList.Visible = true;
                        this.operation = null;
                    }
                }
                catch (WMSConnectionException ex)
                {
                    // A connection failure is shown in a dialog as well as in the label; both
                    // failure paths then close the form after three seconds.
                    MessageBox.Show(ex.Message);
                    this.loading.Text = "Fallo la carga de la informacion de auditoria";
                    this.loading.Visible = true;
                    this.productList.Visible = false;
                    this.operation = "error";
                    this.timer.Interval = 3000;
                    this.timer.Enabled = true;
                }
                catch (Exception ex)
                {
                    // Other failures appear only in the label, with the exception message
                    // appended.
                    this.loading.Text = "Fallo la carga de la informacion de auditoria: " + ex.Message;
                    this.loading.Visible = true;
                    this.productList.Visible = false;
                    this.operation = "error";
                    this.timer.Interval = 3000;
                    this.timer.Enabled = true;
                }
            }
            else if (this.operation == "error")
            {
                // Reached on the tick armed three seconds after an empty or failed load.
                this.Close();
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by tooltip text, so this string has to match the one set on
            // volverBtn in InitializeComponent.
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Runs on every activation of the form, not only the first, so the movements are fetched
        /// again each time the form becomes active. The fetch itself happens on the tick one second
        /// later, after this handler has returned with the loading text set.
        /// </summary>
        private void Audit_GotFocus(object sender, EventArgs e)
        {
            this.productList.Visible = false;
            this.loading.Text = "Cargando...";
            this.loading.Visible = true;
            this.operation = "loading";
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
        }

        /// <summary>
        /// These styles are tied to the data by MappingName. The six column names here must stay
        /// equal to the column names GenerateTable creates, or those columns lose their header and
        /// width. Widths are in pixels.
        /// </summary>
        private void AddStyles()
        {
            //Styles
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Audit";

            DataGridTextBoxColumn fechaColumn = new DataGridTextBoxColumn();
            fechaColumn.MappingName = "Fecha";
            fechaColumn.HeaderText = "Fecha";
            fechaColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(fechaColumn);

            DataGridTextBoxColumn numeroColumn = new DataGridTextBoxColumn();
            numeroColumn.MappingName = "Numero";
            numeroColumn.HeaderText = "Numero";
            numeroColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(numeroColumn);

            DataGridTextBoxColumn movimientoColumn = new DataGridTextBoxColumn();
            movimientoColumn.MappingName = "Movimiento";
            movimientoColumn.HeaderText = "Movimiento";
            movimientoColumn.Width = 300;
            tableStyle.GridColumnStyles.Add(movimientoColumn);

            DataGridTextBoxColumn cantidadColumn = new DataGridTextBoxColumn();
            cantidadColumn.MappingName = "Cantidad";
            cantidadColumn.HeaderText = "Cantidad";
            cantidadColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(cantidadColumn);

            DataGridTextBoxColumn bodegaColumn = new DataGridTextBoxColumn();
            bodegaColumn.MappingName = "Bodega";
            bodegaColumn.HeaderText = "Bodega";
            bodegaColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(bodegaColumn);

            DataGridTextBoxColumn balanceColumn = new DataGridTextBoxColumn();
            balanceColumn.MappingName = "Balance";
            balanceColumn.HeaderText = "Balance";
            balanceColumn.Width = 100;
            tableStyle.GridColumnStyles.Add(balanceColumn);

            this.productList.TableStyles.Add(tableStyle);
        }

        /// <summary>
        /// Builds a new table on each call, with six read-only text columns and one row per
        /// AuditItem in list order.
        /// </summary>
        private DataTable GenerateTable(List<AuditItem> items)
        {
            //Table
            DataTable dt = new DataTable("audit");

            DataColumn constfecha = new DataColumn();
            constfecha.DataType = System.Type.GetType("System.String");
            constfecha.ColumnName = "Fecha";
            constfecha.Caption = "Fecha";
            constfecha.ReadOnly = true;
            dt.Columns.Add(constfecha);

            DataColumn constnumero = new DataColumn();
            constnumero.DataType = System.Type.GetType("System.String");
            constnumero.ColumnName = "Numero";
            constnumero.Caption = "Numero";
            constnumero.ReadOnly = true;
            dt.Columns.Add(constnumero);

            DataColumn constmovimiento = new DataColumn();
            constmovimiento.DataType = System.Type.GetType("System.String");
            constmovimiento.ColumnName = "Movimiento";
            constmovimiento.Caption = "Movimiento";
            constmovimiento.ReadOnly = true;
            dt.Columns.Add(constmovimiento);

            DataColumn constcantidad = new DataColumn();
            constcantidad.DataType = System.Type.GetType("System.String");
            constcantidad.ColumnName = "Cantidad";
            constcantidad.Caption = "Cantidad";
            constcantidad.ReadOnly = true;
            dt.Columns.Add(constcantidad);

            DataColumn constbodega = new DataColumn();
            constbodega.DataType = System.Type.GetType("System.String");
            constbodega.ColumnName = "Bodega";
            constbodega.Caption = "Bodega";
            constbodega.ReadOnly = true;
            dt.Columns.Add(constbodega);

            DataColumn constbalance = new DataColumn();
            constbalance.DataType = System.Type.GetType("System.String");
            constbalance.ColumnName = "Balance";
            constbalance.Caption = "Balance";
            constbalance.ReadOnly = true;
            dt.Columns.Add(constbalance);

            foreach (AuditItem item in items)
            {
                DataRow dr;
                dr = dt.NewRow();
                dr["Fecha"] = item.create_date;
                dr["Numero"] = item.doc_num;
                dr["Movimiento"] = item.jrnl_memo;
                // Folds the two quantity fields into one signed text. An item with out_qty 5
                // becomes "-5", and one with out_qty 0 and in_qty 3 becomes "+3". When out_qty is
                // above zero, in_qty is not shown.
                dr["Cantidad"] = item.out_qty > 0 ? "-" + item.out_qty : "+" + item.in_qty;
                dr["Bodega"] = item.warehouse;
                dr["Balance"] = item.balance;
                dt.Rows.Add(dr);
            }

            return dt;
        }

        /// <summary>
        /// Releases the container that owns the timer, then the form's own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the grid and the loading label over the same area of panel1, so the code switches
        /// between them through Visible. Activated is wired to Audit_GotFocus here, which starts
        /// every load. The single toolbar button uses image 0 of the image list.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Audit));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.productList = new System.Windows.Forms.DataGrid();
            this.title = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.productList);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);

            this.loading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(0, 32);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(235, 156);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.productList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.productList.Location = new System.Drawing.Point(3, 32);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(232, 236);
            this.productList.TabIndex = 2;
            
            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Auditoria";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);

            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";

            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));


            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "Audit";
            this.Text = "Auditoria";
            this.Activated += this.Audit_GotFocus;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
