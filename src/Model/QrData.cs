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

            int i = Text.IndexOf("CODIGO_SAP:") + 11;
            int p = Text.IndexOf("LOTE:", i);
            data.ItemCode = Text.Substring(i, p - i);

            i = Text.IndexOf("LOTE:") + 5;
            p = Text.IndexOf("SERIE:", i);
            data.Batch = Text.Substring(i, p - i);

            i = Text.IndexOf("SERIE:") + 6;
            p = Text.IndexOf("FECHA_DE_VENCIMIENTO:",i);
            data.Serie = Text.Substring(i, p - i);


            i = Text.IndexOf("FECHA_DE_VENCIMIENTO:") + 21;
            p = Text.IndexOf("CONSUMIR_ANTES:", i);
            data.Expiration = Text.Substring(i, p - i);

            return data;
        }
    }
}
