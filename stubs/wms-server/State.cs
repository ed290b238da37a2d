// State of the WMS-lite / SAP Business One stand-in: the seed's entities, kept in memory,
// and the stock engine every posting goes through (resolve moves, validate, apply, journal).
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WmsServer;

/// <summary>An answer the client shows: HTTP status plus a Spanish MessageResponse.</summary>
public class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

public class Company { public string Code = ""; public string Name = ""; }

public class User
{
    public string Id = "", Rut = "", Password = "", FirstName = "", LastName = "";
    public int Active = 1, EmpId, EmpCode;
    public string Area = "", Position = "", Email = "", Phone = "";
    public List<string> Companies = new();
    public string FullName => (FirstName + " " + LastName).Trim();
}

public class Warehouse { public string Code = "", Name = "", ManageBin = "N", Account = "", DefaultBin = ""; }
public class Bin { public string Code = "", Warehouse = ""; public bool Transient; }

public class Item
{
    public string ItemCode = "", Name = "", Sku = "", ManageBatch = "N", ManageSerie = "N";
    public string DefaultWarehouse = "", DefaultLocation = "";
    public List<string> Barcodes = new(), Alternatives = new();
    public bool Managed => ManageBatch == "Y" || ManageSerie == "Y";
    public string BarcodesJson => JsonSerializer.Serialize(Barcodes);
}

public class Batch { public string ItemCode = "", Number = ""; public string? ExpDate; }
public class StockRow { public string ItemCode = "", Warehouse = ""; public string? Bin, Batch; public int Quantity; }

public class DocLine { public int LineNum; public string ItemCode = "", Warehouse = ""; public int Quantity, OpenQty; public decimal Price; }
/// <summary>Purchase order, reserve invoice or sales order.</summary>
public class Doc
{
    public int DocEntry, DocNum;
    public string CardCode = "", CardName = "", DocCur = "CLP", Status = "O";
    public DateTime DocDate;
    public List<DocLine> Lines = new();
}

public class PickLine { public int PickEntry, OrderEntry, OrderLine, Quantity; }
public class PickList { public int AbsEntry; public DateTime PickDate; public string Status = "O"; public List<PickLine> Lines = new(); }

public class TransferLine { public int PickEntry, LineNum, Quantity, OpenQty; public string ItemCode = ""; }
public class TransferRequest
{
    public int AbsEntry; public DateTime PickDate; public string FromWarehouse = "", ToWarehouse = "", Status = "O";
    public List<TransferLine> Lines = new();
}

public class Component { public int LineNum, Planned, Issued; public string ItemCode = "", Warehouse = ""; }
public class ProductionOrder
{
    public int DocEntry, DocNum, Planned, Completed;
    public string ItemCode = "", Warehouse = "", Status = "O";
    public DateTime PostDate;
    public List<Component> Components = new();
}

public class CountLine { public int LineNum; public string ItemCode = "", Warehouse = ""; public string? Bin; }
public class CountResult { public string ItemCode = "", Warehouse = "", Counter = ""; public string? Bin, Batch; public int Counted, System, Variance; public DateTime Date; }
public class InventoryCount
{
    public int DocEntry, DocNum, DocTime; public DateTime DocDate;
    public string Scope = "--", Status = "O";
    public List<CountLine> Lines = new();
    public List<CountResult> Results = new();
}

public class JournalRow
{
    public DateTime Date; public string DocType = "", Memo = "", ItemCode = "", Warehouse = "", User = "";
    public int DocNum, In, Out; public string? Bin, Batch;
}

public class Block { public string Type = ""; public int DocEntry; public string UserId = "", UserName = ""; public DateTime Time; }
public class PrintJob { public int Id; public string Printer = "", User = "", LabelType = ""; public int Quantity; public DateTime Time; public List<string> Labels = new(); }
/// <summary>A document the server created (receipt, delivery, invoice, transfer, issue...), kept for inspection.</summary>
public class Created { public string Type = ""; public int DocNum; public string Base = "", User = "", Folio = ""; public DateTime Date; public List<string> Lines = new(); }

/// <summary>One stock movement of a posting: signed quantity at item/warehouse/bin/batch.</summary>
public record Move(string Item, string Whs, string? Bin, string? Batch, int Qty, string Group = "", string? Exp = null);
/// <summary>A bin or batch quantity sent by the client (Locations / BatchNumbers / SerieNumbers / pools).</summary>
public record Part(string? Code, int Qty, string? Batch = null, string? Exp = null);

public class State
{
    public List<Company> Companies = new();
    public List<User> Users = new();
    public List<Warehouse> Warehouses = new();
    public List<Bin> Bins = new();
    public List<Item> Items = new();
    public List<Batch> Batches = new();
    public List<StockRow> Stock = new();
    public List<Doc> PurchaseOrders = new(), ReserveInvoices = new(), SalesOrders = new();
    public List<PickList> PickLists = new();
    public List<TransferRequest> TransferRequests = new();
    public List<ProductionOrder> ProductionOrders = new();
    public List<InventoryCount> InventoryCounts = new();
    public List<string> Printers = new();
    public List<JournalRow> Journal = new();
    public Dictionary<string, int> Counters = new();
    // Run-time only (empty in the seed).
    public List<Block> Blocks = new();
    public Dictionary<string, string> Tokens = new();
    public List<PrintJob> PrintJobs = new();
    public List<Created> CreatedDocuments = new();

    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        PropertyNameCaseInsensitive = true,
        IncludeFields = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        Converters = { new DateConverter() },
    };

    public static State Load(string path)
    {
        var s = JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json) ?? throw new Exception("seed vacío");
        // Invariant: stock = sum of the journal per item/warehouse/bin/batch.
        var fromJournal = s.Journal.GroupBy(j => Key(j.ItemCode, j.Warehouse, j.Bin, j.Batch)).ToDictionary(g => g.Key, g => g.Sum(j => j.In - j.Out));
        var fromStock = s.Stock.GroupBy(r => Key(r.ItemCode, r.Warehouse, r.Bin, r.Batch)).ToDictionary(g => g.Key, g => g.Sum(r => r.Quantity));
        foreach (var k in fromJournal.Keys.Union(fromStock.Keys))
            if (fromJournal.GetValueOrDefault(k) != fromStock.GetValueOrDefault(k))
                throw new Exception($"seed: el diario no cuadra con el stock en {k}");
        return s;
    }

    static string Key(string item, string whs, string? bin, string? batch) => $"{item}|{whs}|{bin}|{batch}".ToUpperInvariant();
    static bool Eq(string? a, string? b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
    /// <summary>null, "" and "-" mean "none".</summary>
    public static string? Val(string? s) => string.IsNullOrWhiteSpace(s) || s.Trim() == "-" ? null : s.Trim();

    // ---- look-ups ----
    public Item? FindItem(string? code)
    {
        code = Val(code);
        if (code == null) return null;
        return Items.FirstOrDefault(i => Eq(i.ItemCode, code)) ?? Items.FirstOrDefault(i => Eq(i.Sku, code))
            ?? Items.FirstOrDefault(i => i.Barcodes.Any(b => Eq(b, code)));
    }
    public Item ItemOrFail(string? code) => Items.FirstOrDefault(i => Eq(i.ItemCode, Val(code))) ?? FindItem(code)
        ?? throw new ApiError(400, $"El artículo {code} no existe");
    public Warehouse? FindWhs(string? code) => Warehouses.FirstOrDefault(w => Eq(w.Code, Val(code)));
    public Warehouse WhsOrFail(string? code) => FindWhs(code) ?? throw new ApiError(400, $"La bodega {code} no existe");
    /// <summary>Bin by code; the client's reader may leave "?" for "Ó".</summary>
    public Bin? FindBin(string? code)
    {
        code = Val(code);
        if (code == null) return null;
        return Bins.FirstOrDefault(b => Eq(b.Code, code)) ?? Bins.FirstOrDefault(b => Eq(b.Code, code.Replace('?', 'Ó')));
    }
    public string SystemBin(Warehouse w) => FindBin(w.Code + "-UBICACIÓN-DE-SISTEMA")?.Code ?? w.DefaultBin;
    public string? ExpOf(string item, string? batch) => batch == null ? null : Batches.FirstOrDefault(b => Eq(b.ItemCode, item) && Eq(b.Number, batch))?.ExpDate;
    public User? UserById(string? id) => Users.FirstOrDefault(u => u.Id == id);

    public int Qty(string item, string? whs = null, string? bin = null, string? batch = null) => Stock
        .Where(r => Eq(r.ItemCode, item) && (whs == null || Eq(r.Warehouse, whs)) && (bin == null || Eq(r.Bin, bin)) && (batch == null || Eq(r.Batch, batch)))
        .Sum(r => r.Quantity);

    public int NextNum(string counter)
    {
        var n = Counters.GetValueOrDefault(counter, 1);
        Counters[counter] = n + 1;
        return n;
    }

    // ---- stock engine ----
    /// <summary>Current stock plus the moves already planned in this posting, FEFO then bin code.</summary>
    List<(string? Bin, string? Batch, int Qty)> Available(List<Move> tx, string item, string whs, string? bin, string? batch)
    {
        var rows = Stock.Where(r => Eq(r.ItemCode, item) && Eq(r.Warehouse, whs)).Select(r => (r.Bin, r.Batch, r.Quantity))
            .Concat(tx.Where(m => Eq(m.Item, item) && Eq(m.Whs, whs)).Select(m => (m.Bin, m.Batch, m.Qty)))
            .GroupBy(r => (r.Bin?.ToUpperInvariant(), r.Batch?.ToUpperInvariant()))
            .Select(g => (g.First().Bin, g.First().Batch, Qty: g.Sum(r => r.Item3)))
            .Where(r => r.Qty > 0 && (bin == null || Eq(r.Bin, bin)) && (batch == null || Eq(r.Batch, batch)));
        return rows.OrderBy(r => ExpOf(item, r.Batch) ?? "9999").ThenBy(r => r.Batch).ThenBy(r => r.Bin, StringComparer.Ordinal).ToList();
    }

    /// <summary>Allocates qty from stock (FEFO, then bin) as outbound moves; 400 when there is not enough.</summary>
    void AutoPick(List<Move> tx, List<Move> res, Item it, Warehouse w, string? bin, string? batch, int qty, string group)
    {
        foreach (var a in Available(tx.Concat(res).ToList(), it.ItemCode, w.Code, bin, batch))
        {
            if (qty <= 0) break;
            var q = Math.Min(qty, a.Qty);
            res.Add(new Move(it.ItemCode, w.Code, a.Bin, a.Batch, -q, group));
            qty -= q;
        }
        if (qty > 0)
            throw new ApiError(400, $"Stock insuficiente de {it.ItemCode} en {bin ?? "bodega " + w.Code}{(batch != null ? " lote " + batch : "")}: faltan {qty}");
    }

    string? BinIn(Warehouse w, string? code)
    {
        if (w.ManageBin != "Y" || Val(code) == null) return null;
        var b = FindBin(code) ?? throw new ApiError(400, $"La ubicación {code} no existe");
        if (!Eq(b.Warehouse, w.Code)) throw new ApiError(400, $"La ubicación {b.Code} no pertenece a la bodega {w.Code}");
        return b.Code;
    }

    /// <summary>Outbound moves for qty of an item: the client's bins (Locations/FromLocations) first, then its batches/serials, then FEFO.</summary>
    public List<Move> Out(List<Move> tx, Item it, Warehouse w, int qty, IEnumerable<Part>? locs, IEnumerable<Part>? lots, string group = "")
    {
        var res = new List<Move>();
        foreach (var l in (locs ?? []).Where(l => Val(l.Code) != null && l.Qty > 0))
        {
            var bin = BinIn(w, l.Code);
            var batch = it.Managed ? Val(l.Batch) : null;
            if (it.Managed && batch == null) AutoPick(tx, res, it, w, bin, null, l.Qty, group);
            else res.Add(new Move(it.ItemCode, w.Code, bin, batch, -l.Qty, group));
        }
        var left = qty + res.Sum(m => m.Qty);
        if (it.Managed)
            foreach (var lot in (lots ?? []).Where(b => Val(b.Code) != null && b.Qty > 0))
            {
                var q = Math.Min(left, lot.Qty + res.Where(m => Eq(m.Batch, lot.Code)).Sum(m => m.Qty));
                if (q > 0) { AutoPick(tx, res, it, w, null, Val(lot.Code), q, group); left -= q; }
            }
        if (left > 0) AutoPick(tx, res, it, w, null, null, left, group);
        return res;
    }

    /// <summary>Inbound moves: the client's bins first, batches from the pool; the rest to the system bin (bin warehouses).</summary>
    public List<Move> In(Item it, Warehouse w, int qty, IEnumerable<Part>? locs, IEnumerable<Part>? pool, string group = "")
    {
        var res = new List<Move>();
        var lots = (pool ?? []).Where(p => Val(p.Code) != null && p.Qty > 0).Select(p => new Part(Val(p.Code), p.Qty, null, p.Exp)).ToList();
        void Put(string? bin, string? batch, int q)
        {
            if (!it.Managed) { res.Add(new Move(it.ItemCode, w.Code, bin, null, q, group)); return; }
            if (batch != null)
            {
                var i = lots.FindIndex(p => Eq(p.Code, batch));
                var exp = i >= 0 ? lots[i].Exp : null;
                if (i >= 0) lots[i] = lots[i] with { Qty = Math.Max(0, lots[i].Qty - q) };
                res.Add(new Move(it.ItemCode, w.Code, bin, batch, q, group, exp));
                return;
            }
            for (var i = 0; i < lots.Count && q > 0; i++)
            {
                var t = Math.Min(q, lots[i].Qty);
                if (t <= 0) continue;
                res.Add(new Move(it.ItemCode, w.Code, bin, lots[i].Code, t, group, lots[i].Exp));
                lots[i] = lots[i] with { Qty = lots[i].Qty - t };
                q -= t;
            }
            if (q > 0) res.Add(new Move(it.ItemCode, w.Code, bin, null, q, group));
        }
        foreach (var l in (locs ?? []).Where(l => Val(l.Code) != null && l.Qty > 0))
            Put(BinIn(w, l.Code), Val(l.Batch), l.Qty);
        var left = qty - res.Sum(m => m.Qty);
        if (left > 0) Put(w.ManageBin == "Y" ? SystemBin(w) : null, null, left);
        return res;
    }

    /// <summary>Rejects a posting whose moves would leave any item/warehouse/bin/batch below zero.</summary>
    public void Validate(IEnumerable<Move> moves)
    {
        foreach (var g in moves.GroupBy(m => Key(m.Item, m.Whs, m.Bin, m.Batch)))
        {
            var m = g.First();
            var have = Stock.Where(r => Key(r.ItemCode, r.Warehouse, r.Bin, r.Batch) == g.Key).Sum(r => r.Quantity);
            var net = g.Sum(x => x.Qty);
            if (have + net < 0)
                throw new ApiError(400, $"Stock insuficiente de {m.Item} en {m.Bin ?? "bodega " + m.Whs}{(m.Batch != null ? " lote " + m.Batch : "")}: disponible {have}, requerido {-net}");
        }
    }

    /// <summary>Applies validated moves and writes their journal rows.</summary>
    public void Apply(IEnumerable<Move> moves, string docType, int docNum, string memo, string user, DateTime date)
    {
        foreach (var m in moves.Where(m => m.Qty != 0))
        {
            var row = Stock.FirstOrDefault(r => Key(r.ItemCode, r.Warehouse, r.Bin, r.Batch) == Key(m.Item, m.Whs, m.Bin, m.Batch));
            if (row == null) Stock.Add(row = new StockRow { ItemCode = m.Item, Warehouse = m.Whs, Bin = m.Bin, Batch = m.Batch });
            row.Quantity += m.Qty;
            if (row.Quantity == 0) Stock.Remove(row);
            if (m.Batch != null && !Batches.Any(b => Eq(b.ItemCode, m.Item) && Eq(b.Number, m.Batch)))
                Batches.Add(new Batch { ItemCode = m.Item, Number = m.Batch, ExpDate = m.Exp });
            Journal.Add(new JournalRow
            {
                Date = date, DocType = docType, DocNum = docNum, Memo = memo, ItemCode = m.Item, Warehouse = m.Whs,
                Bin = m.Bin, Batch = m.Batch, In = Math.Max(m.Qty, 0), Out = Math.Max(-m.Qty, 0), User = user,
            });
        }
    }

    /// <summary>Picking rows: qty allocated from current stock (FEFO, then bin), the rest unallocated.</summary>
    public List<(string? Bin, string? Batch, int Qty)> Allocate(List<Move> reserved, Item it, Warehouse w, int qty)
    {
        var res = new List<(string?, string?, int)>();
        foreach (var a in Available(reserved, it.ItemCode, w.Code, null, null))
        {
            if (qty <= 0) break;
            var q = it.ManageSerie == "Y" ? Math.Min(1, a.Qty) : Math.Min(qty, a.Qty);
            res.Add((a.Bin, a.Batch, q));
            reserved.Add(new Move(it.ItemCode, w.Code, a.Bin, a.Batch, -q));
            qty -= q;
        }
        if (qty > 0) res.Add((null, null, qty));
        return res;
    }
}

/// <summary>Dates as the client parses them: yyyy-MM-ddTHH:mm:ss, no offset.</summary>
public class DateConverter : JsonConverter<DateTime>
{
    public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) =>
        DateTime.TryParse(r.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : default;
    public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) =>
        w.WriteStringValue(v.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
}
