/*
 * Records scanned or typed product codes against the current document's rows and saves the counts
 * through the service. A read starts from the Continuar button, or from codeTxt growing past six
 * characters when Manual is unchecked. That second path sets operation and arms the 500 ms timer,
 * whose tick calls read. read wraps save, turns its result or exception into the help text, and
 * resets the input fields. save resolves the code to rows, locally or through SAP, then updates
 * quantities by document type: per bin, per location for internal transfers, or per line with
 * batch and series handling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using control_inventario_ce.Data;
using Newtonsoft.Json;

namespace control_inventario_ce
{
    public class ReaderCodeBar : System.Windows.Forms.Form
    {
        private Service service = new Service();
        private DocumentItem document;
        /// <summary>
        /// Rows supplied by the caller; save appends every row it creates, so later reads in this
        /// form find them.
        /// </summary>
        private List<Product> products;
        private string location;
        /// <summary>
        /// Set to "read" when a typed code should be read on the next tick; read clears it.
        /// </summary>
        private string operation;
        private bool manual;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.TextBox codeTxt;
        private System.Windows.Forms.Label quantityLabel;
        private System.Windows.Forms.TextBox quantityTxt;
        private System.Windows.Forms.Label productLabel;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.CheckBox manualCheck;
        private System.Windows.Forms.Timer timer;

        public ReaderCodeBar(List<Product> products, string location)
        {
            this.InitializeComponent();
            this.document = this.service.CurrentDocument();
            // A null list becomes empty so save can always filter and append.
            this.products = products ?? new List<Product>();
            this.location = location;
            if (!string.IsNullOrEmpty(location))
            {
                this.title.Text = "Lectura " + location;
            }
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.codeTxt.TextChanged += new EventHandler(this.codeTxt_TextChanged);
            this.manualCheck.CheckStateChanged += new EventHandler(this.manualCheck_CheckStateChanged);
            // Enabled with no operation set, so the first tick only hides the loading overlay and
            // focuses the code box.
            this.timer.Enabled = true;
        }

        private void manualCheck_CheckStateChanged(object sender, EventArgs e)
        {
            this.manual = this.manualCheck.Checked;
        }

        private void codeTxt_TextChanged(object sender, EventArgs e)
        {
            // Automatic reads need more than six characters; in manual mode the user submits with
            // Continuar instead.
            if (!this.manual && this.codeTxt.Text.Length > 6)
            {
                this.operation = "read";
                this.timer.Enabled = true;
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;
            this.loading.Visible = false;
            switch (this.operation)
            {
                case "read":
                    this.read();
                    break;
            }
            this.codeTxt.Focus();
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            this.read();
        }

        private void read()
        {
            this.operation = null;
            try
            {
                try
                {
                    this.help.Text = this.save();
                }
                catch (WMSConnectionException ex)
                {
                    MessageBox.Show(ex.Message);
                    this.help.Text = "Fallo la lectura del producto";
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    // A service error message may hold a serialized response; if it parses and has
                    // MessageResponse, that text is shown, otherwise the raw message stays.
                    try { message = this.service.DeserializeResponse<object>(message).MessageResponse ?? message; } catch { }
                    this.help.Text = "Fallo la lectura del producto: " + message;
                }
                // Runs after success and after either handled failure, so every read starts from
                // an empty code and quantity 1.
                this.codeTxt.Text = string.Empty;
                this.quantityTxt.Text = "1";
                this.codeTxt.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Ocurrio un error inesperado y no controlado por la aplicacion, enviar este mensaje a soporte: " + ex.Message);
            }
        }

        // Interpreta, busca y guarda una lectura; devuelve el texto para help
        private string save()
        {
            string code = this.codeTxt.Text.Trim();
            if (code.Length == 0) return "Debes leer o ingresar manualmente el codigo del producto";
            int q = 0;
            // Any non-numeric text leaves q at 0, so "abc" is rejected below; "-2" parses but is
            // rejected too.
            try { q = Convert.ToInt32(this.quantityTxt.Text); } catch { }
            if (q <= 0) return "La cantidad ingresada debe ser un numero entero mayor a 0";
            QrData qr = null;
            // Text containing CODIGO_SAP: in any letter case is read as a QR payload, and its item
            // code replaces the scanned text.
            if (code.ToUpper().Contains("CODIGO_SAP:"))
            {
                try { qr = QrData.ExtractData(code); } catch { return "El codigo QR no tiene un formato valido"; }
                code = qr.ItemCode.TrimEnd(';');
            }
            // Takes the 14 digits after a leading 01 or (01). For "(01)12345678901234(10)AB", gtin
            // is "12345678901234"; without that prefix, gtin is the whole code.
            Match gs1 = Regex.Match(code, "^\\(?01\\)?(\\d{14})");
            string gtin = gs1.Success ? gs1.Groups[1].Value : code;

            List<Product> rows = this.products.Where(p => this.matches(p, code)).ToList();
            Product sap = null;
            if (rows.Count == 0)
            {
                // SAP is asked only when no document row matches; the match is then retried with
                // SAP's item code, which can find rows listed under other barcodes.
                sap = this.service.GetProductInSap(code, gtin, this.location);
                if (sap == null) return "El producto no se encuentra registrado en SAP";
                rows = this.products.Where(p => this.matches(p, sap.itemcode)).ToList();
            }
            string type = this.document.type;
            bool bin = type == "picking" || type == "transferencia";
            // These four types accept items outside the document; any other non-bin type rejects
            // an unmatched code.
            if (rows.Count == 0 && !bin && type != "entrada" && type != "salida" && type != "_transferencia_" && type != "produccion")
            {
                return "El producto no pertenece al documento";
            }
            Product item = rows.Count > 0 ? rows[0] : sap;
            bool managed = item.manage_batch == 1 || item.manage_serie == 1;
            // A batch or serial number comes only from a QR and only for batch- or serial-managed
            // items; plain barcodes leave it empty.
            string batchSerie = qr == null || !managed ? "" : (item.manage_serie == 1 ? qr.Serie : qr.Batch).TrimEnd(';');
            string exp = qr == null ? "" : qr.Expiration.TrimEnd(';');
            exp = exp.Length >= 10 ? this.service.FormatDateString(exp) : "";
            if (bin)
            {
                // For transferencia only origin (FROM) rows at the scanned location count, and a
                // known batch must also match.
                rows = rows.Where(p => p.location == this.location && (type == "picking" || p.location_type == "FROM") && (batchSerie == "" || p.batch_serie_number == batchSerie)).ToList();
                if (rows.Count == 0) return "El producto no corresponde a la ubicacion leida";
            }
            if (bin || type == "picking_ot")
            {
                this.service.SelectPickingDocument();
            }

            Product row;
            if (bin)
            {
                // The first row still below its document quantity takes the read; once all are
                // full, the first row keeps taking the extra.
                row = rows.Find(p => p.stock_read < p.stock_document) ?? rows[0];
                row.stock_read += q;
                if (type == "picking")
                {
                    this.service.UpdateStock(row.id, row.stock_read);
                }
                else
                {
                    // The location quantity mirrors the read count, and the destination row is
                    // then updated from this row.
                    row.location_quantity = row.stock_read;
                    this.service.UpdateProduct(row);
                    this.service.UpdateSameProductDestination(row);
                }
                return this.done(row, q);
            }
            if (type == "_transferencia_")
            {
                // Null batch numbers compare as empty, so non-managed rows at this location are
                // reused.
                row = rows.Find(p => p.location == this.location && (p.batch_serie_number ?? "") == batchSerie);
                if (row == null)
                {
                    // When no row matched at all, the SAP product object itself becomes the new
                    // origin row.
                    row = rows.Count > 0 ? this.copy(rows[0]) : sap;
                    row.id = Guid.NewGuid().ToString();
                    row.document_number = this.document.doc_entry.ToString();
                    row.document_type = type;
                    row.location = this.location;
                    row.location_type = "FROM";
                    row.location_quantity = 0;
                    row.stock_read = 0;
                    row.batch_serie_number = batchSerie;
                    row.batch_serie_expiration = exp;
                    row.batch_serie_quantity = 0;
                    row.linenum = 0;
                    // Without a document origin warehouse, the warehouse is the location text
                    // before the first dash, so "01-A-3" gives "01".
                    row.warehouse_origin = string.IsNullOrEmpty(this.document.initial_warehouse) ? this.location.Split('-')[0] : this.document.initial_warehouse;
                    row.warehouse_destination = this.document.target_warehouse;
                    this.products.Add(row);
                }
                // Leido por codigo de barras: los lotes/series y su ubicacion se eligen en Lote, que agrega su destino
                bool lote = managed && batchSerie == "";
                // Without a batch, a managed item only accumulates stock_read here. Otherwise
                // stock_read is set equal to the updated location quantity.
                if (!lote) row.location_quantity += q;
                row.stock_read = lote ? row.stock_read + q : row.location_quantity;
                if (batchSerie != "") row.batch_serie_quantity += q;
                this.service.UpdateProduct(row);
                if (lote) return this.done(row, q);
                Product to = this.copy(row);
                // The destination total sums location quantities over all origin rows of the same
                // item, batch and line; origin rows holding 3 and 2 give 5.
                to.stock_read = this.products.Where(p => p.location_type == "FROM" && p.itemcode == row.itemcode && (p.batch_serie_number ?? "") == batchSerie && p.linenum == row.linenum).Sum(p => p.location_quantity);
                to.batch_serie_quantity = batchSerie == "" ? 0 : to.stock_read;
                this.service.UpdateSameProductDestination(to);
                return this.done(row, q);
            }

            // This branch is reached only for entrada, salida and produccion. The SAP product is
            // saved as a new TO row, marked additional for produccion.
            if (rows.Count == 0)
            {
                sap.id = Guid.NewGuid().ToString();
                sap.document_number = this.document.doc_entry.ToString();
                sap.document_type = type;
                sap.location_type = "TO";
                sap.warehouse_destination = this.document.target_warehouse;
                sap.is_additional = type == "produccion" ? 1 : 0;
                this.service.AddProduct(sap);
                this.products.Add(sap);
                rows.Add(sap);
            }
            List<List<Product>> lines = rows.GroupBy(p => p.linenum).Select(g => g.ToList()).ToList();
            // Each row counts its location_quantity, else batch_serie_quantity, else stock_read.
            // Lines with stock_document 10 read 10 and 5 read 2 pick the second; if all are full,
            // the first line is used.
            List<Product> line = lines.Find(l => l.Sum(p => p.location_quantity > 0 ? p.location_quantity : p.batch_serie_quantity > 0 ? p.batch_serie_quantity : p.stock_read) < l[0].stock_document) ?? lines[0];
            // Plain items, except the document's own produced item in produccion, add to a row
            // with no location, a "-" location or zero location quantity.
            if (!managed && !(type == "produccion" && item.itemcode == this.document.itemcode))
            {
                row = line.Find(p => this.noBin(p));
                if (row != null)
                {
                    row.stock_read += q;
                    this.service.UpdateStock(row.id, row.stock_read);
                }
                else
                {
                    // copy clears the location, so the new row also qualifies for later reads of
                    // this line.
                    row = this.copy(line[0]);
                    row.stock_read = q;
                    this.service.AddProduct(row);
                    this.products.Add(row);
                }
                return this.done(row, q);
            }
            // BatchsSeries y SendProduction leen el total de la linea del stock_read de cualquier fila
            int total = line[0].stock_read + q;
            row = line[0];
            if (batchSerie != "")
            {
                // A known batch adds to its row without a bin; otherwise an empty or "-" batch row
                // is claimed, or a copy of the first row is made.
                row = line.Find(p => p.batch_serie_number == batchSerie && this.noBin(p));
                if (row != null)
                {
                    row.batch_serie_quantity += q;
                }
                else
                {
                    row = line.Find(p => string.IsNullOrEmpty(p.batch_serie_number) || p.batch_serie_number == "-");
                    if (row == null)
                    {
                        row = this.copy(line[0]);
                        this.products.Add(row);
                        line.Add(row);
                    }
                    row.batch_serie_number = batchSerie;
                    row.batch_serie_expiration = exp;
                    row.batch_serie_quantity = q;
                }
                this.service.UpdateProduct(row);
            }
            foreach (Product p in line)
            {
                p.stock_read = total;
                this.service.UpdateStock(p.id, total);
            }
            return this.done(row, q);
        }

        private bool matches(Product p, string code)
        {
            // Matches the item code ignoring case, or any token of sku plus barcodes split on
            // brackets, quotes, commas, semicolons and spaces; barcodes ["111","222"] match either
            // code.
            return string.Equals(p.itemcode, code, StringComparison.OrdinalIgnoreCase)
                || Regex.Split((p.sku ?? "") + " " + (p.barcodes ?? ""), "[\\[\\]\",; ]+").Contains(code, StringComparer.OrdinalIgnoreCase);
        }

        private bool noBin(Product p)
        {
            return string.IsNullOrEmpty(p.location) || p.location == "-" || p.location_quantity == 0;
        }

        // Una fila nueva con los mismos campos, otro id y sin ubicacion
        private Product copy(Product p)
        {
            // The JSON round-trip yields a separate object, so changing the copy leaves the source
            // row untouched.
            Product c = JsonConvert.DeserializeObject<Product>(JsonConvert.SerializeObject(p));
            c.id = Guid.NewGuid().ToString();
            c.location = "";
            c.location_quantity = 0;
            return c;
        }

        /// <summary>
        /// Shows the read product and builds the success text that read puts into help.
        /// </summary>
        private string done(Product row, int q)
        {
            this.productLabel.Text = row.itemcode + " " + row.name;
            return "Leido: " + q + " de " + row.itemcode + ". Lee el siguiente producto";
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReaderCodeBar));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.Label();
            this.codeTxt = new System.Windows.Forms.TextBox();
            this.quantityLabel = new System.Windows.Forms.Label();
            this.quantityTxt = new System.Windows.Forms.TextBox();
            this.productLabel = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.manualCheck = new System.Windows.Forms.CheckBox();
            this.icons = new System.Windows.Forms.ImageList();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.title);
            this.panel1.Controls.Add(this.codeTxt);
            this.panel1.Controls.Add(this.quantityLabel);
            this.panel1.Controls.Add(this.quantityTxt);
            this.panel1.Controls.Add(this.productLabel);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.manualCheck);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);
            // 
            // loading
            // 
            this.loading.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 0);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 268);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // title
            // 
            this.title.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Lectura";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // codeTxt
            // 
            this.codeTxt.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.codeTxt.Location = new System.Drawing.Point(3, 32);
            this.codeTxt.Name = "codeTxt";
            this.codeTxt.Size = new System.Drawing.Size(232, 23);
            this.codeTxt.TabIndex = 1;
            // 
            // quantityLabel
            // 
            this.quantityLabel.Location = new System.Drawing.Point(3, 64);
            this.quantityLabel.Name = "quantityLabel";
            this.quantityLabel.Size = new System.Drawing.Size(80, 20);
            this.quantityLabel.Text = "Cantidad";
            // 
            // quantityTxt
            // 
            this.quantityTxt.Location = new System.Drawing.Point(86, 61);
            this.quantityTxt.Name = "quantityTxt";
            this.quantityTxt.Size = new System.Drawing.Size(70, 23);
            this.quantityTxt.TabIndex = 2;
            this.quantityTxt.Text = "1";
            // 
            // productLabel
            // 
            this.productLabel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.productLabel.Location = new System.Drawing.Point(3, 90);
            this.productLabel.Name = "productLabel";
            this.productLabel.Size = new System.Drawing.Size(232, 40);
            // 
            // help
            // 
            this.help.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 207);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 38);
            this.help.Text = "Lee o ingresa manualmente el codigo de un producto";
            // 
            // manualCheck
            // 
            this.manualCheck.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.manualCheck.Location = new System.Drawing.Point(126, 248);
            this.manualCheck.Name = "manualCheck";
            this.manualCheck.Size = new System.Drawing.Size(109, 20);
            this.manualCheck.TabIndex = 3;
            this.manualCheck.Text = "Manual";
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
            this.toolbar.Buttons.Add(this.continuarBtn);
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
            // timer
            // 
            this.timer.Interval = 500;
            // 
            // ReaderCodeBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "ReaderCodeBar";
            this.Text = "Lectura";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
