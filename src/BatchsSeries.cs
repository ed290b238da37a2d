/*
 * A Windows Forms screen for splitting one document line's item quantity across batch or serial
 * numbers. Numbers can be typed in, copied from a grid row, or picked in a separate selection
 * window. The constructor reads the current document from Service, works out how many units are
 * still unassigned, and sets which inputs and toolbar buttons the document type allows. A one-shot
 * timer then swaps the loading label for the grid. Every later edit updates the shared products
 * list and the remaining count, then rebuilds the grid through RenderTable. Saving hands the list
 * back to Service only when the remaining count is exactly zero.
 */
namespace control_inventario_ce
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using Data;

    /// <summary>
    /// Description of BatchsSeries.
    /// </summary>
    public class BatchsSeries : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns the timer, so disposing the form also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolBar toolbar;
        /// <summary>
        /// Fires once after construction to reveal the grid. Agregar and Guardar re-arm it with a
        /// longer interval so an error message stays up before the grid returns.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.DateTimePicker expirationDate;
        private System.Windows.Forms.TextBox quantityText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox numberText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button selectLink;
        /// <summary>
        /// Has the same position and size as the grid, so messages are shown by hiding the grid and
        /// making this label visible.
        /// </summary>
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.DataGrid itemList;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton guardarBtn;
        private System.Windows.Forms.ToolBarButton agregarBtn;
        private System.Windows.Forms.ToolBarButton eliminarBtn;
        private System.Windows.Forms.ToolBarButton copiarBtn;
        private System.Windows.Forms.Label productLabel;
        private Service service;
        /// <summary>
        /// Fetched from Service once in the constructor; its type string decides which inputs and
        /// buttons are usable here and what timer_Tick hides.
        /// </summary>
        private Data.DocumentItem document;
        /// <summary>
        /// Becomes true after the first render so the grid's column styles are added only once.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// Rows for a single item, one per batch or serial number and location, possibly including
        /// one row with no number yet. Edits mutate or replace this list, and Guardar passes it to
        /// Service.
        /// </summary>
        private List<Data.Product> products;
        /// <summary>
        /// Set when the selection window opens, so that the next activation of this form imports
        /// what that window stored.
        /// </summary>
        private bool WAIT;
        private string operation;
        /// <summary>
        /// Units of the item still without a batch or serial number; Guardar refuses to save unless
        /// this is zero.
        /// </summary>
        private int productQuantity;
        private string productItemCode;
        /// <summary>
        /// Disposes resources used by this form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BatchsSeries));
            this.panel1 = new System.Windows.Forms.Panel();

            this.productLabel = new System.Windows.Forms.Label();

            this.loading = new System.Windows.Forms.Label();
            this.itemList = new System.Windows.Forms.DataGrid();
            this.selectLink = new System.Windows.Forms.Button();
            this.expirationDate = new System.Windows.Forms.DateTimePicker();
            this.quantityText = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numberText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.guardarBtn = new System.Windows.Forms.ToolBarButton();
            this.agregarBtn = new System.Windows.Forms.ToolBarButton();
            this.eliminarBtn = new System.Windows.Forms.ToolBarButton();
            this.copiarBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;

            this.panel1.Controls.Add(this.productLabel);

            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.itemList);
            this.panel1.Controls.Add(this.selectLink);
            this.panel1.Controls.Add(this.expirationDate);
            this.panel1.Controls.Add(this.quantityText);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.numberText);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // productLabel
            // 
            this.productLabel.Location = new System.Drawing.Point(4, 7);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(231, 20);
            this.productLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(4, 123);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(231, 145);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // itemList
            // 
            this.itemList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.itemList.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.itemList.Location = new System.Drawing.Point(4, 123);
            this.itemList.Name = "itemList";
            this.itemList.Size = new System.Drawing.Size(231, 145);
            this.itemList.TabIndex = 10;
            // 
            // selectLink
            // 
            this.selectLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.selectLink.Location = new System.Drawing.Point(216, 35);
            this.selectLink.Name = "selectLink";
            this.selectLink.Size = new System.Drawing.Size(19, 23);
            this.selectLink.TabIndex = 9;
            this.selectLink.Text = "*";
            this.selectLink.Visible = false;
            this.selectLink.Click += new System.EventHandler(this.selectLink_Click);
            // 
            // expirationDate
            // 
            this.expirationDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.expirationDate.CustomFormat = "dd-MM-yyyy";
            this.expirationDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.expirationDate.Location = new System.Drawing.Point(97, 93);
            this.expirationDate.Name = "expirationDate";
            this.expirationDate.Size = new System.Drawing.Size(138, 24);
            this.expirationDate.TabIndex = 8;
            // 
            // quantityText
            // 
            this.quantityText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.quantityText.Location = new System.Drawing.Point(97, 64);
            this.quantityText.Name = "quantityText";
            this.quantityText.Size = new System.Drawing.Size(138, 23);
            this.quantityText.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Gainsboro;
            this.label3.Location = new System.Drawing.Point(4, 95);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(87, 20);
            this.label3.Text = "Expiracion";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Gainsboro;
            this.label2.Location = new System.Drawing.Point(4, 66);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 20);
            this.label2.Text = "Cantidad";
            // 
            // numberText
            // 
            this.numberText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.numberText.Location = new System.Drawing.Point(97, 35);
            this.numberText.Name = "numberText";
            this.numberText.Size = new System.Drawing.Size(113, 23);
            this.numberText.TabIndex = 2;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Gainsboro;
            this.label1.Location = new System.Drawing.Point(4, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 20);
            this.label1.Text = "Numero:";
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.guardarBtn);
            this.toolbar.Buttons.Add(this.agregarBtn);
            this.toolbar.Buttons.Add(this.eliminarBtn);
            this.toolbar.Buttons.Add(this.copiarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // guardarBtn
            // 
            this.guardarBtn.ImageIndex = 1;
            this.guardarBtn.ToolTipText = "Guardar";
            // 
            // agregarBtn
            // 
            this.agregarBtn.ImageIndex = 2;
            this.agregarBtn.ToolTipText = "Agregar";
            // 
            // eliminarBtn
            // 
            this.eliminarBtn.ImageIndex = 3;
            this.eliminarBtn.ToolTipText = "Eliminar";
            // 
            // copiarBtn
            // 
            this.copiarBtn.ImageIndex = 4;
            this.copiarBtn.ToolTipText = "Copiar";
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
            // BatchsSeries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "BatchsSeries";
            this.Text = "Lotes/Series";

            this.Activated += new System.EventHandler(this.BatchsSeries_GotFocus);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Takes the first row's stock_read and subtracts each row's quantity. It uses
        /// location_quantity when the row has a real location, and batch_serie_quantity when
        /// location is empty or "-". For example, stock_read 10, a row with location "-" and batch
        /// quantity 4, and a row at a location with location_quantity 3 give 10 - 4 - 3 = 3. The
        /// list needs at least one row because products[0] is read.
        /// </summary>
        private int SumQuantityByProduct()
        {
            int stock = this.products[0].stock_read;
            foreach (Product p in this.products)
            {
                stock -= (string.IsNullOrEmpty(p.location) || p.location == "-" ? p.batch_serie_quantity : p.location_quantity);
            }
            return stock;
        }
        public BatchsSeries(List<Product> currentProduct)
        {
            InitializeComponent();
            this.service = new Service();
            this.document = this.service.CurrentDocument();
            this.products = currentProduct;
            // Must run after products is assigned, since the sum reads that list.
            this.productQuantity = this.SumQuantityByProduct();
            this.productItemCode = this.products[0].itemcode;
            // Shows the item code followed by the remaining count; each change to the count
            // rewrites this text the same way.
            this.productLabel.Text = this.productItemCode + ": " + this.productQuantity.ToString();
            // Picking only views existing numbers, so every editing button is hidden. Picking also
            // falls into the second branch below, which shows selectLink; timer_Tick later hides
            // it together with the input fields.
            if (this.document.type == "picking")
            {
                this.guardarBtn.Visible = false;
                this.agregarBtn.Visible = false;
                this.eliminarBtn.Visible = false;
                this.copiarBtn.Visible = false;
            }
            // Production allows both ways: typing numbers in and picking them through selectLink.
            if (this.document.type == "produccion")
            {
                this.selectLink.Visible = true;
                this.numberText.Enabled = true;
                this.quantityText.Enabled = true;
                this.expirationDate.Enabled = true;
                this.agregarBtn.Visible = true;
                this.copiarBtn.Visible = true;
            }
            else if (this.document.type != "recepcion" && this.document.type != "reservacion" && this.document.type != "entrada")
            {
                this.selectLink.Visible = true;
                this.numberText.Enabled = false;
                this.quantityText.Enabled = false;
                this.expirationDate.Enabled = false;
                this.agregarBtn.Visible = false;
                this.copiarBtn.Visible = false;
            }
            else
            {
                // For recepcion, reservacion and entrada numbers are typed in, so the selection
                // button is hidden and the inputs are enabled.
                this.selectLink.Visible = false;
                this.numberText.Enabled = true;
                this.quantityText.Enabled = true;
                this.expirationDate.Enabled = true;
            }
            // The first tick hides the loading label and draws the grid after construction has
            // finished.
            this.timer.Tick += new EventHandler(timer_Tick);
            this.timer.Enabled = true;
        }
        /// <summary>
        /// Eventos rederización
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabling on entry makes each arming produce a single tick, whether it is the first
            // render or the end of an error message.
            this.timer.Enabled = false;
            this.loading.Text = "";
            this.loading.Visible = false;
            this.itemList.Visible = true;
            // For picking, the whole entry area and the product label are hidden, leaving only the
            // grid.
            if (this.document.type == "picking")
            {
                this.productLabel.Visible = false;
                this.label1.Visible = false;
                this.label2.Visible = false;
                this.label3.Visible = false;
                this.numberText.Visible = false;
                this.selectLink.Visible = false;
                this.quantityText.Visible = false;
                this.expirationDate.Visible = false;
            }
            this.RenderTable();
        }
        /// <summary>
        /// Buttons are told apart by their tooltip text, so renaming a tooltip in
        /// InitializeComponent would silently disconnect that button's action.
        /// </summary>
        private void toolbar_ButtonClick(
        object sender,
        System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Evaluate the Button property to determine which button was clicked.
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
            else if (e.Button.ToolTipText == "Guardar")
            {
                this.guardar_Click();
            }
            else if (e.Button.ToolTipText == "Agregar")
            {
                this.agregar_Click();
            }
            else if (e.Button.ToolTipText == "Eliminar")
            {
                this.eliminar_Click();
            }
            else if (e.Button.ToolTipText == "Copiar")
            {
                this.copiar_Click();
            }
        }
        /// <summary>
        /// Volver
        /// </summary>
        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Guardar
        /// </summary>
        private void guardar_Click()
        {
             
            // Refuses to save while any unit is unassigned or over-assigned. For example,
            // stock_read 10 with 8 assigned leaves 2, so the message shows for 5 seconds until the
            // timer tick brings the grid back.
            if (this.productQuantity != 0) {
                this.loading.Text = "La cantidad de lotes/series debe ser igual al stock ingresado del articulo";
                this.loading.Visible = true;
                this.itemList.Visible = false;
                this.timer.Interval = 5000;
                this.timer.Enabled = true;
                return;
            }
             
            // Reached only when the remaining count is zero; the form closes straight after
            // handing the list over.
            this.service.AssignProductBatchSeries(this.products);
             
            this.Close();
        }

        /// <summary>
        /// Agregar
        /// </summary>
        private void agregar_Click()
        {
            string number = this.numberText.Text;
            string quantity = this.quantityText.Text;
            DateTime expiration = this.expirationDate.Value;
            // Both number and quantity are required; the message replaces the grid for 3 seconds.
            if (number.Length == 0 || quantity.Length == 0)
            {
                this.loading.Text = "Debes ingresar numero y cantidad";
                this.loading.Visible = true;
                this.itemList.Visible = false;
                this.timer.Interval = 3000;
                this.timer.Enabled = true;
                return;
            }

            Int32 parsedQuantity;

            // Convert.ToInt32 throws on non-numeric text or values outside Int32, and both cases
            // land in the catch. On success the box is rewritten with the normalized number, so
            // "007" becomes "7".
            try
            {
               
                parsedQuantity = Convert.ToInt32(quantity );
                this.quantityText.Text = parsedQuantity.ToString();
            }
            catch (Exception err)
            {
                this.loading.Text = "La cantidad debe ser un numero";
                this.loading.Visible = true;
                this.itemList.Visible = false;
                this.timer.Interval = 3000;
                this.timer.Enabled = true;
                return;
            }


            // A negative quantity, or one larger than the remaining count, returns with no message
            // and no change. A quantity of zero passes.
            if (parsedQuantity < 0 || Convert.ToInt32(quantity) > this.productQuantity)
            {
                return;
            }

            // Picks the first row that either already carries this number or has no number yet. A
            // blank placeholder row is therefore filled before any new row is created.
            Product productBatchSerie = this.products.Find(
                delegate(Product p)
                {
                    return p.batch_serie_number == number || String.IsNullOrEmpty(p.batch_serie_number);
                }
            );
            // No match: a new row is added that copies the item and document fields from the first
            // row, with location cleared so it counts by batch quantity.
            if (productBatchSerie == null)
            {
                Product pro = this.products[0];
                this.products.Add(new Product
                {
                    id = Guid.NewGuid().ToString(),
                    batch_serie_expiration = expiration.ToString("yyyy-MM-dd"),
                    batch_serie_number =  number,
                    batch_serie_quantity =  Convert.ToInt32(quantity),
                    document_number = pro.document_number,
                    document_type = pro.document_type,
                    itemcode = pro.itemcode,
                    linenum = pro.linenum,
                    location = null,
                    location_quantity = 0,
                    location_type = pro.location_type,
                    manage_batch = pro.manage_batch,
                    manage_serie = pro.manage_serie,
                    name = pro.name,
                    reference_number = pro.reference_number,
                    sku = pro.sku,
                    stock_document = pro.stock_document,
                    stock_read = pro.stock_read,
                    warehouse_destination = pro.warehouse_destination,
                    warehouse_origin = pro.warehouse_origin,
                    swap = pro.swap,
                });
            }
            else
            {
                int index = this.products.FindIndex(delegate(Product p) { return p.id == productBatchSerie.id; });
                // A blank row's quantity is replaced, while a row with the same number
                // accumulates. For example, row L1 holding 3 plus 2 more of L1 gives 5.
                if (String.IsNullOrEmpty(this.products[index].batch_serie_number))
                {
                    this.products[index].batch_serie_quantity = Convert.ToInt32(quantity);
                }
                else
                {
                    this.products[index].batch_serie_quantity += Convert.ToInt32(quantity);
                }
                this.products[index].batch_serie_number = number;
                this.products[index].batch_serie_expiration = expiration.ToString("yyyy-MM-dd");
                // Clearing the location makes both SumQuantityByProduct and GenerateTable read
                // this row's batch_serie_quantity.
                this.products[index].location = null;
                this.products[index].location_quantity = 0;
            }
            // The remaining count drops by the amount entered, whichever branch ran; for example,
            // 5 remaining minus 2 leaves 3.
            this.productQuantity -= Convert.ToInt32(quantity);
            this.productLabel.Text = this.productItemCode + ": " + this.productQuantity;
            this.RenderTable();
        }

        /// <summary>
        /// Eliminar
        /// </summary>
        private void eliminar_Click()
        {
            // Any exception is swallowed by the empty catch; one thrown by the row lookup leaves
            // the count and the list untouched.
            try
            {
                // Treats the grid's current row index directly as a position in products.
                Product selected = this.products[this.itemList.CurrentRowIndex];
                // The selected row's batch quantity goes back into the remaining count.
                this.productQuantity += selected.batch_serie_quantity;
                this.productLabel.Text = this.productItemCode + ": " + this.productQuantity;
                List<Product> list = new List<Product>();
                // Keeps only rows whose number differs from the selected one, so every row sharing
                // that number is dropped, including other locations of the same batch.
                for (int i = 0; i < this.products.Count; i++)
                {
                    if (this.products[i].batch_serie_number != selected.batch_serie_number)
                    {
                        list.Add(this.products[i]);
                    }
                }
                // If nothing would be left, the selected row is kept but blanked. This keeps
                // products[0] readable for later adds and selections, and GenerateTable does not
                // display it.
                if (list.Count == 0)
                {
                    selected.batch_serie_number = null;
                    selected.batch_serie_quantity = 0;
                    selected.batch_serie_expiration = null;
                    selected.location = null;
                    selected.location_quantity = 0;
                    list.Add(selected);
                }
                this.products = list;
                this.RenderTable();
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Copias
        /// </summary>
        private void copiar_Click()
        {
            // Fills the inputs from the selected row so it can be edited and added again. Number
            // and quantity are written before the expiration is parsed, so a null or unparsable
            // expiration leaves those two filled, the date unchanged, and the exception swallowed.
            try
            {
                this.numberText.Text = this.products[this.itemList.CurrentRowIndex].batch_serie_number;
                this.quantityText.Text = this.products[this.itemList.CurrentRowIndex].batch_serie_quantity.ToString();
                this.expirationDate.Value = DateTime.Parse(this.products[this.itemList.CurrentRowIndex].batch_serie_expiration);
            }
            catch (Exception e) { }
        }

        /// <summary>
        /// Rendereo
        /// </summary>
        private void RenderTable()
        {
            // A new table and view are built on every call, and the grid is rebound to them.
            DataTable items = this.GenerateTable();
            DataView view = new DataView(items);
            // Column styles are attached only on the first render; later renders reuse them.
            if (!this.Loaded)
            {
                this.AddStyles();
                this.Loaded = true;
            }
            this.itemList.DataSource = view;
        }

        /// <summary>
        /// Estilos de la tabla
        /// </summary>
        private void AddStyles()
        {
            // Fixes the grid's column order and widths; each MappingName must match a column name
            // built in GenerateTable.
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Items";
            //Numero
            DataGridTextBoxColumn c1 = new DataGridTextBoxColumn();
            c1.MappingName = "NUMERO";
            c1.HeaderText = "NUMERO";
            c1.Width = 150;
            tableStyle.GridColumnStyles.Add(c1);
            //Cantidad
            DataGridTextBoxColumn c2 = new DataGridTextBoxColumn();
            c2.MappingName = "QTY";
            c2.HeaderText = "QTY";
            c2.Width = 80;
            tableStyle.GridColumnStyles.Add(c2);
            //Expiracion
            DataGridTextBoxColumn c3 = new DataGridTextBoxColumn();
            c3.MappingName = "EXPIRACION";
            c3.HeaderText = "EXPIRACION";
            c3.Width = 100;
            tableStyle.GridColumnStyles.Add(c3);
            //Ubicacion
            DataGridTextBoxColumn c4 = new DataGridTextBoxColumn();
            c4.MappingName = "UBICACION";
            c4.HeaderText = "UBICACION";
            c4.Width = 200;
            tableStyle.GridColumnStyles.Add(c4);
            //Bodega
            DataGridTextBoxColumn c5 = new DataGridTextBoxColumn();
            c5.MappingName = "BODEGA";
            c5.HeaderText = "BODEGA";
            c5.Width = 120;
            tableStyle.GridColumnStyles.Add(c5);
            this.itemList.TableStyles.Add(tableStyle);
        }

        /// <summary>
        /// Cuadricula
        /// </summary>
        /// <returns></returns>
        private DataTable GenerateTable()
        {
            // Every column is a read-only string, so quantities are shown as text.
            DataTable itemTable = new DataTable("items");
            DataColumn column;
            //Numero
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "NUMERO";
            column.Caption = "NUMERO";
            column.ReadOnly = true;
            itemTable.Columns.Add(column);
            //Cantidad
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "QTY";
            column.Caption = "QTY";
            column.ReadOnly = true;
            itemTable.Columns.Add(column);
            //Expiracion
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "EXPIRACION";
            column.Caption = "EXPIRACION";
            column.ReadOnly = true;
            itemTable.Columns.Add(column);
            //Ubicacion
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "UBICACION";
            column.Caption = "UBICACION";
            column.ReadOnly = true;
            itemTable.Columns.Add(column);
            //Bodega
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "BODEGA";
            column.Caption = "BODEGA";
            column.ReadOnly = true;
            itemTable.Columns.Add(column);
            // Builds one grid row per product row that has a real number.
            foreach (Product p in this.products)
            {
                // Rows with no number or with "-" are skipped, so a blank placeholder stays in
                // products but not in the grid. The grid can therefore have fewer rows than
                // products.
                if (!String.IsNullOrEmpty(p.batch_serie_number) && p.batch_serie_number != "-")
                {
                    DataRow row;
                    row = itemTable.NewRow();
                    row["NUMERO"] = p.batch_serie_number;
                    row["EXPIRACION"] = p.batch_serie_expiration;
                    row["BODEGA"] = p.warehouse_destination;
                    // Chooses the quantity by the same rule as SumQuantityByProduct, so the grid
                    // matches the remaining count.
                    if (!String.IsNullOrEmpty(p.location) && p.location != "-")
                    {
                        row["UBICACION"] = p.location;
                        row["QTY"] = p.location_quantity.ToString();
                    }
                    else
                    {
                        row["UBICACION"] = "-";
                        row["QTY"] = p.batch_serie_quantity.ToString();
                    }
                    itemTable.Rows.Add(row);
                }
            }
            return itemTable;
        }

        private void selectLink_Click(object sender, EventArgs e)
        {
            // The selection window receives the first row, its destination warehouse and the
            // remaining count. It is shown modeless, so its results are collected later in the
            // Activated handler.
            BatchSerieSelection bss = new BatchSerieSelection(this.products[0], this.products[0].warehouse_destination, this.productQuantity);
            this.WAIT = true;
            bss.Show();
        }

        private void BatchsSeries_GotFocus(object sender, EventArgs e)
        {
            // The handler is wired to Activated, so it runs on every reactivation but only does
            // work after selectLink has set WAIT.
            if (this.WAIT)
            {
                // Cleared first so that a null temp list does not keep triggering imports on later
                // activations.
                this.WAIT = false;
                // Selection results are read from Service's temp storage rather than from the
                // window object.
                List<Data.BatchSerieNumber> batchSeries = this.service.GetBatchSerieTemp();
                if (batchSeries == null)
                {
                    return;
                }
                foreach (BatchSerieNumber item in batchSeries)
                {
                    // Uses the same matching as agregar: the first row with this number or with no
                    // number yet.
                    Product productBatchSerie = this.products.Find(delegate(Product p) { return p.batch_serie_number == item.number || String.IsNullOrEmpty(p.batch_serie_number); });
                    if (productBatchSerie == null)
                    {
                        // A new row copies the first row's fields with linenum 0, and inherits the
                        // first row's location unless the item brings its own.
                        Product p = this.products[0];
                        Product nuevo = new Product
                        {
                            id = Guid.NewGuid().ToString(),
                            batch_serie_expiration = item.expiration, 
                            batch_serie_number = item.number, 
                            batch_serie_quantity = item.quantity,
                            document_number = p.document_number,
                            document_type = p.document_type,
                            itemcode = p.itemcode,
                            linenum = 0,
                            location = p.location,
                            location_quantity = p.location_quantity,
                            location_type = p.location_type,
                            manage_batch = p.manage_batch,
                            manage_serie = p.manage_serie,
                            name = p.name,
                            reference_number = p.reference_number,
                            sku = p.sku,
                            stock_document = p.stock_document,
                            stock_read = p.stock_read,
                            warehouse_destination = p.warehouse_destination,
                            warehouse_origin = p.warehouse_origin,
                            swap = p.swap,
                        };
                        if (!String.IsNullOrEmpty(item.location))
                        {
                            nuevo.location = item.location;
                            nuevo.location_quantity = item.quantity;
                        }
                        this.products.Add(nuevo);
                    }
                    else
                    {
                        int index = this.products.FindIndex(delegate(Product p) { return p.id == productBatchSerie.id; });
                        this.products[index].batch_serie_number = item.number;
                        this.products[index].batch_serie_expiration = item.expiration;
                        // An existing row's batch quantity grows, but when the item has a
                        // location, location_quantity is replaced by the item's quantity rather
                        // than added to.
                        this.products[index].batch_serie_quantity += item.quantity;
                        if (!String.IsNullOrEmpty(item.location))
                        {
                            this.products[index].location = item.location;
                            this.products[index].location_quantity = item.quantity;
                        }
                    }
                    // Each imported item lowers the remaining count; for example, 6 remaining with
                    // items of 2 and 3 leaves 1.
                    this.productQuantity -= item.quantity;
                }
                this.productLabel.Text = this.productItemCode + ": " + this.productQuantity;
                this.RenderTable();
                // The temp entries are removed through Service once they are merged into products
                // and shown.
                this.service.RemoveBatchSerieTemp();
            }
        }
    }
}
