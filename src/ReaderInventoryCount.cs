using System;
using System.Collections.Generic;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class ReaderInventoryCount : Form
    {
        private Service service = new Service();
        private DocumentItem document;
        private List<InventoryCountItem> items;
        private InventoryCountItem item;
        private InventoryCountItem current;
        private string CurrentType;
        private string location;
        private string operation;
        private bool manual;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label productLabel;
        private System.Windows.Forms.Label quantityLabel;
        private System.Windows.Forms.Label batchLabel;
        private System.Windows.Forms.TextBox codeTxt;
        private System.Windows.Forms.TextBox quantityTxt;
        private System.Windows.Forms.TextBox batchTxt;
        private System.Windows.Forms.CheckBox manualCheck;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.ToolBarButton guardarBtn;

        public ReaderInventoryCount(List<InventoryCountItem> items, InventoryCountItem item, string type, string location)
        {
            this.InitializeComponent();
            this.document = this.service.CurrentDocument();
            // If null is passed, rows added here go into a private list that the caller never
            // sees.
            this.items = items ?? new List<InventoryCountItem>();
            this.item = item;
            this.CurrentType = type;
            // When location is null, item must be non-null, since its location is used instead.
            this.location = location ?? item.location;
            this.title.Text = type == "selectivo" ? "Recuento Selectivo" : "Recuento Ciego";

            this.SetCurrent(item);
            if (item != null)
            {
                this.codeTxt.Text = item.itemcode;
                this.codeTxt.ReadOnly = true;
                this.quantityTxt.Text = item.quantity.ToString();
                this.batchTxt.Text = item.batchs;
                this.help.Text = "Ingresa la cantidad contada y pulsa Guardar";
            }
            this.ActiveControl = item != null ? this.quantityTxt : this.codeTxt;

            // Subscribed only after the fields are pre-filled, so setting codeTxt above does not
            // clear the row just set as current.
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.codeTxt.TextChanged += new EventHandler(this.codeTxt_TextChanged);
        }

        private void SetCurrent(InventoryCountItem row)
        {
            this.current = row;
            this.quantityTxt.Enabled = row != null;
            this.batchTxt.Enabled = row != null && (row.manage_batch == 1 || row.manage_serie == 1);
            this.productLabel.Text = (row == null ? "Lee o ingresa el codigo de un producto" : row.itemcode + " " + row.name) + "\nUbicacion: " + this.location;
        }

        private void codeTxt_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the code drops the resolved row and disables quantity, so Guardar must
            // resolve the new code again.
            this.SetCurrent(null);
            // Codes longer than 6 characters typed outside manual mode are treated as scanner
            // input and resolved automatically on the next timer tick, 500 ms later.
            if (this.codeTxt.Text.Length > 6 && !this.manual)
            {
                this.operation = "read";
                this.timer.Enabled = true;
            }
        }

        private void manualCheck_CheckStateChanged(object sender, EventArgs e)
        {
            this.manual = this.manualCheck.Checked;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Disabled first so one read triggers only one lookup.
            this.timer.Enabled = false;
            switch (this.operation)
            {
                case "read":
                    this.operation = null;
                    this.continuar_Click();
                    break;
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by tooltip text, so renaming a tooltip stops its action.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
            else if (e.Button.ToolTipText == "Guardar") this.guardar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            if (this.Resolve())
            {
                this.quantityTxt.Focus();
            }
        }

        // Busca la fila del recuento del codigo en esta ubicacion (una nueva en ciego) y la deja como actual
        private bool Resolve()
        {
            string code = this.codeTxt.Text.Trim();
            QrData qr = null;
            if (string.IsNullOrEmpty(code))
            {
                this.help.Text = "Debes leer o ingresar el codigo del producto";
                return false;
            }
            // A QR payload is detected case-insensitively; its item code and batch or serial may
            // carry a trailing ';' that is stripped.
            if (code.ToUpper().Contains("CODIGO_SAP:"))
            {
                try
                {
                    qr = QrData.ExtractData(code);
                    code = qr.ItemCode.TrimEnd(';');
                }
                catch (Exception)
                {
                    this.help.Text = "El codigo QR no tiene un formato valido";
                    return false;
                }
            }

            try
            {
                this.loading.Text = "Buscando producto...";
                this.loading.Visible = true;
                this.loading.Refresh();
                // The first lookup uses the code as entered. If that fails, the product is fetched
                // from SAP and the lookup is repeated with its itemcode, which may differ from the
                // scanned code.
                InventoryCountItem row = this.items.Find(x => x.location == this.location && x.itemcode == code);
                if (row == null)
                {
                    Product p = this.service.GetProductInSap(code, code, this.location);
                    if (p == null)
                    {
                        this.help.Text = "El producto no se encuentra registrado en SAP";
                        return false;
                    }
                    row = this.items.Find(x => x.location == this.location && x.itemcode == p.itemcode);
                    // A selective count only accepts rows already in the list. A blind count
                    // builds a new row, which is added to the list only when saved.
                    if (row == null && this.CurrentType != "selectivo")
                    {
                        row = new InventoryCountItem
                        {
                            document_number = this.document.doc_entry.ToString(),
                            itemcode = p.itemcode,
                            name = p.name,
                            sku = p.sku ?? "[]",
                            manage_batch = p.manage_batch,
                            manage_serie = p.manage_serie,
                            location = this.location,
                            warehouse = "",
                            batchs = ""
                        };
                    }
                }
                if (row == null)
                {
                    this.help.Text = "El producto no pertenece al recuento en esta ubicacion";
                    return false;
                }
                this.SetCurrent(row);
                if (qr != null && this.batchTxt.Enabled)
                {
                    // A serial is preferred over a batch when the product manages series.
                    this.batchTxt.Text = (row.manage_serie == 1 ? qr.Serie : qr.Batch).TrimEnd(';');
                }
                this.help.Text = "Ingresa la cantidad contada y pulsa Guardar";
                return true;
            }
            catch (WMSConnectionException ex)
            {
                MessageBox.Show(ex.Message);
                this.help.Text = "Fallo la busqueda del producto";
                return false;
            }
            catch (Exception ex)
            {
                this.help.Text = "Fallo la busqueda del producto: " + ex.Message;
                return false;
            }
            finally
            {
                // Runs on every return path, so the loading overlay never stays visible.
                this.loading.Visible = false;
            }
        }

        private void guardar_Click()
        {
            // Lets Guardar work straight after typing a code, without pressing Continuar.
            if (this.current == null && !this.Resolve())
            {
                return;
            }
            if (string.IsNullOrEmpty(this.quantityTxt.Text.Trim()))
            {
                this.help.Text = "Debes ingresar la cantidad";
                return;
            }
            int quantity;
            try
            {
                quantity = Convert.ToInt32(this.quantityTxt.Text.Trim());
            }
            catch (Exception)
            {
                // Non-numeric or overflowing input becomes -1 so that the negative check rejects
                // it. Zero is accepted.
                quantity = -1;
            }
            if (quantity < 0)
            {
                this.help.Text = "La cantidad debe ser un numero";
                return;
            }
            bool managed = this.current.manage_batch == 1 || this.current.manage_serie == 1;
            if (managed && string.IsNullOrEmpty(this.batchTxt.Text.Trim()))
            {
                this.help.Text = "Debes ingresar el lote/serie";
                return;
            }

            try
            {
                InventoryCountItem row = this.current;
                row.quantity = quantity;
                // In a blind count the counted quantity is also recorded as the stock.
                if (this.CurrentType != "selectivo") row.stock = quantity;
                row.batchs = managed ? this.batchTxt.Text.Trim() : "";
                // New rows get the last stored line number plus one, e.g. 41 becomes 42. The
                // number is saved before the row is added, so the next new row gets 43.
                if (!this.items.Contains(row))
                {
                    row.linenum = this.service.GetCurrentInventoryCountLineNum() + 1;
                    this.service.SaveCurrentInventoryCountLineNum(row.linenum);
                    this.items.Add(row);
                }
                this.service.ChangeInventoryCount(row, this.CurrentType);

                // When opened for a given item the form closes after saving. Otherwise the fields
                // are cleared for the next scan; clearing codeTxt also clears the current row.
                if (this.item != null)
                {
                    this.Close();
                    return;
                }
                this.codeTxt.Text = string.Empty;
                this.quantityTxt.Text = string.Empty;
                this.batchTxt.Text = string.Empty;
                this.help.Text = "Producto guardado";
                this.codeTxt.Focus();
            }
            catch (Exception ex)
            {
                this.help.Text = "Fallo el guardado del producto: " + ex.Message;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReaderInventoryCount));
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.Label();
            this.productLabel = new System.Windows.Forms.Label();
            this.quantityLabel = new System.Windows.Forms.Label();
            this.batchLabel = new System.Windows.Forms.Label();
            this.codeTxt = new System.Windows.Forms.TextBox();
            this.quantityTxt = new System.Windows.Forms.TextBox();
            this.batchTxt = new System.Windows.Forms.TextBox();
            this.manualCheck = new System.Windows.Forms.CheckBox();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.icons = new System.Windows.Forms.ImageList(this.components);
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.guardarBtn = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.title);
            this.panel1.Controls.Add(this.productLabel);
            this.panel1.Controls.Add(this.codeTxt);
            this.panel1.Controls.Add(this.quantityLabel);
            this.panel1.Controls.Add(this.quantityTxt);
            this.panel1.Controls.Add(this.batchLabel);
            this.panel1.Controls.Add(this.batchTxt);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.manualCheck);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 0);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 268);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.loading.Visible = false;
            // 
            // title
            // 
            this.title.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Recuento";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // productLabel
            // 
            this.productLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.productLabel.Location = new System.Drawing.Point(3, 32);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(232, 40);
            // 
            // codeTxt
            // 
            this.codeTxt.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.codeTxt.Location = new System.Drawing.Point(3, 75);
            this.codeTxt.Name = "codeTxt";
            this.codeTxt.Size = new System.Drawing.Size(232, 23);
            this.codeTxt.TabIndex = 1;
            // 
            // quantityLabel
            // 
            this.quantityLabel.Location = new System.Drawing.Point(3, 107);
            this.quantityLabel.Name = "quantityLabel";
            this.quantityLabel.Size = new System.Drawing.Size(80, 20);
            this.quantityLabel.Text = "Cantidad";
            // 
            // quantityTxt
            // 
            this.quantityTxt.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.quantityTxt.Location = new System.Drawing.Point(86, 104);
            this.quantityTxt.Name = "quantityTxt";
            this.quantityTxt.Size = new System.Drawing.Size(149, 23);
            this.quantityTxt.TabIndex = 2;
            // 
            // batchLabel
            // 
            this.batchLabel.Location = new System.Drawing.Point(3, 136);
            this.batchLabel.Name = "batchLabel";
            this.batchLabel.Size = new System.Drawing.Size(80, 20);
            this.batchLabel.Text = "Lote/Serie";
            // 
            // batchTxt
            // 
            this.batchTxt.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.batchTxt.Location = new System.Drawing.Point(86, 133);
            this.batchTxt.Name = "batchTxt";
            this.batchTxt.Size = new System.Drawing.Size(149, 23);
            this.batchTxt.TabIndex = 3;
            // 
            // help
            // 
            this.help.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 165);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 76);
            this.help.Text = "Lee o ingresa el codigo del producto, la cantidad y pulsa Guardar";
            // 
            // manualCheck
            // 
            this.manualCheck.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            this.manualCheck.Location = new System.Drawing.Point(3, 248);
            this.manualCheck.Name = "manualCheck";
            this.manualCheck.Size = new System.Drawing.Size(109, 20);
            this.manualCheck.TabIndex = 4;
            this.manualCheck.Text = "Manual";
            this.manualCheck.CheckStateChanged += new System.EventHandler(this.manualCheck_CheckStateChanged);
            // 
            // timer
            // 
            this.timer.Interval = 500;
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.Buttons.Add(this.guardarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // continuarBtn
            // 
            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";
            // 
            // guardarBtn
            // 
            this.guardarBtn.ImageIndex = 2;
            this.guardarBtn.ToolTipText = "Guardar";
            // 
            // ReaderInventoryCount
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "ReaderInventoryCount";
            this.Text = "Recuento";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
