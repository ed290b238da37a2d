/*
 * Lets the user pick or scan the storage location for an inventory count, checks it against the
 * current document's assignment, then opens ReaderInventoryCount for that location. All work runs
 * from the timer. The first tick with no operation set loads the document's locations into the
 * bins list and the grid. A later tick with operation "read" runs the same continue step as the
 * Continuar button. Typing more than six characters while Manual is unchecked sets that operation
 * and restarts the timer, so a scanned code is submitted without a button press.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class InventoryCountLocationReader : Form
    {
        private Service service;
        private DocumentItem document;
        private List<InventoryCountItem> products;
        /// <summary>
        /// Location codes in load order; the grid rows follow the same order, so a grid row index
        /// is also an index into this list.
        /// </summary>
        private List<string> bins;
        /// <summary>
        /// Set just before the next screen is shown, so the Activated handler closes this form when
        /// the user comes back to it.
        /// </summary>
        private bool WAIT;
        /// <summary>
        /// Keeps AddStyles from adding a second table style if the loading branch runs again.
        /// </summary>
        private bool Loaded;
        /// <summary>
        /// Null or empty means the location list still has to be loaded; "read" means the next
        /// timer tick submits the typed code.
        /// </summary>
        private string operation;
        private string CurrentType;
        /// <summary>
        /// Mirrors the Manual checkbox; when true, typed text is not submitted automatically and
        /// the user must press Continuar.
        /// </summary>
        private bool manual;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label loading;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.DataGrid binList;
        private System.Windows.Forms.TextBox codeTxt;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.ImageList icons2;
        private System.Windows.Forms.ToolBar toolbar2;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;
        private System.Windows.Forms.CheckBox manualCheck;

        public InventoryCountLocationReader(List<InventoryCountItem> items, string type)
        {
            this.InitializeComponent();

            this.service = new Service();
            this.document = this.service.CurrentDocument();
            this.products = items;
            this.CurrentType = type;

            this.title.Text = "Ubicacion Lectura";
            this.loading.Visible = true;
            this.help.Visible = false;
            this.codeTxt.Visible = false;
            this.binList.Visible = false;

            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.timer.Enabled = true;
            // This 500 ms replaces the 1000 set in InitializeComponent, so the first load starts
            // about half a second after construction.
            this.timer.Interval = 500;

            this.Activated += new EventHandler(this.InventoryCountLocationReader_GotFocus);
            this.codeTxt.TextChanged += new EventHandler(this.codeTxt_TextChanged);
        }

        private void codeTxt_TextChanged(object sender, EventArgs e)
        {
            // A length above six is taken as a complete scanned code: seven characters trigger a
            // submit on the next tick, six do not.
            if (this.codeTxt.Text.Length > 6 && !manual)
            {
                this.operation = "read";
                this.timer.Enabled = true;
            }
        }

        private void InventoryCountLocationReader_GotFocus(object sender, EventArgs e)
        {
            if (this.WAIT)
            {
                this.Close();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so each tick does its work once; codeTxt_TextChanged re-enables
                // it for the next read.
                this.timer.Enabled = false;
                if (this.operation == "read")
                {
                    this.continuar_Click();
                }
                else if (string.IsNullOrEmpty(this.operation))
                {
                    List<StockLocationRemote> locations = this.service.GetInventoryCountLocations(this.document.doc_entry.ToString());

                    this.bins = new List<string>();
                    foreach (StockLocationRemote l in locations)
                    {
                        this.bins.Add(l.BinCode);
                    }

                    DataTable dt = this.GenerateTable();
                    DataView dv = new DataView(dt);
                    if (!this.Loaded)
                    {
                        this.AddStyles();
                        this.Loaded = true;
                    }

                    this.loading.Visible = false;
                    this.help.Visible = true;
                    this.codeTxt.Visible = true;
                    this.binList.Visible = true;

                    this.binList.DataSource = dv;

                    // Focus goes to the text box so scanner input lands there right away.
                    this.codeTxt.Focus();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
            else if (e.Button.ToolTipText == "Continuar")
            {
                this.continuar_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            try
            {
                string LocationCode = null;
                bool read = false;
                // Typed text takes priority over the grid selection; only a typed code is checked
                // for format and existence below, while a code taken from the grid keeps
                // locationExists true.
                if (!string.IsNullOrEmpty(this.codeTxt.Text))
                {
                    LocationCode = this.codeTxt.Text;
                    read = true;
                }
                else
                {
                    // The grid's current row selects the entry at the same position in bins; a
                    // negative row index or an unloaded list gives null.
                    LocationCode = this.bins != null && this.binList.CurrentRowIndex >= 0 ? this.bins[this.binList.CurrentRowIndex] : null;
                }

                if (string.IsNullOrEmpty(LocationCode))
                {
                    this.help.Text = "Debes leer o ingresar el codigo de la ubicacion o seleccionar una ubicacion de la tabla";
                    return;
                }

                bool locationExists = true;
                try
                {
                    if (read)
                    {
                        // The pattern is not anchored, so it only needs word characters, a hyphen
                        // and at least one more character somewhere in the code: "B01-A-03"
                        // passes, "B01A03" fails.
                        Regex regex = new Regex(@"\w+-.+");
                        if (!regex.IsMatch(LocationCode))
                        {
                            this.help.Text = "La ubicacion no tiene un formato valido";
                            this.codeTxt.Text = string.Empty;
                            this.codeTxt.Focus();
                            return;
                        }

                        locationExists = this.service.ValidateLocationLocal(LocationCode);
                    }
                }
                catch (WMSConnectionException wmsEx)
                {
                    MessageBox.Show(wmsEx.Message);
                    this.help.Text = "Fallo la validacion de la ubicacion";
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    this.help.Text = "Fallo la validacion de la ubicacion: " + ex.Message;
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }

                if (!locationExists)
                {
                    this.help.Text = "La ubicacion no se encuentra registrada en SAP";
                    this.codeTxt.Text = string.Empty;
                    this.codeTxt.Focus();
                    return;
                }

                // An itemcode of "--" or an empty one skips the assignment check, so any location
                // that got this far continues.
                if (this.document.itemcode != "--" && !string.IsNullOrEmpty(this.document.itemcode))
                {
                    string[] assignments = this.document.itemcode.Split(',');
                    // Each comma-separated assignment contributes its text before the first colon,
                    // skipping "Todas", "root", "null" and empty names; "B01:x,root:y,Todas:z"
                    // yields just "B01".
                    List<string> Parents = assignments.Select(x => x.Split(':')[0]).Where(x => x != "Todas" && x != "root" && x != "null" && !string.IsNullOrEmpty(x)).ToList();

                    // The location passes when it contains any parent as a substring, e.g.
                    // "B01-A-03" contains "B01"; if every entry was filtered out the list is
                    // empty, Any returns false and the location is rejected.
                    if (!Parents.Any(x => LocationCode.Contains(x)))
                    {
                        this.help.Text = "La ubicacion leida no corresponde a la bodega, pasillo o ubicacion que te asignaron en el recuento";
                        this.codeTxt.Text = string.Empty;
                        this.codeTxt.Focus();
                        return;
                    }
                }

                this.WAIT = true;
                ReaderInventoryCount nextPage = new ReaderInventoryCount(this.products, null, this.CurrentType, LocationCode);
                nextPage.Show();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// The style's MappingName must equal the DataTable name "Bins" from GenerateTable for the
        /// grid to apply it, and the column style must match the "CODIGO" column.
        /// </summary>
        private void AddStyles()
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            tableStyle.MappingName = "Bins";

            DataGridTextBoxColumn codigo = new DataGridTextBoxColumn();
            codigo.MappingName = "CODIGO";
            codigo.HeaderText = "CODIGO";
            codigo.Width = 400;

            tableStyle.GridColumnStyles.Add(codigo);
            this.binList.TableStyles.Add(tableStyle);
        }

        /// <summary>
        /// Builds a single read-only string column with one row per entry in bins, in list order,
        /// so bins must be filled first.
        /// </summary>
        private System.Data.DataTable GenerateTable()
        {
            DataTable table = new DataTable("Bins");

            DataColumn nameCol = new DataColumn();
            nameCol.DataType = System.Type.GetType("System.String");
            nameCol.ColumnName = "CODIGO";
            nameCol.Caption = "CODIGO";
            nameCol.ReadOnly = true;

            table.Columns.Add(nameCol);

            foreach (string b in this.bins)
            {
                DataRow row = table.NewRow();
                row["CODIGO"] = b;

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Dispatches on ToolTipText, so these strings must match the texts set on the buttons in
        /// InitializeComponent.
        /// </summary>
        private void toolbar2_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.ToolTipText == "Volver")
            {
                this.volver_Click();
            }
            else if (e.Button.ToolTipText == "Continuar")
            {
                this.continuar_Click();
            }
        }

        private void manualCheck_CheckStateChanged(object sender, EventArgs e)
        {
            this.manual = this.manualCheck.Checked;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InventoryCountLocationReader));
            this.panel1 = new System.Windows.Forms.Panel();
            this.loading = new System.Windows.Forms.Label();
            this.help = new System.Windows.Forms.Label();
            this.binList = new System.Windows.Forms.DataGrid();
            this.codeTxt = new System.Windows.Forms.TextBox();
            this.title = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.icons2 = new System.Windows.Forms.ImageList();
            this.toolbar2 = new System.Windows.Forms.ToolBar();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            manualCheck = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.loading);
            this.panel1.Controls.Add(this.manualCheck);
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.binList);
            this.panel1.Controls.Add(this.codeTxt);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);

            this.loading.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 0);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(232, 267);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.help.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 207);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 37);
            this.help.Text = "Selecciona o ingresa el codigo de una ubicacion";

            this.binList.BackgroundColor = System.Drawing.Color.FromArgb(128, 128, 128);
            this.binList.Location = new System.Drawing.Point(3, 61);
            this.binList.Name = "binList";
            this.binList.Size = new System.Drawing.Size(232, 143);
            this.binList.TabIndex = 19;

            this.codeTxt.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.codeTxt.Location = new System.Drawing.Point(3, 32);
            this.codeTxt.Name = "codeTxt";
            this.codeTxt.Size = new System.Drawing.Size(232, 23);
            this.codeTxt.TabIndex = 7;

            this.title.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Ubicaciones";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.timer.Interval = 1000;

            this.icons2.Images.Clear();
            this.icons2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons2.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));

            this.toolbar2.Buttons.Add(this.volverBtn);
            this.toolbar2.Buttons.Add(this.continuarBtn);
            this.toolbar2.ImageList = this.icons2;
            this.toolbar2.Name = "toolbar2";
            this.toolbar2.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar2_ButtonClick);

            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";

            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";

            this.manualCheck.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right));
            this.manualCheck.Location = new System.Drawing.Point(3, 247);
            this.manualCheck.Name = "manualCheck";
            this.manualCheck.Size = new System.Drawing.Size(109, 20);
            this.manualCheck.TabIndex = 22;
            this.manualCheck.Text = "Manual";
            this.manualCheck.CheckStateChanged += new System.EventHandler(this.manualCheck_CheckStateChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar2);
            this.Name = "InventoryCountLocationReader";
            this.Text = "Ubicacion";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
