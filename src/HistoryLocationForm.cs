/*
 * Shows an item's location movement history in a DataGrid. The item code is given to the
 * constructor. Each time the form is activated, it hides the grid and arms a one-shot timer with
 * the operation set to "loading". On the tick, the history is fetched and converted into a
 * DataTable of string columns, then bound through a DataView. The grid style is added only the
 * first time. An empty result or a failure shows a message and re-arms the timer with the
 * operation set to "error", so the following tick closes the form three seconds later.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;
using System.ComponentModel;
using System.Data;

namespace control_inventario_ce
{
	public class HistoryLocationForm : Form
	{
		private IContainer components;
		private ToolBar toolbar;
		private DataGrid items;
		private Label loading;
		private Timer timer;
		private ImageList icons;
		private ToolBarButton volverBtn;

		private Service service;

		/// <summary>
		/// State machine read by timer_Tick: "loading" fetches the history, "error" closes the
		/// form, and null makes a tick do nothing.
		/// </summary>
		private string operation;

		private List<HistoryLocationItem> history;

		/// <summary>
		/// Set after the first successful load so AddStyles does not add another table style when
		/// the form is reactivated and reloads.
		/// </summary>
		private bool Loaded;

		/// <summary>
		/// Item code passed unchanged to GetItemHistoryLocation on every load.
		/// </summary>
		private string code;

		protected override void Dispose(bool disposing)
		{
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HistoryLocationForm));
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.items = new System.Windows.Forms.DataGrid();
            this.loading = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.icons = new System.Windows.Forms.ImageList();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
            // 
            // toolbar
            // 
            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
            // 
            // items
            // 
            this.items.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.items.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.items.Location = new System.Drawing.Point(0, 21);
            this.items.Name = "items";
            this.items.Size = new System.Drawing.Size(237, 274);
            this.items.TabIndex = 1;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(0, 45);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(237, 221);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // icons
            // 
            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            // 
            // volverBtn
            // 
            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";
            // 
            // HistoryLocationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.loading);
            this.Controls.Add(this.items);
            this.Controls.Add(this.toolbar);
            this.Name = "HistoryLocationForm";
            this.Text = "Historial";
            this.ResumeLayout(false);
		}


        public HistoryLocationForm(string code)
		{
			this.InitializeComponent();
			this.service = new Service();
            this.code = code;
            
			this.loading.Visible = true;
			this.items.Visible = false;

			this.timer.Tick += new EventHandler(timer_Tick);

			// Activated fires on each activation, not just the first, so the history is fetched
			// again every time the form regains activation.
			base.Activated += new EventHandler(HistoryLocationForm_GotFocus);
		}

		/// <summary>
		/// The fetch itself runs on the UI thread inside timer_Tick, so the loading label is made
		/// visible here first and the call is delayed by one second.
		/// </summary>
		private void HistoryLocationForm_GotFocus(object sender, EventArgs e)
		{
            this.items.Visible = false;
			this.loading.Text = "Cargando...";
			this.loading.Visible = true;

			this.operation = "loading";

			this.timer.Interval = 1000;
			this.timer.Enabled = true;
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// The timer works as a one-shot. It is disabled before the blocking service call so no
			// second tick starts the load again, and branches that need another tick re-enable it
			// explicitly.
			this.timer.Enabled = false;

			if (this.operation == "loading") {

				try {
					this.history = this.service.GetItemHistoryLocation(this.code);
					
					// No rows: the message stays for 3000 ms, then the "error" branch of the next
					// tick closes the form.
					if( this.history.Count == 0)
					{
						this.loading.Text = "El articulo no tiene movimentos registrados";
						this.loading.Visible = true;
						this.items.Visible = false;
						this.operation = "error";
						this.timer.Interval = 3000;
						this.timer.Enabled = true;
						return;
					}

					DataTable table = this.GenerateTable(history);

					DataView view = new DataView(table);

					// The style is added before DataSource is assigned so the grid uses the
					// configured columns when it first binds.
					if( ! this.Loaded)
					{
						this.AddStyles();
						this.Loaded = true;
					}

					this.items.DataSource = view;
					this.loading.Visible = false;
					this.items.Visible = true;
					// Clearing the operation makes any stray tick a no-op until the next
					// activation sets "loading" again.
					this.operation = null;

				}catch(WMSConnectionException wmsex){

					MessageBox.Show(wmsex.Message);
					this.loading.Text = "Fallo la carga de la informacion de auditoria";
					this.loading.Visible = true;
					this.items.Visible = false;
					this.operation = "error";
					this.timer.Interval = 3000;
					this.timer.Enabled = true;

				}catch(Exception ex){

					this.loading.Text = "Fallo la carga de la informacion de auditoria: " + ex.Message;
					this.loading.Visible = true;
					this.items.Visible = false;
					this.operation = "error";
					this.timer.Interval = 3000;
					this.timer.Enabled = true;
				}
			}
			else if(this.operation == "error")
			{
				this.Close();
			}
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button.ToolTipText == "Volver")
				this.volver_Click();
		}

		private void volver_Click()
		{
            this.Close();
		}

		/// <summary>
		/// Column widths add up to 100+150+80+80+500+200 = 1110 pixels, far wider than the
		/// 237-pixel grid, so the columns extend well beyond the visible area.
		/// </summary>
		private void AddStyles()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "Audit";

            DataGridTextBoxColumn fechaColumn = new DataGridTextBoxColumn();
            fechaColumn.MappingName = "Fecha";
            fechaColumn.HeaderText = "Fecha";
            fechaColumn.Width = 100;
			tableStyle.GridColumnStyles.Add(fechaColumn);

            DataGridTextBoxColumn documentColumn = new DataGridTextBoxColumn();
            documentColumn.MappingName = "Documento";
            documentColumn.HeaderText = "Documento";
            documentColumn.Width = 150;
			tableStyle.GridColumnStyles.Add(documentColumn);

			DataGridTextBoxColumn inColumn = new DataGridTextBoxColumn();
            inColumn.MappingName = "Entrada";
            inColumn.HeaderText = "Entrada";
            inColumn.Width = 80;
			tableStyle.GridColumnStyles.Add(inColumn);
									
			DataGridTextBoxColumn outColumn = new DataGridTextBoxColumn();
            outColumn.MappingName = "Salida";
            outColumn.HeaderText = "Salida";
            outColumn.Width = 80;
			tableStyle.GridColumnStyles.Add(outColumn);

			DataGridTextBoxColumn bincodeColumn = new DataGridTextBoxColumn();
            bincodeColumn.MappingName = "Ubicacion";
            bincodeColumn.HeaderText = "Unicacion";
            bincodeColumn.Width = 500;
			tableStyle.GridColumnStyles.Add(bincodeColumn);


			DataGridTextBoxColumn accountColumn = new DataGridTextBoxColumn();
            accountColumn.MappingName = "Cuenta Mayor";
            accountColumn.HeaderText = "Cuenta Mayor";
            accountColumn.Width = 200;
			tableStyle.GridColumnStyles.Add(accountColumn);

			this.items.TableStyles.Add(tableStyle);
		}
	
		/// <summary>
		/// Every column is a read-only string. Quantities are converted with ToString, and the
		/// ColumnName values must match the MappingName values in AddStyles for those column styles
		/// to take effect.
		/// </summary>
		private DataTable GenerateTable(List<HistoryLocationItem> items)
		{
			DataTable table = new DataTable("audit");

            DataColumn colFecha = new DataColumn();
            colFecha.DataType = System.Type.GetType("System.String");
			colFecha.ColumnName = "Fecha";
			colFecha.Caption = "Fecha";
			colFecha.ReadOnly = true;
			table.Columns.Add(colFecha);

			DataColumn colDocumento = new DataColumn();
            colDocumento.DataType = System.Type.GetType("System.String");
			colDocumento.ColumnName = "Documento";
			colDocumento.Caption = "Documento";
			colDocumento.ReadOnly = true;
			table.Columns.Add(colDocumento);


			DataColumn colEntrada = new DataColumn();
            colEntrada.DataType = System.Type.GetType("System.String");
			colEntrada.ColumnName = "Entrada";
			colEntrada.Caption = "Entrada";
			colEntrada.ReadOnly = true;
			table.Columns.Add(colEntrada);

			DataColumn colSalida = new DataColumn();
            colSalida.DataType = System.Type.GetType("System.String");
			colSalida.ColumnName = "Salida";
			colSalida.Caption = "Salida";
			colSalida.ReadOnly = true;
			table.Columns.Add(colSalida);

			DataColumn colUbicacion = new DataColumn();
            colUbicacion.DataType = System.Type.GetType("System.String");
			colUbicacion.ColumnName = "Ubicacion";
			colUbicacion.Caption = "Ubicacion";
			colUbicacion.ReadOnly = true;
			table.Columns.Add(colUbicacion);

			DataColumn colCuentaMayor = new DataColumn();
            colCuentaMayor.DataType = System.Type.GetType("System.String");
			colCuentaMayor.ColumnName = "Cuenta Mayor";
			colCuentaMayor.Caption = "Cuenta Mayor";
			colCuentaMayor.ReadOnly = true;
			table.Columns.Add(colCuentaMayor);
			
			foreach (HistoryLocationItem item in items) {
				
				DataRow row = table.NewRow();
				row["Fecha"] = item.date;
				row["Documento"] = item.document;
				row["Entrada"] = item.in_qty.ToString();
				row["Salida"] = item.out_qty.ToString();
				row["Ubicacion"] = item.bincode;
				row["Cuenta Mayor"] = item.account;

				table.Rows.Add (row);
			}

			return table;
		}
	}
}
