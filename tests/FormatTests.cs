/*
 * Pins the text helpers applied to scanned and typed input: QrData splitting a label's fields,
 * FormatearDecimal and FormatDateString. These tests only get a fresh local database and start no
 * server.
 */
using control_inventario_ce.Data;
using Xunit;

namespace control_inventario_ce.Tests
{
    public class FormatTests : LocalDatabase
    {
        [Fact]
        public void QrDataExtractsEachFieldOfTheSampleLabel()
        {
            var data = QrData.ExtractData("CODIGO_SAP:416010cc;LOTE:CC-35187;SERIE:;FECHA_DE_VENCIMIENTO:2025/30;CONSUMIR_ANTES:;");

            // The item code comes back upper-cased, and each field value keeps its trailing ';'.
            // An empty field yields ';' alone.
            Assert.Equal("416010CC;", data.ItemCode);
            Assert.Equal("CC-35187;", data.Batch);
            Assert.Equal(";", data.Serie);
            Assert.Equal("2025/30;", data.Expiration);
        }

        [Theory]
        [InlineData("1250,5", "1250.50")]
        [InlineData("1250.505", "1250.50")]
        [InlineData("", "")]
        [InlineData("abc", "")]
        public void FormatearDecimalGivesTwoDecimalsWithAPoint(string input, string expected)
        {
            // A comma is taken as the decimal mark, and a third decimal gives 1250.50. Empty or
            // non-numeric text gives an empty string, not an exception.
            Assert.Equal(expected, Service.FormatearDecimal(input));
        }

        [Theory]
        [InlineData("30/06/2025", "2025-06-30")]
        [InlineData("2025/06/30 extra", "2025-06-30")]
        public void FormatDateStringGivesYearMonthDay(string input, string expected)
        {
            // A day-first date is reordered to year-month-day. A year-first date keeps its order,
            // and text after the date is ignored.
            Assert.Equal(expected, new Service().FormatDateString(input));
        }
    }
}
