/*
 * Defines the nested payload used to create a document: a header, line details or picking lines,
 * and batch, serial and bin-location allocations. These allocations appear both for the whole
 * document and inside each line. Quantities are whole numbers throughout.
 */
using System;
using System.Collections.Generic;

namespace control_inventario_ce.Data
{
    public class DocumentCreationParams
    {
        public int AbsEntry { get; set; }
        public string Target { get; set; }
        public DocHeader Header { get; set; }
        public List<DocDetails> DocDetail { get; set; }
        public List<PickingDocDetails> PickingDetail { get; set; }
        /// <summary>
        /// Nullable, so an unset production entry or receipt quantity can be told apart from zero.
        /// </summary>
        public int? ProductionDocEntry { get; set; }
        public int? ReceiptQuantity { get; set; }
        public List<RemoteBatchNumber> BatchNumbers { get; set; }
        public List<RemoteSerieNumber> SerieNumbers { get; set; }
        public List<RemoteLocation> Locations { get; set; }
        public List<Material> Additionals { get; set; }
        /// <summary>
        /// ExchangeRate is a double, while DocHeader.DocRate is a nullable decimal, so the two need
        /// converting before they can be compared.
        /// </summary>
        public double ExchangeRate { get; set; }
    }

    public class DocHeader
    {
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public string CardCode { get; set; }
        public string FolioPrefix { get; set; }
        public string FolioNumber { get; set; }
        public decimal? DocRate { get; set; }
    }

    /// <summary>
    /// One document line; Warehouse and ToWarehouse, like Locations and FromLocations, let the two
    /// sides of a movement be described separately.
    /// </summary>
    public class DocDetails
    {
        public string ItemCode { get; set; }
        public int Quantity { get; set; }
        public int LineNum { get; set; }
        public string Warehouse { get; set; }
        public string ToWarehouse { get; set; }
        public List<RemoteLocation> Locations { get; set; }
        public List<RemoteLocation> FromLocations { get; set; }
        public List<RemoteBatchNumber> BatchNumbers { get; set; }
        public List<RemoteSerieNumber> SerieNumbers { get; set; }
        public int IsSwap { get; set; }

        
    }

    /// <summary>
    /// The expiration is kept as text here, while RemoteSerieNumber uses a DateTime, so the two are
    /// filled differently.
    /// </summary>
    public class RemoteBatchNumber
    {
        public int Quantity { get; set; }
        public string Number { get; set; }
        public string ExpirationDate { get; set; }
    }

    public class RemoteSerieNumber
    {
        public int Quantity { get; set; }
        public string Number { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>
    /// A bin allocation; BatchOrSerie ties the quantity at this location to a batch or serial
    /// number by its text.
    /// </summary>
    public class RemoteLocation
    {
        public int AbsEntry { get; set; }
        public string Code { get; set; }
        public int Quantity { get; set; }
        public string BatchOrSerie { get; set; }
    }

    /// <summary>
    /// An extra material line carrying its own locations, batches and serials;
    /// DocumentCreationParams lists these in Additionals.
    /// </summary>
    public class Material
    {
        public string ItemCode { get; set; }
        public int Quantity { get; set; }
        public string Warehouse { get; set; }
        public int LineNum { get; set; }
        public List<RemoteLocation> Locations { get; set; }
        public List<RemoteBatchNumber> Batches { get; set; }
        public List<RemoteSerieNumber> Series { get; set; }
    }

    /// <summary>
    /// A picking line identified by PickEntry together with DocEntry and LineNum, with its own
    /// source and destination warehouses and locations.
    /// </summary>
    public class PickingDocDetails
    {
        public int PickEntry { get; set; }
        public int DocEntry { get; set; }
        public int LineNum { get; set; }
        public string ItemCode { get; set; }
        public int Quantity { get; set; }
        public string FromWarehouse { get; set; }
        public string ToWarehouse { get; set; }
        public List<RemoteLocation> Locations { get; set; }
        public List<RemoteLocation> FromLocations { get; set; }
        public List<RemoteBatchNumber> BatchNumbers { get; set; }
        public List<RemoteSerieNumber> SerieNumbers { get; set; }
    }
}
