/*
 * Lets the user choose one recommended storage location per product before locations are assigned.
 * The constructor splits the incoming products and arms a one-second timer. The first tick fetches
 * recommendations from the service, and LoadPanels draws a header per item code with one checkbox
 * row per recommendation under it. Checkbox changes are recorded in selected. Seleccionar turns
 * those choices into locations on the products still lacking one, hands all products to the
 * service and closes. The operation flag lets the same timer hide short messages, and WAIT lets
 * Cancelar close this form once it is reactivated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using control_inventario_ce.Data;

namespace control_inventario_ce
{
	public class LocationRecomendation : Form
	{
		public LocationRecomendation(List<Product> _products, List<Product> _recomendation)
		{
			try
			{
				InitializeComponent();
				service = new Service();
				// A new list holding the same Product objects, kept for the reader that Cancelar
				// opens; changes made to products in seleccionar_Click show through it too.
				fromReaderProducts = _products.Where((Product x) => true).ToList();
				products = _products;
				forRecomendation = _recomendation;
				// Products with location_quantity 0 still need a location and go to workProducts;
				// those above 0 stay in products. A product with a negative value lands in neither
				// list.
				workProducts = products.Where((Product p) => p.location_quantity == 0).ToList();
				products = products.Where((Product p) => p.location_quantity > 0).ToList();
				document = service.CurrentDocument();
				loading.Visible = true;
				loading.BringToFront();
				loading.Text = "Cargando recomendaciones...";
				loading.TextAlign = ContentAlignment.TopCenter;
				timer.Tick += timer_Tick;
				timer.Interval = 1000;
				timer.Enabled = true;
				Activated += LocationRecomendation_GotFocus;
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void LocationRecomendation_GotFocus(object sender, EventArgs e)
		{
			// Set only by cancelar_Click, so the form closes when it is activated again after the
			// reader it opened.
			if (WAIT)
			{
				Close();
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			try
			{
				timer.Enabled = false;
				// Once a message has been shown, operation stays "message", so every later tick
				// only hides the loading label instead of fetching again.
				if (operation == "message")
				{
					loading.SendToBack();
					loading.Visible = false;
					return;
				}
				try
				{
					// Each item's warehouse is the part of its location before the first '-', e.g.
					// "01-A-3" gives "01".
					itemsRecomendations = service.GetRecomendations(new GetRecomendationParams
					{
						Items = forRecomendation.Select((Product x) => new GetRecomendationItemParams
						{
							ItemCode = x.itemcode,
							Warehouse = x.location.Split('-').First()
						}).ToList()
					});
				}
				catch (WMSConnectionException ex)
				{
					// A WMSConnectionException also gets a message box; both failure paths leave
					// the label up for 3 seconds, then the next tick hides it and no panels are
					// loaded.
					MessageBox.Show(ex.Message);
					operation = "message";
					loading.Visible = true;
					loading.BringToFront();
					loading.Text = "No lograron cargarse las recomendaciones";
					loading.TextAlign = ContentAlignment.TopCenter;
					timer.Tick += timer_Tick;
					timer.Interval = 3000;
					timer.Enabled = true;
					return;
				}
				catch (Exception ex2)
				{
					operation = "message";
					loading.Visible = true;
					loading.BringToFront();
					loading.Text = "No lograron cargarse las recomendaciones: " + ex2.Message;
					loading.TextAlign = ContentAlignment.TopCenter;
					timer.Tick += timer_Tick;
					timer.Interval = 3000;
					timer.Enabled = true;
					return;
				}
				loading.Visible = false;
				loading.SendToBack();
				LoadPanels();
			}
			catch (Exception ex3)
			{
				MessageBox.Show("Error: " + ex3.Message);
			}
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button.ToolTipText == "Volver")
			{
				volver_Click();
				return;
			}
			if (e.Button.ToolTipText == "Seleccionar")
			{
				seleccionar_Click();
				return;
			}
			if (e.Button.ToolTipText == "Cancelar")
			{
				cancelar_Click();
			}
		}

		private void volver_Click()
		{
			Close();
		}

		private void seleccionar_Click()
		{
			try
			{
				// With nothing checked, the message path is reused: the label shows for 3 seconds
				// and the next tick hides it.
				if (selected.Keys.Count == 0)
				{
					operation = "message";
					loading.Text = "Debes seleccionar al menos una recomendacion";
					loading.Visible = true;
					loading.BringToFront();
					timer.Interval = 3000;
					timer.Enabled = true;
					return;
				}
				Dictionary<int, int>.KeyCollection keys = selected.Keys;
				Dictionary<string, List<string>> locationsByItemcode = new Dictionary<string, List<string>>();
				// The numbers in selected are the checkbox suffixes from LoadPanels and are read
				// here as positions in itemsRecomendations.
				for (int i = 0; i < itemsRecomendations.Count; i++)
				{
					if (keys.Contains(i))
					{
						Recomendation rec = itemsRecomendations[i];
						if (!locationsByItemcode.ContainsKey(rec.itemcode))
						{
							locationsByItemcode[rec.itemcode] = new List<string>();
						}
						// A second checked location for one item code aborts the whole selection,
						// so nothing is assigned until each product has at most one.
						if (locationsByItemcode[rec.itemcode].Count > 0)
						{
							operation = "message";
							loading.Visible = true;
							loading.BringToFront();
							loading.Text = "No puedes seleccionar mas de una recomendacion por producto";
							loading.TextAlign = ContentAlignment.TopCenter;
							timer.Tick += timer_Tick;
							timer.Interval = 3000;
							timer.Enabled = true;
							return;
						}
						locationsByItemcode[rec.itemcode].Add(rec.location);
					}
				}
				List<Product> list = new List<Product>();
				foreach (Product product in workProducts)
				{
					if (!locationsByItemcode.ContainsKey(product.itemcode))
					{
						list.Add(product);
						continue;
					}
					string location = locationsByItemcode[product.itemcode].First();
					// Quantity to place is stock_read for plain items and batch_serie_quantity
					// when batches or series are managed, e.g. manage_batch 1 picks
					// batch_serie_quantity.
					product.location_quantity = ((product.manage_batch == 0 && product.manage_serie == 0) ? product.stock_read : product.batch_serie_quantity);
					product.location = location;
					product.warehouse_destination = location.Split('-')[0];
					list.Add(product);
				}
				// The service receives the products that already had a location plus every work
				// product, whether assigned here or not.
				products.AddRange(list);
				service.AssignProductLocations(products);
				Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		private void cancelar_Click()
		{
			WAIT = true;
			// WAIT is set before the reader is shown so that this form closes through the
			// Activated handler when it is next activated.
			LocationReader reader = new LocationReader(fromReaderProducts, document.target_warehouse, "TO", false, new List<Product>());
			reader.Show();
		}

		/// <summary>
		/// Lays out one gray header per distinct item code, then one row per recommendation of that
		/// code, each 25 pixels below the last, starting at 32 just under the title.
		/// </summary>
		private void LoadPanels()
		{
			int panelIndex = 0;
			int top = 32;
			List<string> itemcodes = new List<string>();
			foreach (Recomendation itemsRecomendation in itemsRecomendations)
			{
				itemcodes.Add(itemsRecomendation.itemcode);
			}
			itemcodes = itemcodes.Distinct().ToList();
			foreach (string refProductItemcode in itemcodes)
			{
				List<Recomendation> recomendationsOfItem = itemsRecomendations.Where((Recomendation x) => x.itemcode == refProductItemcode).ToList();
				Panel headerPanel = new Panel();
				headerPanel.BackColor = Color.LightGray;
				headerPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				headerPanel.Location = new Point(3, top);
				headerPanel.Name = "panel" + panelIndex;
				headerPanel.Size = new Size(Size.Width - 6, 22);
				Label headerLabel = new Label();
				headerLabel.Location = new Point(3, 0);
				headerLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
				headerLabel.Name = refProductItemcode;
				headerLabel.Text = refProductItemcode;
				headerLabel.Size = new Size(headerPanel.Size.Width - 6, 22);
				headerLabel.TabIndex = 10;
				headerPanel.Controls.Add(headerLabel);
				container.Controls.Add(headerPanel);
				top += 25;
				foreach (Recomendation recomendation in recomendationsOfItem)
				{
					Panel rowPanel = new Panel();
					rowPanel.BackColor = Color.LightGray;
					rowPanel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
					rowPanel.Location = new Point(3, top);
					rowPanel.Name = "panel" + panelIndex;
					rowPanel.Size = new Size(Size.Width - 6, 22);
					CheckBox check = new CheckBox();
					check.CheckStateChanged += check_CheckStateChanged;
					check.Location = new Point(3, 0);
					check.Anchor = AnchorStyles.Left;
					// panelIndex counts rows only, not headers, so item codes with 2 and 1
					// recommendations give check0, check1 and check2; check_CheckStateChanged
					// parses this number back.
					check.Name = "check" + panelIndex;
					check.Size = new Size(190, 22);
					check.TabIndex = 0;
					check.Text = recomendation.location;
					check.Font = new Font("Tahoma", 7f, FontStyle.Regular);
					Label available = new Label();
					available.Location = new Point(195, 0);
					available.Anchor = AnchorStyles.Left | AnchorStyles.Right;
					available.Name = "available" + panelIndex;
					available.Text = recomendation.stock;
					available.Size = new Size(23, 22);
					available.Font = new Font("Tahoma", 6f, FontStyle.Regular);
					available.TabIndex = 10;
					rowPanel.Controls.Add(check);
					rowPanel.Controls.Add(available);
					container.Controls.Add(rowPanel);
					top += 25;
					panelIndex++;
				}
			}
			container.BringToFront();
		}

		private void check_CheckStateChanged(object sender, EventArgs e)
		{
			try
			{
				CheckBox checkBox = sender as CheckBox;
				// Recovers the row number from the name, e.g. "check3" gives 3, and records or
				// drops it in selected.
				int index = Convert.ToInt32(checkBox.Name.Replace("check", ""));
				if (checkBox.Checked)
				{
					selected.Add(index, 1);
				}
				else
				{
					selected.Remove(index);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error: " + ex.Message);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(LocationRecomendation));
			components = new System.ComponentModel.Container();
			timer = new System.Windows.Forms.Timer(components);
			container = new System.Windows.Forms.Panel();
			title = new System.Windows.Forms.Label();
			loading = new System.Windows.Forms.Label();
			icons = new System.Windows.Forms.ImageList();
			label8 = new System.Windows.Forms.Label();
			toolbar = new System.Windows.Forms.ToolBar();
			volverBtn = new System.Windows.Forms.ToolBarButton();
			seleccionarBtn = new System.Windows.Forms.ToolBarButton();
			cancelarBtn = new System.Windows.Forms.ToolBarButton();
			container.SuspendLayout();
			SuspendLayout();
			container.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			container.AutoScroll = true;
			container.BackColor = Color.White;
			container.Controls.Add(title);
			container.Controls.Add(label8);
			container.Controls.Add(loading);
			container.Location = new Point(0, 23);
			container.Name = "container";
			container.Size = new Size(640, 432);
			title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			title.BackColor = Color.Gainsboro;
			title.Font = new Font("Tahoma", 12f, FontStyle.Bold);
			title.Location = new Point(0, 0);
			title.Name = "title";
			title.Size = new Size(640, 26);
			title.Text = "Recomendacion";
			title.TextAlign = ContentAlignment.TopCenter;
			label8.Location = new Point(13, 5100);
			label8.Name = "label8";
			label8.Size = new Size(195, 32);
			loading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			loading.BackColor = Color.Gainsboro;
			loading.Location = new Point(0, 50);
			loading.Name = "loading";
			loading.Size = new Size(640, 200);
			loading.Text = "Cargando";
			loading.TextAlign = ContentAlignment.TopCenter;
			icons.Images.Clear();
			icons.Images.Add((Image)componentResourceManager.GetObject("resource"));
			icons.Images.Add((Image)componentResourceManager.GetObject("resource1"));
			icons.Images.Add((Image)componentResourceManager.GetObject("resource2"));
			toolbar.Buttons.Add(volverBtn);
			toolbar.Buttons.Add(seleccionarBtn);
			toolbar.Buttons.Add(cancelarBtn);
			toolbar.ImageList = icons;
			toolbar.Name = "toolbar";
			toolbar.ButtonClick += new ToolBarButtonClickEventHandler(toolbar_ButtonClick);
			volverBtn.ImageIndex = 0;
			volverBtn.ToolTipText = "Volver";
			seleccionarBtn.ImageIndex = 1;
			seleccionarBtn.ToolTipText = "Seleccionar";
			cancelarBtn.ImageIndex = 2;
			cancelarBtn.ToolTipText = "Cancelar";
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScroll = true;
			BackColor = Color.White;
			ClientSize = new Size(638, 455);
			Controls.Add(toolbar);
			Controls.Add(container);
			Name = "LocationRecomendation";
			Text = "Recomendacion";
			WindowState = FormWindowState.Maximized;
			container.ResumeLayout(false);
			ResumeLayout(false);
		}

		private IContainer components;

		private System.Windows.Forms.Timer timer;

		private System.Windows.Forms.Panel container;

		private ImageList icons;

		private System.Windows.Forms.Label title;

		private System.Windows.Forms.Label loading;

		private System.Windows.Forms.Label label8;

		private ToolBar toolbar;

		private ToolBarButton volverBtn;

		private ToolBarButton seleccionarBtn;

		private ToolBarButton cancelarBtn;

		private Service service;

		private List<control_inventario_ce.Data.Product> fromReaderProducts;

		private List<control_inventario_ce.Data.Product> products;

		private List<control_inventario_ce.Data.Product> workProducts;

		private List<control_inventario_ce.Data.Product> forRecomendation;

		private string operation = "";

		/// <summary>
		/// Used as a set of checked row numbers; the value is always 1.
		/// </summary>
		private Dictionary<int, int> selected = new Dictionary<int, int>();

		private List<Recomendation> itemsRecomendations = new List<Recomendation>();

		private DocumentItem document;

		private bool WAIT;
	}
}
