/*
 * Lists the products of the document the service reports as current and lets the user confirm read
 * quantities, edit a product, send the document or open the location step. Confirmacion_GotFocus
 * runs on every activation and either closes the form when no document is pending or arms the
 * timer with operation "loading". timer_Tick then fetches the products when needed, rebuilds the
 * DataTable and binds it. Toolbar clicks are dispatched by tooltip text and open other forms or
 * update one product in place. Dismissing a MessageBox activates the form again, so
 * _ignoreGotFocus is set before each dialog to skip exactly one reload.
 */
namespace control_inventario_ce
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows.Forms;
    using control_inventario_ce.Data;

    public class Confirmacion : Form
    {
        private Service service;
        /// <summary>
        /// Next action for timer_Tick: "loading" fetches and binds, "message" restores the grid
        /// after a short notice, and null does nothing.
        /// </summary>
        private string operation;
        /// <summary>
        /// Products shown in the grid, in row order; editar_Click and confirmar_Click index it with
        /// the grid's CurrentRowIndex.
        /// </summary>
        private List<Product> products = new List<Product>();
        /// <summary>
        /// Fixed at construction; its doc_entry and type are the keys for every product query made
        /// from this form.
        /// </summary>
        private DocumentItem document;
        /// <summary>
        /// Set after the first AddStyles call, so the table style is added to the grid only once.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// Forces timer_Tick to query the service even when products already holds rows.
        /// </summary>
        private bool reload;
        /// <summary>
        /// One-shot flag: the next activation is ignored and the flag is cleared.
        /// </summary>
        private bool _ignoreGotFocus;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolBar toolBar1;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.DataGrid productList;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton editarBtn;
        private System.Windows.Forms.ToolBarButton enviarBtn;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.ToolBarButton confirmBtn;
        private System.Windows.Forms.ToolBarButton ubicacionBtn;

        /// <summary>
        /// Reads the current document before anything else, because the title and every later query
        /// depend on it. The first load waits for the Activated event wired at the end.
        /// </summary>
        public Confirmacion()
        {
            this.InitializeComponent();
            this.service = new Service();
            this.loading.Visible = true;
            this.productList.Visible = false;
            this.document = this.service.CurrentDocument();
            this.title.Text = "RECEPCION N° " + this.document.doc_num;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.Activated += this.Confirmacion_GotFocus;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            if (this.operation == "loading")
            {
                try
                {
                    // A fetch happens when the list is null or empty or reload is set; otherwise
                    // the grid is rebuilt from the list in memory.
                    if (this.products == null || this.products.Count == 0 || this.reload)
                    {
                        this.products = this.service.GetProducts(this.document.doc_entry.ToString(), this.document.type);
                        this.reload = false;
                    }

                    DataTable dt = this.GenerateTable(this.products);
                    DataView dv = new DataView(dt);
                    if (!this.Loaded)
                    {
                        this.AddStyles();
                        this.Loaded = true;
                    }

                    // Binding a new DataView replaces the previous rows; the table style added
                    // once stays on the grid.
                    this.productList.DataSource = dv;
                    this.loading.Visible = false;
                    this.productList.Visible = true;
                    this.operation = null;
                }
                catch (WMSConnectionException ex)
                {
                    // Set before the dialog, so the activation that follows its dismissal does not
                    // start another load. Operation becomes null, so the error text stays until
                    // the next activation.
                    this._ignoreGotFocus = true;
                    MessageBox.Show(ex.Message);
                    this.loading.Text = "No lograron cargarse los productos del documento";
                    this.loading.Visible = true;
                    this.productList.Visible = false;
                    this.operation = null;
                }
                catch (Exception ex)
                {
                    // No dialog is shown here, so _ignoreGotFocus is left as it is.
                    this.loading.Text = "No lograron cargarse los productos del documento: " + ex.Message;
                    this.loading.Visible = true;
                    this.productList.Visible = false;
                    this.operation = null;
                }
            }
            else if (this.operation == "message")
            {
                // Ends a one-second notice raised by editar_Click or ubicaciones_Click and shows
                // the grid again without reloading.
                this.loading.Visible = false;
                this.productList.Visible = true;
                this.operation = null;
            }
        }

        /// <summary>
        /// Dispatch depends on the tooltip strings set in InitializeComponent. Any exception a
        /// handler lets escape, such as one from enviar_Click, which has no catch of its own, ends
        /// up here as a dialog.
        /// </summary>
        private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            try
            {
                if(e.Button.ToolTipText == "Volver")
                {
                    this.volver_Click();
                }
                else if(e.Button.ToolTipText == "Confirmar")
                {
                    this.confirmar_Click();
                }
                else if (e.Button.ToolTipText == "Editar")
                {
                    this.editar_Click();
                }
                else if (e.Button.ToolTipText == "Enviar")
                {
                    this.enviar_Click();
                }
                else if (e.Button.ToolTipText == "Ubicacion")
                {
                    this.ubicaciones_Click();
                }
            }
            catch (Exception ex)
            {
                this._ignoreGotFocus = true;
                MessageBox.Show(ex.Message);
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        /// <summary>
        /// Asks the service for the products whose counts differ. A non-empty result opens Send
        /// with that list, and an empty one opens Finish with null.
        /// </summary>
        private void enviar_Click()
        {
            List<Product> products_diff = this.service.GetProductsWithDifference(this.document.doc_entry.ToString(), this.document.type);
            if(products_diff.Count > 0)
            {
                Send send = new Send(products_diff);
                send.Show();
            }
            else
            {
                Finish end = new Finish(null);
                end.Show();
            }
        }

        /// <summary>
        /// products and the grid rows share their order, because GenerateTable adds one row per
        /// product in list order. With no row selected, the index lookup throws, and the catch
        /// shows a one-second notice; the grid comes back through the "message" branch of
        /// timer_Tick.
        /// </summary>
        private void editar_Click()
        {
            try
            {
                Product product = this.products[this.productList.CurrentRowIndex];
                Editar edit = new Editar(product);
                edit.Show();
            }
            catch (Exception)
            {
                this.productList.Visible = false;
                this.loading.Text = "Debes seleccionar un producto de la lista";
                this.loading.Visible = true;
                this.operation = "message";
                this.timer.Interval = 1000;
                this.timer.Enabled = true;
            }
        }

        /// <summary>
        /// Marks the selected product as fully read by copying its document quantity into
        /// stock_read; for example, stock_document 12 makes LEIDO show 12. It then saves the
        /// product and rebinds from memory without a fetch. On any failure, reload is set so the
        /// next tick fetches the list again, replacing the in-memory change with the service's
        /// data. ArgumentOutOfRangeException is treated as no row selected.
        /// </summary>
        private void confirmar_Click()
        {
            try
            {
                this.products[this.productList.CurrentRowIndex].stock_read = this.products[this.productList.CurrentRowIndex].stock_document;
                this.service.UpdateProduct(this.products[this.productList.CurrentRowIndex]);
                DataTable dt = this.GenerateTable(this.products);
                DataView dv = new DataView(dt);
                this.productList.DataSource = dv;
            }
            catch (Exception ex)
            {
                this.productList.Visible = false;
                this.loading.Text = ex is ArgumentOutOfRangeException ? "Debes seleccionar un producto de la lista" : "Fallo la confirmacion del producto: " + ex.Message;
                this.loading.Visible = true;
                this.operation = "loading";
                this.reload = true;
                this.timer.Interval = 1000;
                this.timer.Enabled = true;
            }
        }

        /// <summary>
        /// Only products with a non-zero read quantity count as confirmed. If there are none, a
        /// one-second notice is shown instead of opening LocationReader.
        /// </summary>
        private void ubicaciones_Click()
        {
            try
            {
                List<Product> products = new List<Product>();
                foreach (Product product in this.products)
                {
                    if (product.stock_read != 0)
                    {
                        products.Add(product);
                    }
                }

                if (products.Count == 0)
                {
                    this.productList.Visible = false;
                    this.loading.Text = "Primero debes confirmar uno o mas productos";
                    this.loading.Visible = true;
                    this.operation = "message";
                    this.timer.Interval = 1000;
                    this.timer.Enabled = true;
                }
                else
                {
                    LocationReader reader = new LocationReader(this.products, null, "TO", false, new List<Product>());
                    reader.Show();
                }
            }
            catch (Exception ex)
            {
                this._ignoreGotFocus = true;
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs on each activation, so every return to this form fetches the list again with reload
        /// set. When the service reports no pending document, the form closes instead.
        /// </summary>
        private void Confirmacion_GotFocus(object sender, EventArgs e)
        {
            if (this._ignoreGotFocus)
            {
                this._ignoreGotFocus = false;
                return;
            }

            if (!this.service.pendientDocument())
            {
                this.Close();
            }
            else
            {
                this.productList.Visible = false;
                this.loading.Text = "Cargando...";
                this.loading.Visible = true;
                this.operation = "loading";
                this.reload = true;
                this.timer.Interval = 1000;
                this.timer.Enabled = true;
            }
        }

        /// <summary>
        /// The five column MappingNames must stay equal to the column names GenerateTable creates,
        /// or those columns lose their header and width. Widths are in pixels.
        /// </summary>
        private void AddStyles()
        {
            //Styles
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Products";

            DataGridTextBoxColumn docColumn = new DataGridTextBoxColumn();
            docColumn.MappingName = "DOC";
            docColumn.HeaderText = "DOC";
            docColumn.Width = 60;
            tableStyle.GridColumnStyles.Add(docColumn);

            DataGridTextBoxColumn readColumn = new DataGridTextBoxColumn();
            readColumn.MappingName = "LEIDO";
            readColumn.HeaderText = "LEIDO";
            readColumn.Width = 60;
            tableStyle.GridColumnStyles.Add(readColumn);

            DataGridTextBoxColumn codeColumn = new DataGridTextBoxColumn();
            codeColumn.MappingName = "CODIGO";
            codeColumn.HeaderText = "CODIGO";
            codeColumn.Width = 120;
            tableStyle.GridColumnStyles.Add(codeColumn);

            DataGridTextBoxColumn descColumn = new DataGridTextBoxColumn();
            descColumn.MappingName = "DESCRIPCION";
            descColumn.HeaderText = "DESCRIPCION";
            descColumn.Width = 300;
            tableStyle.GridColumnStyles.Add(descColumn);

            DataGridTextBoxColumn ubicacionColumn = new DataGridTextBoxColumn();
            ubicacionColumn.MappingName = "UBICACION";
            ubicacionColumn.HeaderText = "UBICACION";
            ubicacionColumn.Width = 350;
            tableStyle.GridColumnStyles.Add(ubicacionColumn);

            this.productList.TableStyles.Add(tableStyle);
        }

        //generar table
        private DataTable GenerateTable(List<Product> products)
        {
            //Table
            DataTable dt = new DataTable("products");

            // Builds a new table on each call, with one read-only column per grid column and one
            // row per product in list order.
            DataColumn constDoc = new DataColumn();
            constDoc.DataType = System.Type.GetType("System.String");
            constDoc.ColumnName = "DOC";
            constDoc.Caption = "DOC";
            constDoc.ReadOnly = true;
            dt.Columns.Add(constDoc);

            DataColumn constRead = new DataColumn();
            // LEIDO is the only numeric column; the other four hold text.
            constRead.DataType = System.Type.GetType("System.Int32");
            constRead.ColumnName = "LEIDO";
            constRead.Caption = "LEIDO";
            constRead.ReadOnly = true;
            dt.Columns.Add(constRead);

            DataColumn constCode = new DataColumn();
            constCode.DataType = System.Type.GetType("System.String");
            constCode.ColumnName = "CODIGO";
            constCode.Caption = "CODIGO";
            constCode.ReadOnly = true;
            dt.Columns.Add(constCode);

            DataColumn constDescription = new DataColumn();
            constDescription.DataType = System.Type.GetType("System.String");
            constDescription.ColumnName = "DESCRIPCION";
            constDescription.Caption = "DESCRIPCION";
            constDescription.ReadOnly = true;
            dt.Columns.Add(constDescription);

            DataColumn constubicacion = new DataColumn();
            constubicacion.DataType = System.Type.GetType("System.String");
            constubicacion.ColumnName = "UBICACION";
            constubicacion.Caption = "UBICACION";
            constubicacion.ReadOnly = true;
            dt.Columns.Add(constubicacion);

            foreach (Product prod in products)
            {
                DataRow dr;
                dr = dt.NewRow();
                // DOC shows "AD." for a product flagged as additional or with a document quantity
                // of zero. For example, stock_document 0 gives "AD.", while stock_document 8 with
                // is_additional 0 gives "8".
                dr["DOC"] = prod.is_additional == 1 || prod.stock_document == 0 ? "AD." : prod.stock_document.ToString();
                // A zero read quantity is written as the text "0" into the Int32 column.
                if (prod.stock_read == 0)
                {
                    dr["LEIDO"] = "0";
                }
                else
                {
                    dr["LEIDO"] = prod.stock_read;
                }

                dr["CODIGO"] = prod.itemcode;
                dr["DESCRIPCION"] = prod.name;
                // A null or empty location is shown as "-".
                dr["UBICACION"] = string.IsNullOrEmpty(prod.location) ? "-" : prod.location;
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
        /// Button image indexes follow the order in which the five resource images are added:
        /// volverBtn 0, editarBtn 1, enviarBtn 2, confirmBtn 3 and ubicacionBtn 4. The tooltip
        /// texts set here are the keys that toolBar1_ButtonClick compares against. The loading
        /// label lies over the grid area, and the code switches between the two through Visible;
        /// the title text is set by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Confirmacion));
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.confirmBtn = new System.Windows.Forms.ToolBarButton();
            this.editarBtn = new System.Windows.Forms.ToolBarButton();
            this.enviarBtn = new System.Windows.Forms.ToolBarButton();
            this.icons = new System.Windows.Forms.ImageList();
            this.productList = new System.Windows.Forms.DataGrid();
            this.loading = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.title = new System.Windows.Forms.Label();
            this.ubicacionBtn = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();

            this.toolBar1.Buttons.Add(this.volverBtn);
            this.toolBar1.Buttons.Add(this.confirmBtn);
            this.toolBar1.Buttons.Add(this.editarBtn);
            this.toolBar1.Buttons.Add(this.enviarBtn);
            this.toolBar1.Buttons.Add(this.ubicacionBtn);
            this.toolBar1.ImageList = this.icons;
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ButtonClick += new ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);

            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";

            this.confirmBtn.ImageIndex = 3;
            this.confirmBtn.ToolTipText = "Confirmar";

            this.editarBtn.ImageIndex = 1;
            this.editarBtn.ToolTipText = "Editar";

            this.enviarBtn.ImageIndex = 2;
            this.enviarBtn.ToolTipText = "Enviar";

            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));

            this.productList.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.productList.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.productList.Location = new System.Drawing.Point(-2, 56);
            this.productList.Name = "productList";
            this.productList.Size = new System.Drawing.Size(240, 236);
            this.productList.TabIndex = 1;

            this.loading.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(-2, 70);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(240, 196);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.title.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Location = new System.Drawing.Point(3, 27);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.ubicacionBtn.ImageIndex = 4;
            this.ubicacionBtn.ToolTipText = "Ubicacion";

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.title);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.productList);
            this.Controls.Add(this.toolBar1);
            this.Name = "Confirmacion";
            this.Text = "Confirmacion";
            this.ResumeLayout(false);
        }

    }
}
