/*
 * Lets the user record the document type, folio number and an optional exchange rate for the
 * service's current document. The constructor fills the fields from stored folio information. The
 * Continuar button validates the fields, saves them through the service, and then opens either the
 * Send form, with the products that have differences, or the Finish form. Whenever the form is
 * activated, it closes itself once the service reports no pending document.
 */
namespace control_inventario_ce
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Windows.Forms;
	using control_inventario_ce.Data;

	public partial class RecepcionFolioForm : Form
	{
		private Service service;
		private DocumentItem document;

		public RecepcionFolioForm()
		{
			try
			{
				InitializeComponent();
				this.service = new Service();
				this.document = this.service.CurrentDocument();
				this.typeCmb.Items.Clear();
				this.typeCmb.Items.Add(new ComboboxItem() { Text = "Factura", Value = "FE" });
				this.typeCmb.Items.Add(new ComboboxItem() { Text = "Guia de despacho", Value = "GD" });
				this.typeCmb.Items.Add(new ComboboxItem() { Text = "Orden de Compra (OC)", Value = "OC" });
				this.typeCmb.SelectedIndex = 0;

				string folioInfo = this.service.GetFolioInformation(this.document.doc_entry.ToString());
				if (!string.IsNullOrEmpty(folioInfo))
				{
					// Stored information is colon separated as type, folio and rate: for example
					// GD:1234:850,5 selects the second entry, sets folio 1234 and rate 850.5,
					// while an unknown type keeps the first entry.
					string[] parts = folioInfo.Split(new char[] { ':' });
					if (parts[0] == "FE")
					{
						this.typeCmb.SelectedIndex = 0;
					}
					else if (parts[0] == "GD")
					{
						this.typeCmb.SelectedIndex = 1;
					}
					else if (parts[0] == "OC")
					{
						this.typeCmb.SelectedIndex = 2;
					}
					this.folioTxt.Text = parts[1];
					this.tasaCtxt.Text = parts[2].Replace(",", ".");
				}

				this.label3.Text = this.label3.Text + " - Moneda : " + this.document.currency;
				this.Activated += new EventHandler(RecepcionFolioForm_GotFocus);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		private void RecepcionFolioForm_GotFocus(object sender, EventArgs e)
		{
			try
			{
				if (!this.service.pendientDocument())
				{
					this.Close();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button.ToolTipText == "Volver")
			{
				volver_Click();
				return;
			}
			if (e.Button.ToolTipText == "Continuar")
			{
				enviar_Click();
			}
		}

		private void volver_Click()
		{
			this.Close();
		}

		private void enviar_Click()
		{
			try
			{
				string type = (this.typeCmb.SelectedItem as ComboboxItem).Value.ToString();
				string folio = this.folioTxt.Text;
				string tasa = this.tasaCtxt.Text;

				if (string.IsNullOrEmpty(folio))
				{
					this.help.Text = "Debes ingresar el folio";
					return;
				}

				try
				{
					// Used only as a check, since the folio is still sent as text; input such as
					// 12a, or a number past the Int32 range, is rejected.
					Convert.ToInt32(folio);
				}
				catch
				{
					this.help.Text = "El valor ingresado para el folio debe ser un numero";
					return;
				}

				decimal? tasaCambio;
				if (!string.IsNullOrEmpty(tasa))
				{
					if (!TryParseTasaCambio(tasa, out tasaCambio))
					{
						this.help.Text = "El valor ingresado para la tasa de cambio debe ser un número válido";
						return;
					}
				}
				else
				{
					tasaCambio = null;
				}

				// Saved before the difference check, so it is stored whichever form opens next.
				this.service.SetFolioInformation(this.document.doc_entry.ToString(), type, folio, tasaCambio);

				List<Product> products = this.service.GetProductsWithDifference(this.document.doc_entry.ToString(), this.document.type);
				if (products.Count > 0)
				{
					Send sendForm = new Send(products);
					sendForm.Show();
				}
				else
				{
					Finish finishForm = new Finish(null);
					finishForm.Show();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error:" + ex.Message);
			}
		}

		private bool TryParseTasaCambio(string input, out decimal? result)
		{
			// Commas become dots before an invariant-culture parse, so 850,5 reads as 850.5, while
			// 1.234,5 becomes 1.234.5 and is rejected.
			input = input.Replace(',', '.');
			try
			{
				result = Convert.ToDecimal(input, CultureInfo.InvariantCulture);
				return true;
			}
			catch (FormatException)
			{
				result = 0m;
				return false;
			}
		}
	}
}
