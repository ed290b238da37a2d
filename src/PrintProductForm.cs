/*
 * Prints barcode labels for a given list of products on a printer the user chooses from a grid.
 * One timer runs all the slow work. While `operation` is null, a tick loads the printer list into
 * the grid. When it is "print", a tick sends the job; when it is "message", a tick hides the
 * status label. The print button only checks the copy count and the printer choice, then sets
 * `operation` and restarts the timer, so "Imprimiendo..." is shown before the service call runs.
 * The two check boxes pick the label size and exclude each other.
 */
using control_inventario_ce.Data;
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

namespace control_inventario_ce
{
    public class PrintProductForm : Form
    {
        Service service;
        List<Product> products;
        /// <summary>
        /// Printer names from the service, stored in the same order as the grid rows so a grid row
        /// index can be used to index this list. It stays null until a load succeeds.
        /// </summary>
        List<string> printers;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton imprimirBtn;
        private System.Windows.Forms.CheckBox check1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox check2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox quantityText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGrid printersGrid;
        /// <summary>
        /// Tells the next timer tick what to do: null loads printers, "print" sends the job,
        /// "message" hides the status label.
        /// </summary>
        string operation;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.Label loading;
        public PrintProductForm(List<Product> _products)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            service = new Service();
            products = _products;
            // Starts on the 30x32 size, which is sent as label type "product".
            check1.Checked = true;
            check2.Checked = false;
            quantityText.Text = "1";
            check1.CheckStateChanged += new EventHandler(check1_CheckStateChanged);
            check2.CheckStateChanged += new EventHandler(check2_CheckStateChanged);
            // The first tick, one second after construction, finds `operation` null and loads the
            // printers.
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = 1000;
            timer.Enabled = true;
        }

        /// <summary>
        /// Clears the other box only when both are checked. Unchecking the only checked box leaves
        /// neither checked, and printing then sends "box" because check1 is off.
        /// </summary>
        private void check2_CheckStateChanged(object sender, EventArgs e) {
            if (check2.Checked && check1.Checked)
            {
                check1.Checked = false;
            }
        }

        private void check1_CheckStateChanged(object sender, EventArgs e) {
            if (check1.Checked && check2.Checked)
            {
                check2.Checked = false;
            }
        }

        void timer_Tick(object sender, EventArgs e) {
            // Stopped first so each tick acts once. Each branch restarts the timer only when it
            // needs a later tick.
            timer.Enabled = false;
            if (operation == "message") {
                loading.Visible = false;
                operation = null;
            }
            else if (operation == "print")
            {
                try
                {
                    // The row index is valid for `printers` because `GenerateTable` adds one row
                    // per name, in list order.
                    var pName = printers[printersGrid.CurrentRowIndex];
                    service.PrintProducts(new ProductBarcodeLabelParams()
                    {
                        LabelType = check1.Checked ? "product" : "box",
                        PrinterName = pName,
                        Quantity = Convert.ToInt32(quantityText.Text),
                        Products = products.Select(i => new ProductInfo()
                        {
                            Code = i.itemcode,
                            Company = "",
                            LabelQuantity = i.id,
                            Name = i.name,
                            Sku = i.sku,
                        }).ToList()
                    });
                    // The form closes only when the print call returns without throwing.
                    this.Close();
                }
                catch ( WMSConnectionException ce)
                {
                    MessageBox.Show(ce.Message);
                    // Keeps the failure text visible for three seconds. The next tick then hides
                    // it and resets `operation` to null, with the timer left off.
                    operation = "message";
                    loading.Text = "Fallo la impresion";
                    loading.Visible = true;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                }
                catch(Exception x)
                {
                    operation = "message";
                    loading.Text = "Fallo la impresion: " + x.Message;
                    loading.Visible = true;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                }
            }
            else {
                try
                {
                    // Runs only while `operation` is null. After a "message" tick resets it, the
                    // timer stays off, so the printers are not loaded again.
                    printers = service.GetPrinters();
                    if (printers.Count == 0)
                    {
                        loading.Text = "No hay impresoras disponibles";
                        loading.Visible = true;
                        // Leaves the status label showing over the grid. The timer stays stopped,
                        // so there is no retry.
                        return;
                    }
                    loading.Visible = false;
                    //Fill Grid
                    var view = new DataView(GenerateTable());
                    // Adds one more table style each time it is called, so this call happens once
                    // per successful load.
                    AddStyles();
                    printersGrid.DataSource = view;
                }
                catch (WMSConnectionException ce)
                {
                    MessageBox.Show(ce.Message);
                    loading.Text = "Fallo la carga de las impresoras disponibles";
                    loading.Visible = true;
                }
                catch (Exception ex) {
                    loading.Text = "Fallo la carga de las impresoras disponibles: " + ex.Message;
                    loading.Visible = true;
                }
            }
        } 

        private void toolbar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
        {
            // Buttons are matched by their tooltip text, so changing `ToolTipText` in the designer
            // stops that button from working.
            if (e.Button.ToolTipText == "Volver") {
                volver_Click();
            }
            else if (e.Button.ToolTipText == "Imprimir")
            {
                imprimir_Click();
            }
        }

        void volver_Click() {
            this.Close();
        }

        void imprimir_Click() {
            try
            {
                
                try
                {
                    // Text such as "abc" makes `Convert.ToInt32` throw, which the bare catch below
                    // handles. Text such as "0" or "-2" parses but fails the check. Both cases
                    // show the same message.
                    var q = Convert.ToInt32(quantityText.Text);
                    if (q <= 0)
                    {
                        operation = "message";
                        loading.Text = "La cantidad ingresada debe ser un numero entero mayor a 0";
                        loading.Visible = true;
                        timer.Interval = 3000;
                        timer.Enabled = true;
                        return;
                    }
                }
                catch
                {
                    operation = "message";
                    loading.Text = "La cantidad ingresada debe ser un numero entero mayor a 0";
                    loading.Visible = true;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    return;
                }
                try
                {
                    // A null `printers` list (never loaded) or a row index of -1 (no row selected)
                    // throws here. The catch reports both as a missing printer selection.
                    string p = printers[printersGrid.CurrentRowIndex];
                    if (p.Length <= 0)
                    {
                        operation = "message";
                        loading.Text = "Debes seleccionar una impresora";
                        loading.Visible = true;
                        timer.Interval = 3000;
                        timer.Enabled = true;
                        return;
                    }
                }
                catch
                {
                    operation = "message";
                    loading.Text = "Debes seleccionar una impresora";
                    loading.Visible = true;
                    timer.Interval = 3000;
                    timer.Enabled = true;
                    return;
                }
                // Validation passed. The actual print happens on the next tick, one second later,
                // so the status text is painted first.
                loading.Text = "Imprimiendo...";
                operation = "print";
                loading.Visible = true;
                timer.Interval = 1000;
                timer.Enabled = true;
            }
            catch (Exception)
            {
                operation = "message";
                loading.Text = "Ocurrio un error inesperado";
                loading.Visible = true;
                timer.Interval = 3000;
                timer.Enabled = true;
            }
        }

        void AddStyles() {
            // The style gives the single name column a width of 400, wider than the 232-pixel
            // grid, so the grid scrolls sideways.
            DataGridTableStyle styles = new DataGridTableStyle();
            styles.MappingName = "Printers";

            DataGridTextBoxColumn nameStyle = new DataGridTextBoxColumn();
            nameStyle.MappingName = "Nombre";
            nameStyle.HeaderText = "Nombre";
            nameStyle.Width = 400;
            styles.GridColumnStyles.Add(nameStyle);

            printersGrid.TableStyles.Add(styles);
        }
        DataTable GenerateTable() {
            var dt = new System.Data.DataTable("printers");
            var nameColumn = new System.Data.DataColumn();
            // `Type.GetType` returns the `String` type, the same as `typeof(string)`.
            nameColumn.DataType = System.Type.GetType("System.String");
            nameColumn.ColumnName = "Nombre";
            nameColumn.Caption = "Nombre";
            nameColumn.ReadOnly = true;
            dt.Columns.Add(nameColumn);

            // `printers` is still null if this runs before a load has succeeded. The table then
            // gets the column but no rows.
            if (printers != null)
            {
                foreach (var i in printers)
                {
                    var row = dt.NewRow();
                    row["Nombre"] = i;
                    dt.Rows.Add(row);
                }
            }

            return dt;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the timer was created with `components`, so this is where the timer is
            // released.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintProductForm));
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);

            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.imprimirBtn = new System.Windows.Forms.ToolBarButton();
            this.check1 = new System.Windows.Forms.CheckBox();
            this.check2 = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.quantityText = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.printersGrid = new System.Windows.Forms.DataGrid();
            this.loading = new System.Windows.Forms.Label();
            
            this.SuspendLayout();
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.imprimirBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // imprimirBtn
            // 
            this.imprimirBtn.ImageIndex = 1;
            this.imprimirBtn.ToolTipText = "Imprimir";
            // 
            // check1
            // 
            this.check1.Location = new System.Drawing.Point(3, 50);
            this.check1.Name = "check1";
            this.check1.Size = new System.Drawing.Size(100, 20);
            this.check1.TabIndex = 1;
            this.check1.Text = "30x32";
            // 
            // check2
            // 
            this.check2.Location = new System.Drawing.Point(95, 50);
            this.check2.Name = "check2";
            this.check2.Size = new System.Drawing.Size(100, 20);
            this.check2.TabIndex = 2;
            this.check2.Text = "100x100";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.Gainsboro;
            this.label1.Location = new System.Drawing.Point(3, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(232, 20);
            this.label1.Text = "Cantidad Copias";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.BackColor = System.Drawing.Color.Gainsboro;
            this.label2.Location = new System.Drawing.Point(3, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(232, 20);
            this.label2.Text = "Tipo etiqueta";
            // 
            // quantityText
            // 
            this.quantityText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.quantityText.Location = new System.Drawing.Point(3, 96);
            this.quantityText.Name = "quantityText";
            this.quantityText.Size = new System.Drawing.Size(232, 23);
            this.quantityText.TabIndex = 6;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.BackColor = System.Drawing.Color.Gainsboro;
            this.label3.Location = new System.Drawing.Point(3, 122);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(232, 20);
            this.label3.Text = "Impresora";
            // 
            // printersGrid
            // 
            this.printersGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.printersGrid.BackgroundColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(128)), ((System.Byte)(128)));
            this.printersGrid.Location = new System.Drawing.Point(3, 145);
            this.printersGrid.Name = "printersGrid";
            this.printersGrid.Size = new System.Drawing.Size(232, 147);
            this.printersGrid.TabIndex = 9;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 27);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 215);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // PrintProductForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.printersGrid);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.quantityText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.check2);
            this.Controls.Add(this.check1);
            this.Controls.Add(this.toolbar);
            this.Name = "PrintProductForm";
            this.Text = "Impresion";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
