/*
 * Sends the current document and shows whether the send worked, with a way to retry. The
 * constructor arms the timer, so the send runs from its first tick once the form is up. timer_Tick
 * chooses a service call by document type and turns the outcome into either a success screen or an
 * error screen. Each screen shows its own toolbar buttons. Reintentar clears the labels and arms
 * the same timer again, so a retry repeats the whole send.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public partial class Finish : Form
    {
        private Service service;
        /// <summary>
        /// Passed only to SendPicking; the other document types do not use it.
        /// </summary>
        private string pickingTarget;

        public Finish(String target)
        {
            pickingTarget = target;
            InitializeComponent();
            service = new Service();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Enabled = true;
        }

        private void timer_Tick(System.Object sender, EventArgs e)
        {
            // Disarmed first so that each arming sends the document once; only reintentar_Click
            // arms it again.
            timer.Enabled = false;

            var document = service.CurrentDocument();
            var response = string.Empty;
            try
            {
                // "recuento" and any type not listed here fall through to SendDocument.
                if (document.type == "picking")
                {
                    response = service.SendPicking(document, pickingTarget);
                }
                else if (document.type == "transferencia")
                {
                    response = service.SendPickingStockTransfer(document);
                }
                else if (document.type == "produccion")
                {
                    response = service.SendProduction(document);
                }
                else if (document.type == "recepcion")
                {
                    response = service.SendMerchandiseEntry();
                }
                else if (document.type == "reservacion")
                {
                    response = service.SendMerchandiseEntry();
                }
                else
                {
                    response = service.SendDocument();
                }
            }
            catch (WMSConnectionException ex)
            {
                // A connection failure is shown in a message box and also turned into text holding
                // "ERROR", so it takes the error branch below.
                MessageBox.Show(ex.Message);
                response = "ERROR: Fallo el envio del documento, no fue posible hacer el envio";
            }
            catch (Exception ex)
            {
                response = "ERROR: " + ex.Message;
            }
            
            // Any text holding "ERROR" counts as a failure, whether it came from the catches above
            // or from the service itself.
            if (!response.Contains("ERROR"))
            {
                this.title.Text = "DOCUMENTO REGISTRADO";
                if (document.type == "picking")
                {
                    this.loading.Text = "Se ha efectuado el picking con numero: " + document.doc_entry + " correctamente en SAP";
                }
                else if (document.type == "recuento")
                {
                    this.loading.Text = "Se ha actualizado el recuento de inventario numero: " + document.doc_num + " correctamente en SAP";
                }
                else
                {
                    // For the other types, the service response is shown as the list of document
                    // numbers.
                    this.loading.Text = "Se han registrado los documento(s) en SAP con numero(s): " + response;
                }

                this.description.Text = "";

                this.volverBtn.Visible = false;
                this.reintentarBtn.Visible = false;
                this.finalizarBtn.Visible = true;
            }
            else
            {
                this.title.Text = "ERROR";
                this.loading.Text = "Ha fallado el registro del documento en SAP";
                this.description.Text = response;

                this.volverBtn.Visible = true;
                this.reintentarBtn.Visible = true;
                this.finalizarBtn.Visible = false;
            }
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart by their tooltip text, which must match the strings set in
            // the designer.
            if (e.Button.ToolTipText == "Volver")
            {
                volver_Click();
            }
            else if (e.Button.ToolTipText == "Reintentar")
            {
                reintentar_Click();
            }
            else if (e.Button.ToolTipText == "Finalizar")
            {
                finalizar_Click();
            }
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void reintentar_Click()
        {
            this.loading.Text = "Enviando documento...";
            this.description.Text = "";
            this.title.Text = "";

            // Arming the timer again reruns timer_Tick, which reloads the current document and
            // sends it again.
            timer.Enabled = true;
        }

        private void finalizar_Click()
        {
            this.Close();
        }
    }
}
