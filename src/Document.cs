/*
 * Shows the inventory app's main menu as a scrolling grid of tiles, each a picture and a label
 * whose clicks both go to one private method that opens another form. All of these methods return
 * without doing anything while the Service instance created in the constructor is null. Each time
 * the form is activated it asks that Service whether the user is still authenticated and closes
 * itself if not, or if the check throws. Logout is deferred through a one-shot timer: the menu
 * click shows the loading label, hides the tiles, sets operation to "logout" and starts the timer.
 * The tick runs the logout, or on failure switches operation to "error" and re-arms the timer so a
 * later tick can restore the tiles.
 */
using System;
using System.Windows.Forms;
using control_inventario_ce.Data;
using System.Collections.Generic;

namespace control_inventario_ce
{


    
    public class Document : System.Windows.Forms.Form
    {
        /// <summary>
        /// Designer container; Dispose releases it only when it is non-null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Releases components only on explicit disposal (disposing true), and always calls the
        /// base so the form's own controls and menu are released too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

    
        /// <summary>
        /// Builds 16 tiles, each a 110x41 panel holding a 32x32 picture at (3,3) and a label at
        /// x=41. The tiles sit in two columns at x=3 and x=119, in rows 47 pixels apart from y=44:
        /// 44, 91, 138, 185, 232, 279, 326, 373. The loading label sits at (3,44) with size
        /// 226x326, so it overlaps the tile area, which is why toggleBoxs hides the tiles whenever
        /// it is shown. Tile images come from the form's resources, keyed by control name.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Document));
            this.timer = new System.Windows.Forms.Timer();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pickingTransferenciaLabel = new System.Windows.Forms.Label();
            this.pickingTransferenciaBox = new System.Windows.Forms.PictureBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.stockLabel = new System.Windows.Forms.Label();
            this.stockBox = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pickingLabel = new System.Windows.Forms.Label();
            this.pickingBox = new System.Windows.Forms.PictureBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.auditoriaLabel = new System.Windows.Forms.Label();
            this.auditoriaBox = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.recepcionLabel = new System.Windows.Forms.Label();
            this.recepcionBox = new System.Windows.Forms.PictureBox();
            this.title = new System.Windows.Forms.Label();
            this.loading = new System.Windows.Forms.Label();
            this.documents = new System.Windows.Forms.Panel();
            this.panel17 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel16 = new System.Windows.Forms.Panel();
            this.userLabel = new System.Windows.Forms.Label();
            this.userBox = new System.Windows.Forms.PictureBox();
            this.panel8 = new System.Windows.Forms.Panel();
            this.printLabel = new System.Windows.Forms.Label();
            this.printBox = new System.Windows.Forms.PictureBox();
            this.panel13 = new System.Windows.Forms.Panel();
            this.recuentoLabel = new System.Windows.Forms.Label();
            this.recuentoBox = new System.Windows.Forms.PictureBox();
            this.panel10 = new System.Windows.Forms.Panel();
            this.reservacionLabel = new System.Windows.Forms.Label();
            this.reservacionBox = new System.Windows.Forms.PictureBox();
            this.panel6 = new System.Windows.Forms.Panel();
            this.transferenciaLabel = new System.Windows.Forms.Label();
            this.transferenciaBox = new System.Windows.Forms.PictureBox();
            this.panel12 = new System.Windows.Forms.Panel();
            this.pickingOtLabel = new System.Windows.Forms.Label();
            this.pickingOtBox = new System.Windows.Forms.PictureBox();
            this.panel11 = new System.Windows.Forms.Panel();
            this.produccionLabel = new System.Windows.Forms.Label();
            this.productionBox = new System.Windows.Forms.PictureBox();
            this.panel7 = new System.Windows.Forms.Panel();
            this.locationLabel = new System.Windows.Forms.Label();
            this.locationBox = new System.Windows.Forms.PictureBox();
            this.panel14 = new System.Windows.Forms.Panel();
            this.historyLabel = new System.Windows.Forms.Label();
            this.historyBox = new System.Windows.Forms.PictureBox();
            this.panel15 = new System.Windows.Forms.Panel();
            this.recuento2Label = new System.Windows.Forms.Label();
            this.recuento2Box = new System.Windows.Forms.PictureBox();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.documents.SuspendLayout();
            this.panel17.SuspendLayout();
            this.panel16.SuspendLayout();
            this.panel8.SuspendLayout();
            this.panel13.SuspendLayout();
            this.panel10.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel12.SuspendLayout();
            this.panel11.SuspendLayout();
            this.panel7.SuspendLayout();
            this.panel14.SuspendLayout();
            this.panel15.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.pickingTransferenciaLabel);
            this.panel2.Controls.Add(this.pickingTransferenciaBox);
            this.panel2.Location = new System.Drawing.Point(119, 138);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(110, 41);
            // 
            // pickingTransferenciaLabel
            // 
            this.pickingTransferenciaLabel.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.pickingTransferenciaLabel.Location = new System.Drawing.Point(41, 11);
            this.pickingTransferenciaLabel.Name = "pickingTransferenciaLabel";
            this.pickingTransferenciaLabel.Size = new System.Drawing.Size(61, 24);
            this.pickingTransferenciaLabel.Text = "Picking Transferencia";
            this.pickingTransferenciaLabel.Click += new System.EventHandler(this.pickingTransferenciaLabel_Click);
            // 
            // pickingTransferenciaBox
            // 
            this.pickingTransferenciaBox.BackColor = System.Drawing.Color.White;
            this.pickingTransferenciaBox.Image = ((System.Drawing.Image)(resources.GetObject("pickingTransferenciaBox.Image")));
            this.pickingTransferenciaBox.Location = new System.Drawing.Point(3, 3);
            this.pickingTransferenciaBox.Name = "pickingTransferenciaBox";
            this.pickingTransferenciaBox.Size = new System.Drawing.Size(32, 32);
            this.pickingTransferenciaBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pickingTransferenciaBox.Click += new System.EventHandler(this.pickingTransferenciaBox_Click);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.Controls.Add(this.stockLabel);
            this.panel4.Controls.Add(this.stockBox);
            this.panel4.Location = new System.Drawing.Point(3, 279);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(110, 41);
            // 
            // stockLabel
            // 
            this.stockLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.stockLabel.Location = new System.Drawing.Point(41, 15);
            this.stockLabel.Name = "stockLabel";
            this.stockLabel.Size = new System.Drawing.Size(61, 20);
            this.stockLabel.Text = "Stock";
            this.stockLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.stockLabel.Click += new System.EventHandler(this.stockLabel_Click);
            // 
            // stockBox
            // 
            this.stockBox.BackColor = System.Drawing.Color.White;
            this.stockBox.Image = ((System.Drawing.Image)(resources.GetObject("stockBox.Image")));
            this.stockBox.Location = new System.Drawing.Point(3, 3);
            this.stockBox.Name = "stockBox";
            this.stockBox.Size = new System.Drawing.Size(32, 32);
            this.stockBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.stockBox.Click += new System.EventHandler(this.stockBox_Click);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.pickingLabel);
            this.panel3.Controls.Add(this.pickingBox);
            this.panel3.Location = new System.Drawing.Point(3, 185);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(110, 41);
            // 
            // pickingLabel
            // 
            this.pickingLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.pickingLabel.Location = new System.Drawing.Point(41, 15);
            this.pickingLabel.Name = "pickingLabel";
            this.pickingLabel.Size = new System.Drawing.Size(61, 20);
            this.pickingLabel.Text = "Picking";
            this.pickingLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.pickingLabel.Click += new System.EventHandler(this.pickingLabel_Click);
            // 
            // pickingBox
            // 
            this.pickingBox.BackColor = System.Drawing.Color.White;
            this.pickingBox.Image = ((System.Drawing.Image)(resources.GetObject("pickingBox.Image")));
            this.pickingBox.Location = new System.Drawing.Point(3, 3);
            this.pickingBox.Name = "pickingBox";
            this.pickingBox.Size = new System.Drawing.Size(32, 32);
            this.pickingBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pickingBox.Click += new System.EventHandler(this.pickingBox_Click);
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.Controls.Add(this.auditoriaLabel);
            this.panel5.Controls.Add(this.auditoriaBox);
            this.panel5.Location = new System.Drawing.Point(3, 232);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(110, 41);
            // 
            // auditoriaLabel
            // 
            this.auditoriaLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.auditoriaLabel.Location = new System.Drawing.Point(41, 15);
            this.auditoriaLabel.Name = "auditoriaLabel";
            this.auditoriaLabel.Size = new System.Drawing.Size(61, 20);
            this.auditoriaLabel.Text = "Auditoria";
            this.auditoriaLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.auditoriaLabel.Click += new System.EventHandler(this.auditoriaLabel_Click);
            // 
            // auditoriaBox
            // 
            this.auditoriaBox.BackColor = System.Drawing.Color.White;
            this.auditoriaBox.Image = ((System.Drawing.Image)(resources.GetObject("auditoriaBox.Image")));
            this.auditoriaBox.Location = new System.Drawing.Point(3, 3);
            this.auditoriaBox.Name = "auditoriaBox";
            this.auditoriaBox.Size = new System.Drawing.Size(32, 32);
            this.auditoriaBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.auditoriaBox.Click += new System.EventHandler(this.auditoriaBox_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.recepcionLabel);
            this.panel1.Controls.Add(this.recepcionBox);
            this.panel1.Location = new System.Drawing.Point(3, 44);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(110, 41);
            // 
            // recepcionLabel
            // 
            this.recepcionLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.recepcionLabel.Location = new System.Drawing.Point(41, 3);
            this.recepcionLabel.Name = "recepcionLabel";
            this.recepcionLabel.Size = new System.Drawing.Size(61, 32);
            this.recepcionLabel.Text = "Recepcion OC";
            this.recepcionLabel.Click += new System.EventHandler(this.recepcionLabel_Click);
            // 
            // recepcionBox
            // 
            this.recepcionBox.BackColor = System.Drawing.Color.White;
            this.recepcionBox.Image = ((System.Drawing.Image)(resources.GetObject("recepcionBox.Image")));
            this.recepcionBox.Location = new System.Drawing.Point(3, 3);
            this.recepcionBox.Name = "recepcionBox";
            this.recepcionBox.Size = new System.Drawing.Size(32, 32);
            this.recepcionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.recepcionBox.Click += new System.EventHandler(this.recepcionBox_Click);
            // 
            // title
            // 
            this.title.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.title.BackColor = System.Drawing.Color.Gainsboro;
            this.title.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.title.Location = new System.Drawing.Point(3, 5);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(632, 26);
            this.title.Text = "Menu Principal";
            this.title.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // loading
            // 
            this.loading.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.loading.BackColor = System.Drawing.Color.Gainsboro;
            this.loading.Location = new System.Drawing.Point(3, 44);
            this.loading.Name = "loading";
            this.loading.Size = new System.Drawing.Size(226, 326);
            this.loading.Text = "Cargando...";
            this.loading.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // documents
            // 
            this.documents.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.documents.AutoScroll = true;
            this.documents.BackColor = System.Drawing.Color.White;
            this.documents.Controls.Add(this.panel17);
            this.documents.Controls.Add(this.panel16);
            this.documents.Controls.Add(this.loading);
            this.documents.Controls.Add(this.panel8);
            this.documents.Controls.Add(this.panel13);
            this.documents.Controls.Add(this.panel10);
            this.documents.Controls.Add(this.panel6);
            this.documents.Controls.Add(this.panel12);
            this.documents.Controls.Add(this.panel11);
            this.documents.Controls.Add(this.title);
            this.documents.Controls.Add(this.panel1);
            this.documents.Controls.Add(this.panel5);
            this.documents.Controls.Add(this.panel3);
            this.documents.Controls.Add(this.panel4);
            this.documents.Controls.Add(this.panel2);
            this.documents.Controls.Add(this.panel7);
            this.documents.Controls.Add(this.panel14);
            this.documents.Controls.Add(this.panel15);
            this.documents.Location = new System.Drawing.Point(0, 0);
            this.documents.Name = "documents";
            this.documents.Size = new System.Drawing.Size(638, 455);
            // 
            // panel17
            // 
            this.panel17.BackColor = System.Drawing.Color.White;
            this.panel17.Controls.Add(this.label1);
            this.panel17.Controls.Add(this.pictureBox1);
            this.panel17.Location = new System.Drawing.Point(3, 373);
            this.panel17.Name = "panel17";
            this.panel17.Size = new System.Drawing.Size(110, 41);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(41, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 24);
            this.label1.Text = "Cambiar Password";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
            // 
            // panel16
            // 
            this.panel16.BackColor = System.Drawing.Color.White;
            this.panel16.Controls.Add(this.userLabel);
            this.panel16.Controls.Add(this.userBox);
            this.panel16.Location = new System.Drawing.Point(119, 373);
            this.panel16.Name = "panel16";
            this.panel16.Size = new System.Drawing.Size(110, 41);
            // 
            // userLabel
            // 
            this.userLabel.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.userLabel.Location = new System.Drawing.Point(41, 11);
            this.userLabel.Name = "userLabel";
            this.userLabel.Size = new System.Drawing.Size(61, 24);
            this.userLabel.Text = "Datos Usuario";
            this.userLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.userLabel.Click += new System.EventHandler(this.userLabel_Click);
            // 
            // userBox
            // 
            this.userBox.BackColor = System.Drawing.Color.White;
            this.userBox.Image = ((System.Drawing.Image)(resources.GetObject("userBox.Image")));
            this.userBox.Location = new System.Drawing.Point(3, 3);
            this.userBox.Name = "userBox";
            this.userBox.Size = new System.Drawing.Size(32, 32);
            this.userBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.userBox.Click += new System.EventHandler(this.userBox_Click);
            // 
            // panel8
            // 
            this.panel8.BackColor = System.Drawing.Color.White;
            this.panel8.Controls.Add(this.printLabel);
            this.panel8.Controls.Add(this.printBox);
            this.panel8.Location = new System.Drawing.Point(119, 326);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(110, 41);
            // 
            // printLabel
            // 
            this.printLabel.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.printLabel.Location = new System.Drawing.Point(41, 11);
            this.printLabel.Name = "printLabel";
            this.printLabel.Size = new System.Drawing.Size(61, 24);
            this.printLabel.Text = "Imprimir Productos";
            this.printLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.printLabel.Click += new System.EventHandler(this.printLabel_Click);
            // 
            // printBox
            // 
            this.printBox.BackColor = System.Drawing.Color.White;
            this.printBox.Image = ((System.Drawing.Image)(resources.GetObject("printBox.Image")));
            this.printBox.Location = new System.Drawing.Point(3, 3);
            this.printBox.Name = "printBox";
            this.printBox.Size = new System.Drawing.Size(32, 32);
            this.printBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.printBox.Click += new System.EventHandler(this.printBox_Click);
            // 
            // panel13
            // 
            this.panel13.BackColor = System.Drawing.Color.White;
            this.panel13.Controls.Add(this.recuentoLabel);
            this.panel13.Controls.Add(this.recuentoBox);
            this.panel13.Location = new System.Drawing.Point(119, 185);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(110, 41);
            // 
            // recuentoLabel
            // 
            this.recuentoLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.recuentoLabel.Location = new System.Drawing.Point(41, 15);
            this.recuentoLabel.Name = "recuentoLabel";
            this.recuentoLabel.Size = new System.Drawing.Size(61, 20);
            this.recuentoLabel.Text = "Recuento";
            this.recuentoLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.recuentoLabel.Click += new System.EventHandler(this.recuentoLabel_Click);
            // 
            // recuentoBox
            // 
            this.recuentoBox.BackColor = System.Drawing.Color.White;
            this.recuentoBox.Image = ((System.Drawing.Image)(resources.GetObject("recuentoBox.Image")));
            this.recuentoBox.Location = new System.Drawing.Point(3, 3);
            this.recuentoBox.Name = "recuentoBox";
            this.recuentoBox.Size = new System.Drawing.Size(32, 32);
            this.recuentoBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.recuentoBox.Click += new System.EventHandler(this.recuentoBox_Click);
            // 
            // panel10
            // 
            this.panel10.BackColor = System.Drawing.Color.White;
            this.panel10.Controls.Add(this.reservacionLabel);
            this.panel10.Controls.Add(this.reservacionBox);
            this.panel10.Location = new System.Drawing.Point(119, 44);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(110, 41);
            // 
            // reservacionLabel
            // 
            this.reservacionLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.reservacionLabel.Location = new System.Drawing.Point(41, 3);
            this.reservacionLabel.Name = "reservacionLabel";
            this.reservacionLabel.Size = new System.Drawing.Size(61, 32);
            this.reservacionLabel.Text = "Recepcion Reserva";
            this.reservacionLabel.Click += new System.EventHandler(this.reservacionLabel_Click);
            // 
            // reservacionBox
            // 
            this.reservacionBox.BackColor = System.Drawing.Color.White;
            this.reservacionBox.Image = ((System.Drawing.Image)(resources.GetObject("reservacionBox.Image")));
            this.reservacionBox.Location = new System.Drawing.Point(3, 3);
            this.reservacionBox.Name = "reservacionBox";
            this.reservacionBox.Size = new System.Drawing.Size(32, 32);
            this.reservacionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.reservacionBox.Click += new System.EventHandler(this.reservacionBox_Click);
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.White;
            this.panel6.Controls.Add(this.transferenciaLabel);
            this.panel6.Controls.Add(this.transferenciaBox);
            this.panel6.Location = new System.Drawing.Point(3, 138);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(110, 41);
            // 
            // transferenciaLabel
            // 
            this.transferenciaLabel.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.transferenciaLabel.Location = new System.Drawing.Point(41, 14);
            this.transferenciaLabel.Name = "transferenciaLabel";
            this.transferenciaLabel.Size = new System.Drawing.Size(61, 21);
            this.transferenciaLabel.Text = "Transferencia en Bodega";
            this.transferenciaLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.transferenciaLabel.Click += new System.EventHandler(this.transferenciaLabel_Click);
            // 
            // transferenciaBox
            // 
            this.transferenciaBox.BackColor = System.Drawing.Color.White;
            this.transferenciaBox.Image = ((System.Drawing.Image)(resources.GetObject("transferenciaBox.Image")));
            this.transferenciaBox.Location = new System.Drawing.Point(3, 3);
            this.transferenciaBox.Name = "transferenciaBox";
            this.transferenciaBox.Size = new System.Drawing.Size(32, 32);
            this.transferenciaBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.transferenciaBox.Click += new System.EventHandler(this.transferenciaBox_Click);
            // 
            // panel12
            // 
            this.panel12.BackColor = System.Drawing.Color.White;
            this.panel12.Controls.Add(this.pickingOtLabel);
            this.panel12.Controls.Add(this.pickingOtBox);
            this.panel12.Location = new System.Drawing.Point(119, 91);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(110, 41);
            // 
            // pickingOtLabel
            // 
            this.pickingOtLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.pickingOtLabel.Location = new System.Drawing.Point(41, 15);
            this.pickingOtLabel.Name = "pickingOtLabel";
            this.pickingOtLabel.Size = new System.Drawing.Size(61, 20);
            this.pickingOtLabel.Text = "Picking OT";
            this.pickingOtLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.pickingOtLabel.Click += new System.EventHandler(this.pickingOtLabel_Click);
            // 
            // pickingOtBox
            // 
            this.pickingOtBox.BackColor = System.Drawing.Color.White;
            this.pickingOtBox.Image = ((System.Drawing.Image)(resources.GetObject("pickingOtBox.Image")));
            this.pickingOtBox.Location = new System.Drawing.Point(3, 3);
            this.pickingOtBox.Name = "pickingOtBox";
            this.pickingOtBox.Size = new System.Drawing.Size(32, 32);
            this.pickingOtBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pickingOtBox.Click += new System.EventHandler(this.pickingOtBox_Click);
            // 
            // panel11
            // 
            this.panel11.BackColor = System.Drawing.Color.White;
            this.panel11.Controls.Add(this.produccionLabel);
            this.panel11.Controls.Add(this.productionBox);
            this.panel11.Location = new System.Drawing.Point(3, 91);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(110, 41);
            // 
            // produccionLabel
            // 
            this.produccionLabel.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.produccionLabel.Location = new System.Drawing.Point(41, 15);
            this.produccionLabel.Name = "produccionLabel";
            this.produccionLabel.Size = new System.Drawing.Size(61, 20);
            this.produccionLabel.Text = "Produccion";
            this.produccionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.produccionLabel.Click += new System.EventHandler(this.produccionLabel_Click);
            // 
            // productionBox
            // 
            this.productionBox.BackColor = System.Drawing.Color.White;
            this.productionBox.Image = ((System.Drawing.Image)(resources.GetObject("productionBox.Image")));
            this.productionBox.Location = new System.Drawing.Point(3, 3);
            this.productionBox.Name = "productionBox";
            this.productionBox.Size = new System.Drawing.Size(32, 32);
            this.productionBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.productionBox.Click += new System.EventHandler(this.productionBox_Click);
            // 
            // panel7
            // 
            this.panel7.BackColor = System.Drawing.Color.White;
            this.panel7.Controls.Add(this.locationLabel);
            this.panel7.Controls.Add(this.locationBox);
            this.panel7.Location = new System.Drawing.Point(119, 279);
            this.panel7.Name = "panel7";
            this.panel7.Size = new System.Drawing.Size(110, 41);
            // 
            // locationLabel
            // 
            this.locationLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular);
            this.locationLabel.Location = new System.Drawing.Point(41, 15);
            this.locationLabel.Name = "locationLabel";
            this.locationLabel.Size = new System.Drawing.Size(61, 20);
            this.locationLabel.Text = "Stock Ubi.";
            this.locationLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.locationLabel.Click += new System.EventHandler(this.locationLabel_Click);
            // 
            // locationBox
            // 
            this.locationBox.BackColor = System.Drawing.Color.White;
            this.locationBox.Image = ((System.Drawing.Image)(resources.GetObject("locationBox.Image")));
            this.locationBox.Location = new System.Drawing.Point(3, 3);
            this.locationBox.Name = "locationBox";
            this.locationBox.Size = new System.Drawing.Size(32, 32);
            this.locationBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.locationBox.Click += new System.EventHandler(this.locationBox_Click);
            // 
            // panel14
            // 
            this.panel14.BackColor = System.Drawing.Color.White;
            this.panel14.Controls.Add(this.historyLabel);
            this.panel14.Controls.Add(this.historyBox);
            this.panel14.Location = new System.Drawing.Point(3, 326);
            this.panel14.Name = "panel14";
            this.panel14.Size = new System.Drawing.Size(110, 41);
            // 
            // historyLabel
            // 
            this.historyLabel.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.historyLabel.Location = new System.Drawing.Point(41, 11);
            this.historyLabel.Name = "historyLabel";
            this.historyLabel.Size = new System.Drawing.Size(61, 24);
            this.historyLabel.Text = "Productos Ubicacion";
            this.historyLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.historyLabel.Click += new System.EventHandler(this.historyLabel_Click);
            // 
            // historyBox
            // 
            this.historyBox.BackColor = System.Drawing.Color.White;
            this.historyBox.Image = ((System.Drawing.Image)(resources.GetObject("historyBox.Image")));
            this.historyBox.Location = new System.Drawing.Point(3, 3);
            this.historyBox.Name = "historyBox";
            this.historyBox.Size = new System.Drawing.Size(32, 32);
            this.historyBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.historyBox.Click += new System.EventHandler(this.historyBox_Click);
            // 
            // panel15
            // 
            this.panel15.BackColor = System.Drawing.Color.White;
            this.panel15.Controls.Add(this.recuento2Label);
            this.panel15.Controls.Add(this.recuento2Box);
            this.panel15.Location = new System.Drawing.Point(119, 232);
            this.panel15.Name = "panel15";
            this.panel15.Size = new System.Drawing.Size(110, 41);
            // 
            // recuento2Label
            // 
            this.recuento2Label.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular);
            this.recuento2Label.Location = new System.Drawing.Point(41, 11);
            this.recuento2Label.Name = "recuento2Label";
            this.recuento2Label.Size = new System.Drawing.Size(61, 24);
            this.recuento2Label.Text = "Recuento Selectivo";
            this.recuento2Label.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.recuento2Label.Click += new System.EventHandler(this.recuento2Label_Click);
            // 
            // recuento2Box
            // 
            this.recuento2Box.BackColor = System.Drawing.Color.White;
            this.recuento2Box.Image = ((System.Drawing.Image)(resources.GetObject("recuento2Box.Image")));
            this.recuento2Box.Location = new System.Drawing.Point(3, 3);
            this.recuento2Box.Name = "recuento2Box";
            this.recuento2Box.Size = new System.Drawing.Size(32, 32);
            this.recuento2Box.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.recuento2Box.Click += new System.EventHandler(this.recuento2Box_Click);
            // 
            // Document
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.documents);
            this.Menu = this.mainMenu;
            this.Name = "Document";
            this.Text = "Menu";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.documents.ResumeLayout(false);
            this.panel17.ResumeLayout(false);
            this.panel16.ResumeLayout(false);
            this.panel8.ResumeLayout(false);
            this.panel13.ResumeLayout(false);
            this.panel10.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel12.ResumeLayout(false);
            this.panel11.ResumeLayout(false);
            this.panel7.ResumeLayout(false);
            this.panel14.ResumeLayout(false);
            this.panel15.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Used only as a one-shot delay: every tick disables it before acting, and each caller
        /// sets Interval and Enabled afterwards.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.MainMenu mainMenu;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label pickingTransferenciaLabel;
        private System.Windows.Forms.PictureBox pickingTransferenciaBox;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Label stockLabel;
        private System.Windows.Forms.PictureBox stockBox;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label pickingLabel;
        private System.Windows.Forms.PictureBox pickingBox;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label auditoriaLabel;
        private System.Windows.Forms.PictureBox auditoriaBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label recepcionLabel;
        private System.Windows.Forms.PictureBox recepcionBox;
        private System.Windows.Forms.Label title;
        /// <summary>
        /// Status label that replaces the tiles while a logout is pending or its error is shown;
        /// exitMenu_Click treats its visibility as "busy".
        /// </summary>
        private System.Windows.Forms.Label loading;
        /// <summary>
        /// Scrolling container anchored on all four sides, holding the title, the loading label and
        /// all 16 tiles.
        /// </summary>
        private System.Windows.Forms.Panel documents;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Label produccionLabel;
        private System.Windows.Forms.PictureBox productionBox;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.Label pickingOtLabel;
        private System.Windows.Forms.PictureBox pickingOtBox;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label transferenciaLabel;
        private System.Windows.Forms.PictureBox transferenciaBox;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.Label reservacionLabel;
        private System.Windows.Forms.PictureBox reservacionBox;
        private System.Windows.Forms.Panel panel13;
        private System.Windows.Forms.Label recuentoLabel;
        private System.Windows.Forms.PictureBox recuentoBox;
        private System.Windows.Forms.Panel panel7;
        private System.Windows.Forms.Label locationLabel;
        private System.Windows.Forms.PictureBox locationBox;
        private System.Windows.Forms.Panel panel8;
        private System.Windows.Forms.Label printLabel;
        private System.Windows.Forms.PictureBox printBox;
        private System.Windows.Forms.Panel panel14;
        private System.Windows.Forms.Label historyLabel;
        private System.Windows.Forms.PictureBox historyBox;
        private System.Windows.Forms.Panel panel15;
        private System.Windows.Forms.Label recuento2Label;
        private System.Windows.Forms.PictureBox recuento2Box;
        private System.Windows.Forms.Panel panel16;
        private System.Windows.Forms.Label userLabel;
        private System.Windows.Forms.PictureBox userBox;
        private System.Windows.Forms.Panel panel17;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;




        
        //Variables

        // Objecto de tipo business
        private Service service = null;

        // Operacion activa
        private string operation = null;

        /// <summary>
        /// Creates the timer only when the field is null, so repeated calls reuse one instance and
        /// never attach timer_Tick twice. A new timer starts disabled with a 1000 ms interval.
        /// </summary>
        private void initTimer()
        {
            if (timer == null)
            {
                this.timer = new Timer();
                this.timer.Tick += new EventHandler(timer_Tick);
                this.timer.Enabled = false;
                this.timer.Interval = 1000;
            }
        }

        public Document()
        {
            // Must run before the lines below, which use loading, documents and mainMenu built
            // here.
            InitializeComponent();
            
            // Obtener servicio
            this.service = new Service();

            // Menu
            this.loading.Visible = false;
            this.documents.Visible = true;
            // Ciclo de actualizacion
            this.timer = null;
            // The designer created a timer with no Tick handler; clearing the field first makes
            // initTimer replace it with one wired to timer_Tick.
            this.initTimer();
            
            // Menu Options
            MenuItem sair = new MenuItem();
            sair.Text = "Salir";
            sair.Click += new EventHandler(exitMenu_Click);

            MenuItem logout = new MenuItem();
            logout.Text = "Logout";
            logout.Click += new EventHandler(logoutMenu_Click);

            // The order of adding decides the order on the menu bar: Salir first, then Logout.
            this.mainMenu.MenuItems.Add(sair);
            this.mainMenu.MenuItems.Add(logout);

            // En evento de foco recibido
            // un metodo que verifica si esta autenticado
            this.Activated += new EventHandler(Document_GotFocus);
        }

        /// <summary>
        /// Hooked to Activated, so it runs each time the form regains activation, including when a
        /// child form opened from a tile is closed. A false IsAuth closes the form silently. An
        /// exception is shown as "Error: " plus its message, and the form is closed as well.
        /// </summary>
        private void Document_GotFocus(object sender, EventArgs e)
        {
            // Si no esta autenticado hay que cerrar la aplicacion

            try
            {
                if (!this.service.IsAuth())
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                this.Close();
            }

        }

        /// <summary>
        /// Shows or hides all 16 tile panels together; callers pair false with showing the loading
        /// label and true with hiding it.
        /// </summary>
        private void toggleBoxs(bool value)
        {
            this.panel1.Visible = value;
            this.panel2.Visible = value;
            this.panel3.Visible = value;
            this.panel4.Visible = value;
            this.panel5.Visible = value;
            this.panel6.Visible = value;
            this.panel7.Visible = value;
            this.panel10.Visible = value;
            this.panel11.Visible = value;
            this.panel12.Visible = value;
            this.panel13.Visible = value;
            this.panel8.Visible = value;
            this.panel14.Visible = value;
            this.panel15.Visible = value;
            this.panel16.Visible = value;
            this.panel17.Visible = value;
        }

        #region Menu and operations


        /// <summary>
        /// Does not log out here; it only shows the message, hides the tiles and schedules
        /// timer_Tick one second later. This gives the message loop a chance to paint the label
        /// before Service.Logout runs.
        /// </summary>
        private void logoutMenu_Click(object sender, EventArgs e)
        {
            this.loading.Text = "Liberando documentos y cerrando sesion...";
            this.loading.Visible = true;
            this.toggleBoxs(false);

            this.operation = "logout";
            this.initTimer();
            this.timer.Interval = 1000;
            this.timer.Enabled = true;
        }

        /// <summary>
        /// Ignored while the loading label is visible, so the form cannot be closed mid-logout or
        /// while the logout error is displayed.
        /// </summary>
        private void exitMenu_Click(object sender, EventArgs e)
        {
            if (this.loading.Visible)
            {
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Disables the timer first, so each arming produces exactly one tick; the operation field
        /// decides what the tick does.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            this.initTimer();
            this.timer.Enabled = false;

            if (this.operation == "logout")
            {
                try
                {
                    // Logout
                    this.service.Logout();
                    // Regresamos al inicio
                    Home home = new Home();
                    // On success Home is shown, and the loading message stays on this form.
                    home.Show();
                }
                catch (System.Exception)
                {
                    this.loading.Text = "No logro cerrarse la sesion. Intentar nuevamente";
                    this.loading.Visible = true;
                    this.toggleBoxs(false);

                    // Failure trace: click, 1000 ms, Logout throws, message shown for 3000 ms. The
                    // next tick then takes the "error" branch, clears the label, restores the
                    // tiles and resets operation to null.
                    this.operation = "error";
                    this.initTimer();
                    this.timer.Interval = 3000;
                    this.timer.Enabled = true;
                }
            }
            else
            {
                // The "error" branch and the fallback branch do the same thing; the fallback
                // covers a tick with operation null or any other value.
                if (this.operation == "error")
                {
                    this.loading.Text = "";
                    this.loading.Visible = false;
                    this.toggleBoxs(true);

                    this.operation = null;
                }
                else
                {
                    this.loading.Text = "";
                    this.loading.Visible = false;
                    this.toggleBoxs(true);

                    this.operation = null;
                }
            }
        }

        #endregion


        /// <summary>
        /// Opens the pending-documents list for the "recepcion" key with a null second argument.
        /// The other list tiles follow the same pattern with their own key.
        /// </summary>
        private void recepcion_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("recepcion", null);
            pendientes.Show();
        }

        

        private void reservacion_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("reservacion", null);
            pendientes.Show();
        }

        /// <summary>
        /// Checks ExistTransfer first. If it is false, StartTransfer is called before TransferWhs
        /// opens; if it is true, Inventory opens without starting anything. Any exception is shown
        /// in a message box, and the form that would have followed the throwing call is not opened.
        /// </summary>
        private void transferencia_Click()
        {
            try
            {
                if (this.service == null) {
                    return;
                }
                if (!this.service.ExistTransfer())
                {
                    this.service.StartTransfer();
                    TransferWhs transfer = new TransferWhs();
                    transfer.Show();
                }
                else
                {
                    Inventory inventory = new Inventory();
                    inventory.Show();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void pickingTransferencia_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("transferencia", null);
            pendientes.Show();
        }

        private void produccion_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("produccion", null);
            pendientes.Show();
        }

        private void picking_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("picking", null);
            pendientes.Show();
        }

        private void pickingOt_Click()
        {
            if (this.service == null)
            {
                return;
            }
            // The key here is "picking_ot", with an underscore, unlike the "Picking OT" tile text.
            Pendients pendientes = new Pendients("picking_ot", null);
            pendientes.Show();
        }

        private void recuento_Click()
        {
            if (this.service == null) {
                return;
            }
            // Both count tiles use the "recuento" key and differ only in the second argument:
            // "ciego" here and "selectivo" in recuento2_Click.
            Pendients pendientes = new Pendients("recuento", "ciego");
            pendientes.Show();
        }

        private void recuento2_Click()
        {
            if (this.service == null) {
                return;
            }
            Pendients pendientes = new Pendients("recuento", "selectivo");
            pendientes.Show();
        }

        private void stock_Click()
        {
            if (this.service == null) {
                return;
            }
            // Stock, audit and history tiles all open the Search form and differ only in the key
            // passed: "stock", "audit" or "history".
            Search search = new Search("stock");
            search.Show();
        }

        private void audit_Click()
        {
            if (this.service == null) {
                return;
            }
            Search search = new Search("audit");
            search.Show();
        }

        private void config_Click()
        {
            if (this.service == null) {
                return;
            }
            Config config = new Config();
            config.Show();
        }

        private void entrada_Click()
        {
            try
            {
                if (this.service == null) {
                    return;
                }
                // StartInput runs before Inventory is created; if it throws, Inventory is not
                // shown and the error appears in a message box.
                this.service.StartInput();
                Inventory inventory = new Inventory();
                inventory.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        private void salida_Click()
        {
            try
            {
                if (this.service == null) {
                    return;
                }
                // Same as entrada_Click, but calls StartOutput before opening Inventory.
                this.service.StartOutput();
                Inventory inventory = new Inventory();
                inventory.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }




        /// <summary>
        /// Opens the same Config form as config_Click, but wrapped in a try/catch that reports
        /// failures in a message box. This is the method behind the "Datos Usuario" tile.
        /// </summary>
        private void user_Click()
        {
            try
            {
                if (this.service == null) {
                    return;
                }
                Config info = new Config();
                info.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        
        #region Buttons events


        /// <summary>
        /// Each tile's picture and label forward to one shared method, so clicking the icon or the
        /// text behaves the same.
        /// </summary>
        private void recepcionBox_Click(object sender, EventArgs e)
        {
            this.recepcion_Click();
        }

        private void recepcionLabel_Click(object sender, EventArgs e)
        {
            this.recepcion_Click();
        }

        private void pickingTransferenciaBox_Click(object sender, EventArgs e)
        {
            this.pickingTransferencia_Click();
        }

        private void pickingTransferenciaLabel_Click(object sender, EventArgs e)
        {
            this.pickingTransferencia_Click();
        }

        private void stockBox_Click(object sender, EventArgs e)
        {
            this.stock_Click();
        }

        private void stockLabel_Click(object sender, EventArgs e)
        {
            this.stock_Click();
        }

        private void pickingBox_Click(object sender, EventArgs e)
        {
            this.picking_Click();
        }

        private void pickingLabel_Click(object sender, EventArgs e)
        {
            this.picking_Click();
        }

        private void productionBox_Click(object sender, EventArgs e)
        {
            this.produccion_Click();
        }

        private void produccionLabel_Click(object sender, EventArgs e)
        {
            this.produccion_Click();
        }

        private void entradaBox_Click(object sender, EventArgs e)
        {
            this.entrada_Click();
        }

        private void entradaLabel_Click(object sender, EventArgs e)
        {
            this.entrada_Click();
        }

        private void salidaBox_Click(object sender, EventArgs e)
        {
            this.salida_Click();
        }

        private void salidaLabel_Click(object sender, EventArgs e)
        {
            this.salida_Click();
        }

        private void auditoriaBox_Click(object sender, EventArgs e)
        {
            this.audit_Click();
        }

        private void auditoriaLabel_Click(object sender, EventArgs e)
        {
            this.audit_Click();
        }

        private void configBox_Click(object sender, EventArgs e)
        {
            this.config_Click();
        }

        private void configLabel_Click(object sender, EventArgs e)
        {
            this.config_Click();
        }

        private void pickingOtBox_Click(object sender, EventArgs e)
        {
            this.pickingOt_Click();
        }

        private void pickingOtLabel_Click(object sender, EventArgs e)
        {
            this.pickingOt_Click();
        }

        private void reservacionBox_Click(object sender, EventArgs e)
        {
            this.reservacion_Click();
        }

        private void reservacionLabel_Click(object sender, EventArgs e)
        {
            this.reservacion_Click();
        }

        private void transferenciaBox_Click(object sender, EventArgs e)
        {
            this.transferencia_Click();
        }

        private void transferenciaLabel_Click(object sender, EventArgs e)
        {
            this.transferencia_Click();
        }

        private void recuentoBox_Click(object sender, EventArgs e)
        {
            this.recuento_Click();
        }

        private void recuentoLabel_Click(object sender, EventArgs e)
        {
            this.recuento_Click();
        }


        private void locationBox_Click(object sender, EventArgs e)
        {
            this.location_Click();
        }

        private void locationLabel_Click(object sender, EventArgs e)
        {
            this.location_Click();
        }

        /// <summary>
        /// Passes three nulls, false and a new empty List&lt;Product&gt; to LocationReader, rather
        /// than a null list.
        /// </summary>
        private void location_Click()
        {
            if (this.service == null) {
                return;
            }
            LocationReader reader = new LocationReader(null, null, null, false, new List<Product>());
            reader.Show();
        }

        private void printBox_Click(object sender, EventArgs e)
        {
            this.print_Click();
        }

        private void printLabel_Click(object sender, EventArgs e)
        {
            this.print_Click();
        }

        /// <summary>
        /// Opens PrintProduct for the "Imprimir Productos" tile after the usual null-service check.
        /// </summary>
        private void print_Click()
        {
            if (this.service == null) {
                return;
            }
            PrintProduct print = new PrintProduct();
            print.Show();
        }

        private void history_Click()
        {
            if (this.service == null) {
                return;
            }
            Search history = new Search("history");
            history.Show();
        }


        /// <summary>
        /// Behind the "Cambiar Password" tile, whose controls are label1 and pictureBox1 in
        /// panel17.
        /// </summary>
        private void password_Click()
        {
            if (this.service == null) {
                return;
            }
            ChangePassword password = new ChangePassword();
            password.Show();
        }

        private void historyBox_Click(object sender, EventArgs e)
        {
            this.history_Click();
        }

        private void historyLabel_Click(object sender, EventArgs e)
        {
            this.history_Click();
        }

        private void recuento2Box_Click(object sender, EventArgs e)
        {
            this.recuento2_Click();
        }

        private void recuento2Label_Click(object sender, EventArgs e)
        {
            this.recuento2_Click();
        }

        private void userBox_Click(object sender, EventArgs e)
        {
            this.user_Click();
        }

        private void userLabel_Click(object sender, EventArgs e)
        {
            this.user_Click();
        }

        /// <summary>
        /// pictureBox1 and label1 are the picture and label of the password tile.
        /// </summary>
        private void pictureBox1_Click(object sender, EventArgs e)
        {
            this.password_Click();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            this.password_Click();
        }
        #endregion

        
    }
}
