/*
 * Parses a text of labeled, semicolon-separated fields into item code, batch, serial and
 * expiration strings, after removing all spaces and uppercasing.
 */
using System;

namespace control_inventario_ce.Data
{
    public class QrData
    {
        public string ItemCode { get; set; }
        public string Batch { get; set; }
        public string Serie { get; set; }
        public string Expiration { get; set; }

        public static QrData ExtractData(string Text)
        {
            //CODIGO_SAP:416010CC;LOTE:CC-35187;SERIE:;FECHA_DE_VENCIMIENTO:2025/30;CONSUMIR_ANTES:;

            Text = Text.Replace(" ", "").ToUpper();

            QrData data = new QrData();

            // Each added offset is the length of its label, and each value runs up to the next
            // label, so the sample gives start 11 and ItemCode "416010CC;", with the semicolon
            // kept.
            int start = Text.IndexOf("CODIGO_SAP:") + 11;
            // If a following label is absent, IndexOf returns -1 and Substring throws.
            int end = Text.IndexOf("LOTE:", start);
            data.ItemCode = Text.Substring(start, end - start);

            start = Text.IndexOf("LOTE:") + 5;
            end = Text.IndexOf("SERIE:", start);
            data.Batch = Text.Substring(start, end - start);

            start = Text.IndexOf("SERIE:") + 6;
            end = Text.IndexOf("FECHA_DE_VENCIMIENTO:",start);
            data.Serie = Text.Substring(start, end - start);


            start = Text.IndexOf("FECHA_DE_VENCIMIENTO:") + 21;
            end = Text.IndexOf("CONSUMIR_ANTES:", start);
            data.Expiration = Text.Substring(start, end - start);

            return data;
        }
    }
}
