/*
 * Performs the first data download needed to work offline. The download runs on the tick of a
 * one-shot timer that is armed when the form is activated. It fetches all warehouses, collects the
 * locations of each bin-managed warehouse, and fetches the transient locations. It then saves both
 * lists locally, marks the initial load finished and opens a Document form. After success, the
 * next activation closes this form. After a connection failure, one activation is skipped so the
 * load is not restarted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using control_inventario_ce.Data;
using System.ComponentModel;
using System.Drawing;
using System.Threading;

namespace control_inventario_ce
{
	public class InitialLoad : Form
	{
		private IContainer components;
		private Label loading;
        private System.Windows.Forms.Timer timer;

        private Service service;
        private string operation;
        /// <summary>
        /// Set after a successful load and a shown Document form; the next activation then closes
        /// this form instead of loading again.
        /// </summary>
        private bool RequireClose;
        /// <summary>
        /// One-shot flag that swallows the single activation following the connection-error message
        /// box.
        /// </summary>
        private bool _ignoreGotFocus;

		protected override void Dispose(bool disposing)
		{
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.loading = new System.Windows.Forms.Label();
            this.components = new System.ComponentModel.Container();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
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
            this.loading.Text = "Cargando datos iniciales para operar sin conexion. Espera por favor...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // InitialLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.loading);
            this.Name = "InitialLoad";
            this.Text = "Datos";
            this.ResumeLayout(false);

		}


		public InitialLoad()
		{            
			InitializeComponent();
            this.service = new Service();
            this.loading.Visible = true; 
            this.timer.Tick +=new EventHandler(timer_Tick);
            this.Activated += new EventHandler(InitialLoad_GotFocus);
            
		}

        private void timer_Tick(object sender, EventArgs e)
        {
            this.timer.Enabled = false;               
            try{
                // load warehouse's
                List<Warehouse> warehouses = this.service.GetWarehouses();
                List<StockLocation> allLocations = new List<StockLocation>();
                foreach( Warehouse warehouse in warehouses)
                {
                    // Only warehouses whose manage_bin is nonzero contribute locations; a
                    // warehouse with manage_bin 0 adds nothing to allLocations.
                    if(warehouse.manage_bin != 0)
                    {
                        // load locations by warehouse
                        allLocations.AddRange(this.service.GetLocationsByWarehouse(warehouse.code, null));
                    }
                }

                // load transient location
                List<string> transientLocations = this.service.GetTransientLocation();

                // save locations
                this.service.SaveLocationsLocal(allLocations);
                this.service.SaveTransientLocationsLocal(transientLocations);

                // Called only after both local saves have returned without throwing.
                this.service.FinishInitialLoad();

                // Set before the Document form is shown, so the activation that follows closes
                // this form.
                this.RequireClose = true;
                Document doc = new Document();
                doc.Show();
            }catch(WMSConnectionException wmsex)
            {
                // Set before the message box so that the activation raised once the box is
                // dismissed does not start another download.
                this._ignoreGotFocus = true;
                MessageBox.Show(wmsex.Message);
                this.loading.Text = "Fallo la carga de la informacion inicial. Revisa el estado de tu conexion y vuelve a abrir la aplicacion para intentar la carga nuevamente";
                this.loading.Visible = true;
            }catch(System.Exception ex)
            {
                // Unlike the connection case, no activation is skipped here, so the next
                // activation of this form starts the load again.
                this.loading.Text = "Fallo la carga de la informacion inicial. Corrige o informa a soporte el error y vuelve a abrir la aplicacion para intentar la carga nuevamente: " + ex.Message;
                this.loading.Visible = true;
            }            
        }

        private void InitialLoad_GotFocus(object sender, EventArgs e)
        {
            if(this.RequireClose)
            {
                this.Close();
                return;
            }

            if (this._ignoreGotFocus)
            {
                this._ignoreGotFocus = false;
                return;
            }
            
            // start
            this.timer.Interval = 1000;
            this.timer.Enabled = true;            
        }
    }
}
