/*
 * Drives the WinForms screens through reflection. Private fields supply the text boxes, labels,
 * timers and grids, and private handlers are invoked in place of button presses and focus events.
 * Type fills named boxes, presses one handler and returns the text of the form's "help" label,
 * where these screens write their messages. Most tests prepare a document with the JobTest
 * helpers, run one screen, then read the outcome back through Service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // The new screens driven as a user does: their text boxes filled, then the button's action
    // (needs an X display: .ci/run starts Xvfb).
    public class ScreenTests : JobTest
    {
        /// <summary>
        /// Looks the field up by name on the form's runtime type. A name that does not match gives
        /// a null FieldInfo, and GetValue then throws NullReferenceException.
        /// </summary>
        private static T Control<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Arguments are passed as given, so event handlers need a sender and EventArgs (null,
        /// EventArgs.Empty). The handler's return value, such as Authenticate's result, is passed
        /// back.
        /// </summary>
        private static object Press(Form form, string action, params object[] arguments)
        {
            return form.GetType().GetMethod(action, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, arguments);
        }

        /// <summary>
        /// Takes pairs of box name and text, so an odd count of strings throws
        /// IndexOutOfRangeException on the last i + 1. The form must have a "help" label.
        /// </summary>
        private static string Type(Form form, string action, params string[] boxesAndTexts)
        {
            for (int i = 0; i < boxesAndTexts.Length; i += 2)
            {
                Control<TextBox>(form, boxesAndTexts[i]).Text = boxesAndTexts[i + 1];
            }
            Press(form, action);
            return Control<Label>(form, "help").Text;
        }

        [Fact]
        public void HomeLetsInOnlyAnActiveUserWithItsPassword()
        {
            var home = new Home();
            // Companies have to be loaded before one can be selected.
            Press(home, "LoadCompanies");
            Control<ComboBox>(home, "companyCmb").SelectedIndex = 0;

            // A RUT of only a space counts as missing.
            Assert.Equal("Debes ingresar tu rut", Type(home, "continuar_Click", "rutTxt", " "));
            // continuar_Click takes the typed fields; the outcome is returned by Authenticate,
            // pressed separately.
            Type(home, "continuar_Click", "rutTxt", "11111111-1", "passwordTxt", "654321");
            Assert.Equal(control_inventario_ce.Login.UNAUTHORIZED, Press(home, "Authenticate"));
            Assert.Equal("Rut o password incorrectos", Control<Label>(home, "help").Text);
            // This user has the right password but is inactive.
            Type(home, "continuar_Click", "rutTxt", "44444444-4", "passwordTxt", "123456");
            Assert.Equal(control_inventario_ce.Login.UNAUTHORIZED, Press(home, "Authenticate"));
            Assert.Equal("Usuario inactivo", Control<Label>(home, "help").Text);
            // Neither refusal left a login stored.
            Assert.False(new Service().IsAuth());

            Type(home, "continuar_Click", "rutTxt", "11111111-1", "passwordTxt", "123456");
            Assert.Equal(control_inventario_ce.Login.AUTHORIZED, Press(home, "Authenticate"));
            Assert.Equal("11111111-1", new Service().ActiveUser.rut);
        }

        [Fact]
        public void ReaderCodeBarAddsAPlainReadAndFillsTheBatchOfAQrRead()
        {
            var service = Login();
            // The reader gets the receipt's lines and no bin.
            var reader = new ReaderCodeBar(Open(service, "recepcion", 4501), null);

            // A zero quantity is refused before the code is looked up.
            Assert.Equal("La cantidad ingresada debe ser un numero entero mayor a 0", Type(reader, "read", "codeTxt", "A1000", "quantityTxt", "0"));
            // The barcode and the lower-case item code both reach A1000, giving 3 + 2 = 5.
            Type(reader, "read", "codeTxt", "7800000000024", "quantityTxt", "3");
            Type(reader, "read", "codeTxt", "a1000", "quantityTxt", "2");
            // A QR read fills the batch and converts the expiration to year-month-day.
            Type(reader, "read", "codeTxt", "CODIGO_SAP:B2000;LOTE:L-9001;SERIE:;FECHA_DE_VENCIMIENTO:31/01/2027;CONSUMIR_ANTES:;", "quantityTxt", "4");
            // C5000 is not on the receipt.
            Assert.Equal("El producto no pertenece al documento", Type(reader, "read", "codeTxt", "C5000", "quantityTxt", "1"));

            Assert.Equal(new[] { "A1000 5  0 ", "B2000 4 L-9001 4 2027-01-31" },
                Lines(service).Select(p => $"{p.itemcode} {p.stock_read} {p.batch_serie_number} {p.batch_serie_quantity} {p.batch_serie_expiration}"));
        }

        [Fact]
        public void ReaderCodeBarReadsAtTheBinAndMirrorsTheRowForItsDestination()
        {
            var service = Login();
            // The transfer is read at bin 01-A-01-01.
            var reader = new ReaderCodeBar(Open(service, "transferencia", 501), "01-A-01-01");

            // B2000 is refused because that bin does not hold it.
            Assert.Equal("El producto no corresponde a la ubicacion leida", Type(reader, "read", "codeTxt", "B2000", "quantityTxt", "1"));
            Type(reader, "read", "codeTxt", "A1000", "quantityTxt", "5");

            // The read gives a FROM row at the bin and a TO row with no bin yet, both 5.
            Assert.Equal(new[] { "FROM 01-A-01-01 5", "TO - 5" }, Lines(service).Where(p => p.itemcode == "A1000")
                .Select(p => $"{p.location_type} {(string.IsNullOrEmpty(p.location) ? "-" : p.location)} {p.stock_read}").OrderBy(s => s));
            // With both rows read, A1000 shows no difference.
            Assert.DoesNotContain(service.GetProductsWithDifference("501", "transferencia"), p => p.itemcode == "A1000");
        }

        [Fact]
        public void BatchsSeriesAddsLotsToTheReadLineThatUbicacionThenPlacesOnce()
        {
            var service = Login();
            Open(service, "recepcion", 4501);
            Read(service, "A1000", 100);
            Read(service, "B2000", 50);
            var lote = new BatchsSeries(Lines(service).Where(p => p.itemcode == "B2000").ToList());
            // The lot of -5 is refused, so only 30 + 20 = 50 is kept, matching the 50 read.
            foreach (string[] lot in new[] { new[] { "L-9000", "-5" }, new[] { "L-9001", "30" }, new[] { "L-9002", "20" } })
            {
                Control<TextBox>(lote, "numberText").Text = lot[0];
                Control<TextBox>(lote, "quantityText").Text = lot[1];
                Press(lote, "agregar_Click");
            }
            Press(lote, "guardar_Click");
            Place(service, "01-A-01-02", "B2000");

            // Both lots keep the read line's linenum 1, and each is placed for its own quantity.
            Assert.Equal(new[] { "1 L-9001 01-A-01-02 30", "1 L-9002 01-A-01-02 20" }, Lines(service).Where(p => p.itemcode == "B2000")
                .Select(p => $"{p.linenum} {p.batch_serie_number} {p.location} {p.location_quantity}").OrderBy(s => s));
            Assert.Empty(service.GetProductsWithDifference("101", "recepcion"));
        }

        [Fact]
        public void TransferenciaTakesTheLotOfABarcodeReadThroughLoteAndPlacesItAfterAReset()
        {
            var service = Login();
            // The source and target warehouses are the same, so the stock only changes bins.
            Transfer(service, "01", "01");
            // The barcode is B2000, read as 5 at 01-B-01-01.
            Type(new ReaderCodeBar(Lines(service), "01-B-01-01"), "read", "codeTxt", "7800000000048", "quantityTxt", "5");

            var lote = new BatchsSeries(Lines(service).Where(p => p.stock_read != 0).ToList());
            // Lote shows the item and the quantity still to assign.
            Assert.Equal("B2000: 5", Control<Label>(lote, "productLabel").Text);
            // '*': BatchSerieSelection keeps L-2402 x5 of the item's lots, then Lote gets the focus back
            BatchSerieNumber lot = service.GetBatchSeries("B2000", "01", "LOTE").Single(b => b.number == "L-2402");
            lot.quantity = 5;
            service.SetBatchSerieTemp(new List<BatchSerieNumber> { lot });
            // The private WAIT flag is set before GotFocus is raised, so the handler takes up the
            // kept lot from the temp list.
            lote.GetType().GetField("WAIT", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(lote, true);
            Press(lote, "BatchsSeries_GotFocus", null, EventArgs.Empty);
            Press(lote, "guardar_Click");

            // Ubicacion with Resetear: LocationReader hands the TO rows to LocationSelection, whose one row is ticked
            var place = new LocationSelection(Lines(service).Where(p => p.location_type == "TO").ToList(), "01", "01-A-01-02", true);
            // LoadPanels builds the rows, and the selected map is then set by row index, here row
            // 0.
            Press(place, "LoadPanels");
            Control<Dictionary<int, int>>(place, "selected")[0] = 1;
            Press(place, "seleccionar_Click");
            // The transfer is sent and numbered 9501.
            Assert.Equal("9501", service.SendDocument());

            // 01-B-01-01 goes from 25 to 20 of L-2402.
            Assert.Equal(new[] { "B2000 L-2402 20" }, BinStock(service, "01-B-01-01"));
            // The 5 arrive beside the L-2401 already held.
            Assert.Equal(new[] { "B2000 L-2401 40", "B2000 L-2402 5" }, BinStock(service, "01-A-01-02"));
        }

        [Fact]
        public void LocationSelectionPlacesNothingOfARowUntickedAfterARefusedSelection()
        {
            var service = Login();
            Open(service, "recepcion", 4501);
            Read(service, "A1000", 100);
            Read(service, "B2000", 50);
            AddBatch(service, "B2000", "L-9001", "2027-01-31");
            var place = new LocationSelection(Lines(service), "01", "01-A-01-02", false);
            place.Show();
            // Controls.Find then reaches the check boxes and quantity boxes LoadPanels created,
            // one pair per row.
            Press(place, "LoadPanels");
            ((CheckBox)place.Controls.Find("check0", true)[0]).CheckState = CheckState.Checked;
            ((CheckBox)place.Controls.Find("check1", true)[0]).CheckState = CheckState.Checked;
            // Clearing B2000's quantity makes the selection fail with a message naming the item
            // and lot.
            place.Controls.Find("text1", true)[0].Text = "";
            Press(place, "seleccionar_Click");
            Assert.Equal("Debes indicar una cantidad para el producto B2000 con lote/serie L-9001", Control<Label>(place, "loading").Text);

            ((CheckBox)place.Controls.Find("check0", true)[0]).CheckState = CheckState.Unchecked;
            // A1000 is unticked and B2000 gets its full 50.
            place.Controls.Find("text1", true)[0].Text = "50";
            Press(place, "seleccionar_Click");

            // The refused first attempt gave A1000 no bin or quantity.
            Assert.Equal(new[] { "A1000 - 0", "B2000 01-A-01-02 50" },
                Lines(service).Select(p => $"{p.itemcode} {(string.IsNullOrEmpty(p.location) ? "-" : p.location)} {p.location_quantity}").OrderBy(s => s));
        }

        [Fact]
        public void BatchSerieSelectionTakesNoMoreOfASerialThanTheBinHolds()
        {
            var service = Login();
            // The selection lists serial item S3000 in warehouse 01 for a quantity of 2.
            var selection = new BatchSerieSelection(new Product { itemcode = "S3000", manage_serie = 1 }, "01", 2);
            // The timer tick loads the serials.
            Press(selection, "timer_Tick", null, EventArgs.Empty);
            // Asking 2 of SN001 exceeds the 1 unit a serial holds.
            selection.Controls.Find("text0", true)[0].Text = "2";
            ((CheckBox)selection.Controls.Find("check1", true)[0]).Checked = false;
            Press(selection, "seleccionar_Click");

            Assert.Equal("La cantidad del lote SN001 no puede ser mayor a 1", Control<Label>(selection, "loading").Text);
            // After the refusal, nothing is left in the temp list.
            Assert.Null(service.GetBatchSerieTemp());
        }

        [Fact]
        public void PendientsOffersLiberarWhichReleasesADocumentTakenOnThisHandheld()
        {
            var service = Login();
            Open(service, "recepcion", 4501);
            var pendients = new Pendients("recepcion", null);
            pendients.Show();
            Press(pendients, "Pendients_GotFocus", null, EventArgs.Empty);
            Press(pendients, "timer_Tick", null, EventArgs.Empty);
            // Liberar appears only once a document has been taken on this handheld.
            Assert.True(Control<ToolBarButton>(pendients, "liberarBtn").Visible);

            Control<DataGrid>(pendients, "pendientsList").CurrentRowIndex = 1;
            // The release is pressed, and the next tick reloads the list.
            Press(pendients, "liberar_Click");
            Press(pendients, "timer_Tick", null, EventArgs.Empty);

            Assert.Empty(service.GetPendients("recepcion"));
            NewDatabase();
            var maria = Login("22222222-2");
            // The release also reached the server, so a second handheld can take the document.
            Assert.Equal(Result.OK, maria.SaveDocument(maria.GetDocuments("recepcion").Single(d => d.doc_num == 4501)));
        }

        [Fact]
        public void DocumentOpensATilesScreenFromItsCaptionToo()
        {
            Login();
            var menu = new Document();
            var shown = Application.OpenForms.OfType<Pendients>().ToList();
            // The click goes to the label, not the tile, through Control's protected OnClick.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control<Label>(menu, "recepcionLabel"), new object[] { EventArgs.Empty });

            // Except leaves out the Pendients forms that were already open, so only the new one is
            // checked and closed.
            Form opened = Application.OpenForms.OfType<Pendients>().Except(shown).Single();
            opened.Close();
        }

        [Fact]
        public void HistoryLocationFormClosedWhileLoadingLoadsNoMore()
        {
            Login();
            var history = new HistoryLocationForm("A1000");
            history.Show();
            Press(history, "HistoryLocationForm_GotFocus", null, EventArgs.Empty);
            // The form is closed while its load is still running.
            history.Close();

            Assert.False(Control<Timer>(history, "timer").Enabled);
        }

        [Fact]
        public void ReaderInventoryCountAddsBlindRowsAtTheBinWithTheirBatch()
        {
            var service = Login();
            Open(service, "recuento", 1702, "ciego");
            // A blind reader gets no expected rows, only the bin.
            var reader = new ReaderInventoryCount(null, null, "ciego", "01-A-01-01");

            // This barcode resolves to A1000.
            Assert.Equal("Producto guardado", Type(reader, "guardar_Click", "codeTxt", "7800000000017", "quantityTxt", "118"));
            // continuar_Click takes the QR, filling the item and its lot, and guardar_Click then
            // saves it with the quantity.
            Type(reader, "continuar_Click", "codeTxt", "CODIGO_SAP:B2000;LOTE:L-2401;SERIE:;FECHA_DE_VENCIMIENTO:;CONSUMIR_ANTES:;");
            Assert.Equal("Producto guardado", Type(reader, "guardar_Click", "quantityTxt", "40"));
            // A batch item with an empty lot box is refused.
            Assert.Equal("Debes ingresar el lote/serie", Type(reader, "guardar_Click", "codeTxt", "B2000", "quantityTxt", "1", "batchTxt", ""));

            // Rows are numbered 0 and 1 in order of saving, and the counted quantity is stored as
            // the stock too.
            Assert.Equal(new[] { "A1000 01-A-01-01 118 118 - 0", "B2000 01-A-01-01 40 40 L-2401 1" },
                service.GetInventoryCount("702", "ciego").Select(i => $"{i.itemcode} {i.location} {i.quantity} {i.stock} {(i.batchs == "" ? "-" : i.batchs)} {i.linenum}"));
        }

        [Fact]
        public void ReaderInventoryCountTakesOnlyTheSelectiveLinesOfTheBin()
        {
            var service = Login();
            Open(service, "recuento", 1701, "selectivo");
            var items = service.GetInventoryCount("701", "selectivo");
            // The selective reader is limited to the count's rows at 01-A-01-02.
            var reader = new ReaderInventoryCount(items, null, "selectivo", "01-A-01-02");

            // A1000 is refused because the count only has it at 01-A-01-01.
            Assert.Equal("El producto no pertenece al recuento en esta ubicacion", Type(reader, "guardar_Click", "codeTxt", "A1000", "quantityTxt", "5"));
            Type(reader, "guardar_Click", "codeTxt", "7800000000048", "quantityTxt", "38", "batchTxt", "L-2401");
            // A reader opened on one row, with no bin, only changes that row's quantity.
            Type(new ReaderInventoryCount(items, items[0], "selectivo", null), "guardar_Click", "quantityTxt", "119");

            // Counting changes only the quantity; each row's stock stays at its expected value.
            Assert.Equal(new[] { "A1000 01-A-01-01 119 120", "B2000 01-A-01-02 38 40" },
                service.GetInventoryCount("701", "selectivo").Select(i => $"{i.itemcode} {i.location} {i.quantity} {i.stock}"));
        }
    }
}
