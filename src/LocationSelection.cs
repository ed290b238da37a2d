/*
 * Lets the user assign the scanned location and a quantity to product rows that have none, then
 * hands the full product list to the service. The constructor builds the working rows and starts a
 * one second timer. On a reset it strips and merges every row; otherwise it keeps only the rows
 * with no placed quantity. The first tick builds a checkbox, a quantity box and an available label
 * for each working row, and later ticks only hide a message. The checkbox and text handlers record
 * choices in selected and quantities by row index, and seleccionar_Click checks them, splits
 * partial placements and saves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using control_inventario_ce.Data;

namespace control_inventario_ce {
    public partial class LocationSelection : Form {
        private Service service;
        /// <summary>
        /// In reset mode this is the caller's list, emptied; otherwise it is a new list of the rows
        /// that already hold a placed quantity. In both cases the new rows are appended to it
        /// before saving.
        /// </summary>
        private List<Product> products;
        /// <summary>
        /// Rows offered for placement; a row's index here is the number in its control names and
        /// its key in selected and quantities.
        /// </summary>
        private List<Product> workProducts;
        private string LocationCode;
        private string Warehouse;
        private DocumentItem document;
        /// <summary>
        /// "message" makes the next tick only hide the loading label instead of building the
        /// panels.
        /// </summary>
        private string operation = "";
        /// <summary>
        /// Keys are the indexes of checked rows; only whether a key is present is read.
        /// </summary>
        private Dictionary<int, int> selected = new Dictionary<int, int>();
        /// <summary>
        /// Quantity typed for each row index, seeded with the row's available amount.
        /// </summary>
        private Dictionary<int, int> quantities = new Dictionary<int, int>();
        private bool Reset;

        public LocationSelection(List<Product> _products, string _warehouse, string _location, bool _reset) {
            this.InitializeComponent();
            service = new Service();
            this.products = _products;
            this.Warehouse = _warehouse;
            this.LocationCode = _location;
            this.Reset = _reset;

            try {
                // On a reset every row loses its location and is merged with other rows of the
                // same item code and batch or serial number.
                if (_reset) {
                    List<List<Product>> productsByItemcode = products.
                        GroupBy(p => p.itemcode).
                        Select(p => p.ToList()).ToList();
                    // Clearing this list also clears the caller's list; the merged rows are kept
                    // in workProducts and come back through seleccionar_Click.
                    products.Clear();
                    this.workProducts = new List<Product>();

                    foreach (List<Product> list in productsByItemcode) {
                        Dictionary<string, Product> filtered = new Dictionary<string, Product>();
                        foreach (Product p in list) {
                            p.location = null;
                            p.location_quantity = 0;
                            // Rows without batch or serial use their own id as the key, so they
                            // merge only when two rows share an id.
                            if (p.manage_serie == 0 && p.manage_batch == 0) {
                                p.batch_serie_number = p.id;
                            }
                            if (!filtered.ContainsKey(p.batch_serie_number)) {
                                filtered.Add(p.batch_serie_number, p);
                            } else {
                                // A duplicate adds its amount to the first row kept: stock_read
                                // for plain items, batch_serie_quantity otherwise. Example: two
                                // rows of lot L1 with 3 and 5 become one row with 8.
                                if (p.manage_serie == 0 && p.manage_batch == 0) {
                                    filtered[p.batch_serie_number].stock_read += p.stock_read;
                                } else {
                                    filtered[p.batch_serie_number].batch_serie_quantity += p.batch_serie_quantity;
                                }
                            }
                        }

                        foreach (Product p in filtered.Values) {
                            this.workProducts.Add(p);
                        }
                    }
                } else {
                    // Without a reset, rows that already have a placed quantity are set aside in
                    // products and only unplaced rows are offered.
                    this.workProducts = products.Where(p => p.location_quantity == 0).ToList();
                    this.products = products.Where(p => p.location_quantity > 0).ToList();
                }

                // With nothing to place, the message stays up and the timer is never started, so
                // no panels are built.
                if (this.workProducts.Count == 0) {
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    this.loading.Text = "No hay productos sin ubicacion asignada o la ubicacion leida no corresponde a la bodega de destino de los productos. " +
                        "Si deseas asignar nuevamente una ubicacion deberas resetear las ubicaciones asignadas, o leer una ubicacion que corresponda a la bodega" +
                        " de destino.";
                } else {
                    document = service.CurrentDocument();
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    this.loading.Text = "Cargando...";
                    this.loading.TextAlign = ContentAlignment.TopCenter;
                    this.timer.Tick += new EventHandler(this.timer_Tick);
                    this.timer.Interval = 1000;
                    // The panels are built on the first tick, one second later, while the loading
                    // label is showing.
                    this.timer.Enabled = true;
                }
            } catch (Exception e) {
                MessageBox.Show("Error: " + e.Message);
            }
        }

        private void timer_Tick(System.Object sender, EventArgs e) {
            try {
                this.timer.Enabled = false;

                // After a checking message the tick only hides the message; the panels built
                // earlier stay.
                if (this.operation == "message") {
                    this.loading.SendToBack();
                    this.loading.Visible = false;
                } else {
                    this.loading.Visible = false;
                    this.loading.SendToBack();
                    this.LoadPanels();
                }
            } catch (Exception ex) {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
            if (e.Button.ToolTipText == "Volver") {
                this.volver_Click();
            } else if (e.Button.ToolTipText == "Seleccionar") {
                this.seleccionar_Click();
            }
        }

        private void volver_Click() {
            this.Close();
        }

        private void seleccionar_Click() {
            try {
                // With no checked row the user is told to pick one, and the next tick clears the
                // message after three seconds.
                if (this.selected.Keys.Count == 0) {
                    this.loading.Text = "Debes asignar ubicacion a uno o mas productos";
                    this.loading.Visible = true;
                    this.loading.BringToFront();
                    this.operation = "message";
                    this.timer.Interval = 3000;
                    this.timer.Enabled = true;
                } else {
                    List<Product> newProducts = new List<Product>();
                    // Unchecked rows are copied through unchanged; checked rows get the location,
                    // the quantity and the destination warehouse.
                    for (int i = 0; i < workProducts.Count; i++) {
                        // a copy: a refused selection leaves the caller's rows as they were; the placed rows reach the store through AssignProductLocations
                        Product p = Newtonsoft.Json.JsonConvert.DeserializeObject<Product>(Newtonsoft.Json.JsonConvert.SerializeObject(workProducts[i]));
                        if (!selected.ContainsKey(i)) {
                            newProducts.Add(p);
                        } else {
                            p.location_quantity = quantities[i];
                            p.location = this.LocationCode;

                            // Only for type "_transferencia_" is the destination taken from the
                            // part of the location code before its first '-', e.g. "B01-A-03"
                            // gives "B01"; other types use the warehouse passed in.
                            if (document.type != "_transferencia_") {
                                p.warehouse_destination = this.Warehouse;
                            } else {
                                p.warehouse_destination = this.LocationCode.Split('-')[0];
                            }

                            // The checks stop at the first bad row and return before anything is
                            // saved or the form closes; the timer clears the message after three
                            // seconds.
                            if (p.location_quantity <= 0) {
                                this.loading.Text = "Debes indicar una cantidad para el producto " + p.itemcode + " con lote/serie " + p.batch_serie_number;
                                this.loading.Visible = true;
                                this.loading.BringToFront();
                                this.operation = "message";
                                this.timer.Interval = 3000;
                                this.timer.Enabled = true;
                                return;
                            }

                            // The limit is stock_read for plain items and batch_serie_quantity for
                            // batch or serial rows.
                            if (p.location_quantity > (p.manage_batch == 0 && p.manage_serie == 0 ? p.stock_read : p.batch_serie_quantity)) {
                                if (p.manage_serie == 0 && p.manage_batch == 0) {
                                    this.loading.Text = "Debes indicar una cantidad menor o igual para el producto " + p.itemcode;
                                } else {
                                    this.loading.Text = "Debes indicar una cantidad menor o igual para el producto " + p.itemcode + " con lote/serie " + p.batch_serie_number;
                                }
                                this.loading.Visible = true;
                                this.loading.BringToFront();
                                this.operation = "message";
                                this.timer.Interval = 3000;
                                this.timer.Enabled = true;
                                return;
                            }

                            // A partial placement splits the row: the placed copy keeps the typed
                            // quantity, and a new unplaced row with a fresh id carries the rest.
                            // Example: stock_read 10 and quantity 4 give a placed row with
                            // location_quantity 4 and a remainder with stock_read 6.
                            if (p.location_quantity < (p.manage_batch == 0 && p.manage_serie == 0 ? p.stock_read : p.batch_serie_quantity)) {
                                if (p.manage_batch == 0 && p.manage_serie == 0) {
                                    // Plain items lose their batch_serie_number, which held their
                                    // id after a reset; the remainder copies this null as well.
                                    p.batch_serie_number = null;
                                }
                                Product remainder = new Product {
                                    id = Guid.NewGuid().ToString(),
                                    batch_serie_expiration = p.batch_serie_expiration,
                                    batch_serie_number = p.batch_serie_number,
                                    batch_serie_quantity = p.batch_serie_quantity,
                                    document_number = p.document_number,
                                    document_type = p.document_type,
                                    itemcode = p.itemcode,
                                    linenum = p.linenum,
                                    location = null,
                                    location_quantity = 0,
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
                                    swap = p.swap
                                };

                                if (p.manage_batch == 0 && p.manage_serie == 0) {
                                    remainder.stock_read = p.stock_read - p.location_quantity;
                                } else {
                                    remainder.batch_serie_quantity = p.batch_serie_quantity - p.location_quantity;
                                }

                                newProducts.Add(remainder);
                            }

                            newProducts.Add(p);
                        }
                    }

                    // The saved list is products (set aside or emptied in the constructor) plus
                    // every copied row and remainder; the form then closes.
                    products.AddRange(newProducts);
                    service.AssignProductLocations(products);

                    this.Close();
                }
            } catch (Exception e) {
                MessageBox.Show("Error: " + e.Message);
            }
        }

        private void LoadPanels() {
            int count = 0;
            // Rows start below the title at y 32 and step down 25 pixels each: 32, 57, 82.
            int verticalDesp = 32;

            foreach (Product p in workProducts) {
                Panel panel = new Panel();
                panel.BackColor = Color.LightGray;
                panel.Anchor = ((AnchorStyles.Left | AnchorStyles.Right));
                panel.Location = new Point((3), verticalDesp);
                panel.Name = "panel" + count.ToString();
                panel.Size = new Size(base.Size.Width - ((3 * 2)), 22);

                CheckBox check = new CheckBox();
                check.CheckStateChanged += new EventHandler(this.check_CheckStateChanged);
                check.Location = new Point((3), 0);
                check.Anchor = ((AnchorStyles.Left));
                check.Name = "check" + count.ToString();
                check.Size = new Size((130), 22);
                check.TabIndex = 0;
                // Plain items show only the item code; other rows add "Serie: " when manage_serie
                // is 1, else "Lote: ", and then the number.
                check.Text = p.itemcode + " " + (p.manage_serie == 0 && p.manage_batch == 0 ? "" : (p.manage_serie == 1 ? "Serie: " : "Lote: ") + p.batch_serie_number);
                check.Font = new Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);

                TextBox text = new TextBox();
                text.Location = new Point((105 + 35), 0);
                text.Anchor = ((AnchorStyles.Left | AnchorStyles.Right));
                text.Name = "text" + count.ToString();
                text.Text = p.manage_batch == 0 && p.manage_serie == 0 ? p.stock_read.ToString() : p.batch_serie_quantity.ToString();
                text.Size = new Size((50), 22);
                text.TabIndex = 5;
                text.TextChanged += new EventHandler(this.text_TextChanged);

                Label available = new Label();
                available.Location = new Point((105 + 35 + 55), 0);
                available.Anchor = ((AnchorStyles.Left | AnchorStyles.Right));
                available.Name = "available" + count.ToString();
                available.Text = p.manage_batch == 0 && p.manage_serie == 0 ? p.stock_read.ToString() : p.batch_serie_quantity.ToString();
                available.Size = new Size((23), 22);
                available.TabIndex = 10;

                panel.Controls.Add(check);
                panel.Controls.Add(text);
                panel.Controls.Add(available);

                quantities.Add(count, 0);

                container.Controls.Add(panel);

                // The typed amount starts as the available amount, so checking a row without
                // editing it places all of it.
                quantities[count] = Convert.ToInt32(text.Text);

                verticalDesp += 25;
                count += 1;
            }

            container.BringToFront();
        }

        private void text_TextChanged(object sender, EventArgs e) {
            try {
                TextBox text = sender as TextBox;
                // The row index comes back from the control name, e.g. "text3" gives 3.
                int indice = Convert.ToInt32(text.Name.Replace("text", ""));
                // An empty box stores 0, which seleccionar_Click refuses for a checked row.
                if (string.IsNullOrEmpty(text.Text)) {
                    quantities[indice] = 0;
                } else {
                    int number = 0;

                    try {
                        number = Convert.ToInt32(text.Text);
                    } catch (Exception) {
                        // Text that is not a whole number is replaced by 1 and stored as 1.
                        text.Text = "1";
                        number = 1;
                    }

                    quantities[indice] = number;
                }
            } catch (Exception ex) {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void check_CheckStateChanged(object sender, EventArgs e) {
            try {
                CheckBox check = sender as CheckBox;
                // The index is parsed from the name, e.g. "check2" gives 2, which matches the
                // row's place in workProducts.
                int indice = Convert.ToInt32(check.Name.Replace("check", ""));
                if (check.Checked) {
                    selected.Add(indice, 1);
                } else {
                    selected.Remove(indice);
                }
            } catch (Exception ex) {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
    }
}
