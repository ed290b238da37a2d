/*
 * A Windows Forms dialog for correcting the quantity read for one product. The constructor fills
 * its labels from the given product and the service's current document. The toolbar routes its two
 * buttons by tooltip text. Continuing validates the typed quantity, saves it through the service,
 * copies it into the product only after that call returns, and closes; any problem is written to
 * the help label and the form stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
    public class Editar : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label codeLbl;
        private System.Windows.Forms.Label nameLbl;
        private System.Windows.Forms.Label documentLbl;
        private System.Windows.Forms.Label qtyLbl;
        private System.Windows.Forms.TextBox qtyTxt;
        private System.Windows.Forms.Label help;
        private System.Windows.Forms.ToolBar toolbar;
        private System.Windows.Forms.ImageList icons;
        private System.Windows.Forms.ToolBarButton volverBtn;
        private System.Windows.Forms.ToolBarButton continuarBtn;

        private Service service = new Service();
        /// <summary>
        /// Kept so continuar_Click can write the saved quantity into its stock_read.
        /// </summary>
        private Product product;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Editar));
            this.panel1 = new System.Windows.Forms.Panel();
            this.title = new System.Windows.Forms.Label();
            this.codeLbl = new System.Windows.Forms.Label();
            this.nameLbl = new System.Windows.Forms.Label();
            this.documentLbl = new System.Windows.Forms.Label();
            this.qtyLbl = new System.Windows.Forms.Label();
            this.qtyTxt = new System.Windows.Forms.TextBox();
            this.help = new System.Windows.Forms.Label();
            this.toolbar = new System.Windows.Forms.ToolBar();
            this.icons = new System.Windows.Forms.ImageList();
            this.volverBtn = new System.Windows.Forms.ToolBarButton();
            this.continuarBtn = new System.Windows.Forms.ToolBarButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.help);
            this.panel1.Controls.Add(this.qtyTxt);
            this.panel1.Controls.Add(this.qtyLbl);
            this.panel1.Controls.Add(this.documentLbl);
            this.panel1.Controls.Add(this.nameLbl);
            this.panel1.Controls.Add(this.codeLbl);
            this.panel1.Controls.Add(this.title);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(238, 271);

            this.title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 3);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(232, 26);
            this.title.Text = "Editar Cantidad";
            this.title.TextAlign = ContentAlignment.TopCenter;

            this.codeLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.codeLbl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.codeLbl.Location = new System.Drawing.Point(3, 35);
            this.codeLbl.Name = "codeLbl";
            this.codeLbl.Size = new System.Drawing.Size(232, 20);

            this.nameLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.nameLbl.Location = new System.Drawing.Point(3, 57);
            this.nameLbl.Name = "nameLbl";
            this.nameLbl.Size = new System.Drawing.Size(232, 34);

            this.documentLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.documentLbl.Location = new System.Drawing.Point(3, 93);
            this.documentLbl.Name = "documentLbl";
            this.documentLbl.Size = new System.Drawing.Size(232, 20);

            this.qtyLbl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.qtyLbl.Location = new System.Drawing.Point(3, 117);
            this.qtyLbl.Name = "qtyLbl";
            this.qtyLbl.Size = new System.Drawing.Size(232, 20);
            this.qtyLbl.Text = "Cantidad leida";

            this.qtyTxt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.qtyTxt.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.qtyTxt.Location = new System.Drawing.Point(3, 139);
            this.qtyTxt.Name = "qtyTxt";
            this.qtyTxt.Size = new System.Drawing.Size(232, 26);
            this.qtyTxt.TabIndex = 1;

            this.help.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.help.BackColor = System.Drawing.Color.Gainsboro;
            this.help.Location = new System.Drawing.Point(3, 201);
            this.help.Name = "help";
            this.help.Size = new System.Drawing.Size(232, 67);
            this.help.Text = "Ingresa la cantidad leida del producto";

            this.toolbar.Buttons.Add(this.volverBtn);
            this.toolbar.Buttons.Add(this.continuarBtn);
            this.toolbar.ImageList = this.icons;
            this.toolbar.Name = "toolbar";
            this.toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);

            this.icons.Images.Clear();
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.icons.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));

            this.volverBtn.ImageIndex = 0;
            this.volverBtn.ToolTipText = "Volver";

            this.continuarBtn.ImageIndex = 1;
            this.continuarBtn.ToolTipText = "Continuar";

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(238, 295);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.toolbar);
            this.Name = "Editar";
            this.Text = "Editar";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public Editar(Product product)
        {
            InitializeComponent();
            this.product = product;
            // Overwrites the "Editar Cantidad" text set in InitializeComponent with the document
            // number before the form is shown.
            this.title.Text = "RECEPCION N° " + this.service.CurrentDocument().doc_num;
            this.codeLbl.Text = product.itemcode;
            this.nameLbl.Text = product.name;
            this.documentLbl.Text = "Documento: " + product.stock_document;
            this.qtyTxt.Text = product.stock_read.ToString();
        }

        private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Buttons are told apart only by tooltip text, so changing a ToolTipText in
            // InitializeComponent silently disables that button.
            if (e.Button.ToolTipText == "Volver") this.volver_Click();
            else if (e.Button.ToolTipText == "Continuar") this.continuar_Click();
        }

        private void volver_Click()
        {
            this.Close();
        }

        private void continuar_Click()
        {
            // Trimmed so surrounding spaces don't fail parsing; a blank entry only shows a
            // message.
            string text = this.qtyTxt.Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                this.help.Text = "Debes ingresar la cantidad";
                return;
            }
            int qty;
            // Rejects non-integers, values outside int range and negatives: "3.5", "-1" or "abc"
            // keep the form open with this message, while "0" is accepted.
            if (!int.TryParse(text, out qty) || qty < 0)
            {
                this.help.Text = "La cantidad ingresada debe ser un numero entero mayor o igual a 0";
                return;
            }
            try
            {
                // stock_read is updated and the form closed only after UpdateStock returns; if it
                // throws, the product keeps its old value and the message shows the exception
                // text.
                this.service.UpdateStock(this.product.id, qty);
                this.product.stock_read = qty;
                this.Close();
            }
            catch (Exception ex)
            {
                this.help.Text = "No fue posible guardar la cantidad: " + ex.Message;
            }
        }
    }
}
