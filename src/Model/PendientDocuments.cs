/*
 * Groups lists of pending work by document kind in PendientDocuments, with one small class per
 * kind giving the fields each list exposes. Some kinds share a class: ReservationInvoices reuse
 * PurchaseOrder, and PickingsProduction and ProductionOrders both use ProductionOrder.
 */
using System;
using System.Collections.Generic;

namespace control_inventario_ce.Data
{
    public class PendientDocuments
    {
        public List<SaleOrder> SalesOrders { get; set; }
        public List<InventoryTransferRequest> TransferRequests { get; set; }
        public List<PurchaseOrder> PurchaseOrders { get; set; }
        public List<PurchaseOrder> ReservationInvoices { get; set; }
        public List<PickingList> Pickings { get; set; }
        public List<ProductionOrder> PickingsProduction { get; set; }
        public List<ProductionOrder> ProductionOrders { get; set; }
        public List<_InventoryCount> InventoryCounts { get; set; }
    }

    public class SaleOrder
    {
        public int DocNum { get; set; }
        public string CardName { get; set; }
        public string CardCode { get; set; }
        public DateTime DocDate { get; set; }
        public int DocEntry { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// Transfer requests are identified by AbsEntry rather than DocEntry or DocNum, and carry both
    /// warehouses.
    /// </summary>
    public class InventoryTransferRequest
    {
        public DateTime PickDate { get; set; }
        public int AbsEntry { get; set; }
        public string FromWarehouse { get; set; }
        public string ToWarehouse { get; set; }


        
    }

    public class PurchaseOrder
    {
        public int DocNum { get; set; }
        public string CardName { get; set; }
        public string CardCode { get; set; }
        /// <summary>
        /// DocTotal is text, not a number, so it must be parsed before any arithmetic, for example
        /// with TryParseDouble.
        /// </summary>
        public string DocTotal { get; set; }
        public DateTime DocDate { get; set; }
        public int DocEntry { get; set; }
        public string DocCur { get; set; }
    }

    /// <summary>
    /// A picking list carries only its AbsEntry and pick date.
    /// </summary>
    public class PickingList
    {
        public int AbsEntry { get; set; }
        public DateTime PickDate { get; set; }
    }

    /// <summary>
    /// Besides document fields, carries an item's code, name, SKU and warehouse, its batch and
    /// serial flags as strings, and StockDocument as an int.
    /// </summary>
    public class ProductionOrder
    {
        public int DocEntry { get; set; }
        public int DocNum { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public DateTime PostDate { get; set; }
        public string ItemCode { get; set; }
        public string Name { get; set; }
        public string ManageBatch { get; set; }
        public string ManageSerie { get; set; }
        public string Sku { get; set; }
        public int StockDocument { get; set; }
        public string Warehouse { get; set; }
    }

    public class _InventoryCount
    {
        public int DocNum { get; set; }
        public DateTime DocDate { get; set; }
        /// <summary>
        /// DocTime is held as an int, apart from the DateTime DocDate.
        /// </summary>
        public int DocTime { get; set; }
        public int DocEntry { get; set; }
        public string BinCode { get; set; }
    }

}
