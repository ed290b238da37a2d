/*
 * Checks what Service calls surface when the test server refuses or finds nothing: an over-stock
 * transfer, a document already taken by another user, and an unknown code. The two refusals arrive
 * as exceptions carrying the server's text. The unknown code comes back as null. The tests also
 * check that stock, local rows and pending lists are left as they were.
 */
using System;
using System.Linq;
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    // What the screens show when the server refuses.
    public class ErrorPathTests : JobTest
    {
        [Fact]
        public void ATransferOfMoreThanTheBinHoldsIsRefusedAndKeptForReintentar()
        {
            var service = Login();
            Transfer(service, "01", "02");
            // 01-A-01-01 holds 120 of A1000, so taking 130 is 10 more than the bin has.
            Take(service, "01-A-01-01", "A1000", 130);

            // ThrowsAny accepts any exception type; only the message is checked.
            var error = Assert.ThrowsAny<Exception>(() => service.SendDocument());

            Assert.Equal("Stock insuficiente de A1000 en 01-A-01-01: disponible 120, requerido 130", error.Message);
            Assert.Contains("A1000 - 120", BinStock(service, "01-A-01-01"));
            // Both the FROM row and its TO twin stay on the handheld with the full 130, so the
            // same transfer can be sent again.
            Assert.Equal(new[] { "A1000 FROM 130", "A1000 TO 130" }, Lines(service).Select(p => $"{p.itemcode} {p.location_type} {p.stock_read}").OrderBy(s => s));
        }

        [Fact]
        public void ADocumentTakenByAnotherUserIsRefusedToTheSecond()
        {
            var juan = Login();
            NewDatabase();
            // The second user logs in on a separate SQLite file, a second handheld. The first
            // Service keeps the file it was created with.
            var maria = Login("22222222-2");
            // This list is fetched before the first user takes the document, so the second user
            // holds a stale copy.
            DocumentItem seenByMaria = maria.GetDocuments("recepcion").Single(d => d.doc_num == 4501);

            Open(juan, "recepcion", 4501);
            // Saving the stale copy is the second user's attempt to take it.
            var error = Assert.ThrowsAny<Exception>(() => maria.SaveDocument(seenByMaria));

            Assert.Contains("Documento tomado por Juan Pérez", error.Message);
            Assert.DoesNotContain(4501, maria.GetDocuments("recepcion").Select(d => d.doc_num));
            // It stays pending for the first user through the copy taken on that handheld.
            Assert.Contains(4501, Pending(juan, "recepcion"));
        }

        [Fact]
        public void AnUnknownCodeIsNotFoundByTheReaderLookup()
        {
            var service = Login();

            // The second argument is the same digits with a leading zero; neither form is found.
            Assert.Null(service.GetProductInSap("9999999999999", "09999999999999", "01-A-01-01"));
        }
    }
}
