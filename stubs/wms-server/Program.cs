// wms-server: the stand-in for the WMS-lite REST server that fronts SAP Business One, used for runs and
// tests of control-inventario-ce (the real server can't be had here). It serves the endpoints the client
// calls, from in-memory state loaded at start from seed.json beside it; the state is never written back.
// Usage: wms-server <port> [seed.json]
using System.Globalization;
using System.Text;
using System.Text.Json;
using WmsServer;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5001;
var st = State.Load(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json"));

var builder = WebApplication.CreateBuilder(Array.Empty<string>());
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"wms-server listening on http://127.0.0.1:{port}"));
app.Use(async (c, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});

const string A = "/wmslite/api", D = "/wmslite/dashboard/api";

// ---------- plumbing: envelope, errors, caller ----------
IResult Reply(int status, string msg, object? data, string? docNum) => Results.Text(
    JsonSerializer.Serialize(new { CodResponse = status.ToString(CultureInfo.InvariantCulture), MessageResponse = msg, DataResponse = data, DocNumResponse = docNum, DocumentCurrency = (string?)null }, State.Json),
    "application/json; charset=utf-8", Encoding.UTF8, status);

User? Caller(HttpContext c)
{
    var auth = c.Request.Headers.Authorization.ToString();
    var token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : "";
    return st.Tokens.TryGetValue(token, out var id) ? st.UserById(id) : null;
}

IResult Run(HttpContext c, Func<User?, (object? Data, string? DocNum)> f)
{
    lock (st)
    {
        try { var (data, num) = f(Caller(c)); return Reply(200, "OK", data, num); }
        catch (ApiError e) { return Reply(e.Status, e.Message, null, null); }
        catch (JsonException) { return Reply(400, "El cuerpo de la solicitud no es un JSON válido", null, null); }
        catch (Exception e) { return Reply(500, "Error interno del servidor: " + e.Message, null, null); }
    }
}
void Get(string path, Func<HttpContext, User?, object?> f) => app.MapGet(path, (HttpContext c) => Run(c, u => (f(c, u), null)));
void Post<T>(string path, Func<T, User?, (object?, string?)> f) => app.MapPost(path, async (HttpContext c) =>
{
    var body = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
    return Run(c, u => f(JsonSerializer.Deserialize<T>(body, State.Json) ?? throw new ApiError(400, "Falta el cuerpo de la solicitud"), u));
});

string Q(HttpContext c, string name) => c.Request.Query[name].ToString().Trim();
bool Eq(string? a, string? b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);
string? Val(string? s) => State.Val(s);
string Uid(User? u) => u?.Id ?? "";
string Uname(User? u) => u?.FullName ?? "usuario desconocido";
string Money(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);
string? Exp(string? s) => s != null && s.Length >= 10 && DateTime.TryParseExact(s[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d.Year > 1 ? s[..10] : null;
List<Part> Locs(params List<LocDto>?[] lists) => lists.Where(l => l != null).SelectMany(l => l!).Select(l => new Part(l.Code, l.Quantity, l.BatchOrSerie)).ToList();
List<Part> Lots(List<LotDto>? b, List<LotDto>? s) => (b ?? []).Concat(s ?? []).Select(x => new Part(x.Number, x.Quantity, null, Exp(x.ExpirationDate))).ToList();
DateTime Now() { var n = DateTime.Now; return new DateTime(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second); }
string Norm(string? rut) => (rut ?? "").Replace(".", "").Replace("-", "").Replace(" ", "").ToUpperInvariant();

// ---------- documents: status, blocks ----------
string? StatusOf(string type, int entry) => type switch
{
    "recepcion" => st.PurchaseOrders.FirstOrDefault(d => d.DocEntry == entry)?.Status,
    "reservacion" => st.ReserveInvoices.FirstOrDefault(d => d.DocEntry == entry)?.Status,
    "despacho" => st.SalesOrders.FirstOrDefault(d => d.DocEntry == entry)?.Status,
    "picking" => st.PickLists.FirstOrDefault(d => d.AbsEntry == entry)?.Status,
    "transferencia" => st.TransferRequests.FirstOrDefault(d => d.AbsEntry == entry)?.Status,
    "picking_ot" or "produccion" => st.ProductionOrders.FirstOrDefault(d => d.DocEntry == entry)?.Status,
    "recuento" => st.InventoryCounts.FirstOrDefault(d => d.DocEntry == entry)?.Status,
    _ => throw new ApiError(400, $"Tipo de documento no soportado: {type}"),
};
// Open document of a type, free for this user: 404 unknown, 400 closed, 409 held by someone else.
void Usable(string type, int entry, User? u)
{
    var status = StatusOf(type, entry) ?? throw new ApiError(404, $"Documento {entry} no encontrado");
    if (status != "O") throw new ApiError(400, $"El documento {entry} ya está cerrado");
    var b = st.Blocks.FirstOrDefault(b => b.Type == type && b.DocEntry == entry && b.UserId != Uid(u));
    if (b != null) throw new ApiError(409, $"Documento tomado por {b.UserName}");
}
bool Free(string type, int entry, User? u) => !st.Blocks.Any(b => b.Type == type && b.DocEntry == entry && b.UserId != Uid(u));
void Release(string type, int entry) => st.Blocks.RemoveAll(b => b.Type == type && b.DocEntry == entry);
void Record(string type, int num, string baseDoc, User? u, IEnumerable<Move> moves, string folio = "") => st.CreatedDocuments.Add(new Created
{
    Type = type, DocNum = num, Base = baseDoc, User = Uname(u), Folio = folio, Date = Now(),
    Lines = moves.Select(m => $"{m.Item} {m.Whs} {m.Bin ?? "-"} {m.Batch ?? "-"} {m.Qty:+0;-0}").ToList(),
});

object ProdOrder(ProductionOrder o)
{
    var it = st.ItemOrFail(o.ItemCode);
    return new { o.DocEntry, o.DocNum, CardCode = "", CardName = "", o.PostDate, o.ItemCode, it.Name, it.ManageBatch, it.ManageSerie, it.Sku, StockDocument = o.Planned - o.Completed, o.Warehouse };
}
object Product(int lineNum, Item it, int qty, string whs, string? location = null, string lineTotal = "0.00") => new
{
    LineNum = lineNum, it.ItemCode, it.Sku, it.Name, StockDocument = qty.ToString(CultureInfo.InvariantCulture), it.ManageBatch, it.ManageSerie,
    FromWarehouse = whs, Warehouse = whs, Location = location, LocationQuantity = (string?)null, LocationType = (string?)null,
    BatchSerieNumber = (string?)null, BatchSerieExpiration = (string?)null, BatchSerieQuantity = (string?)null, Barcodes = it.BarcodesJson, LineTotal = lineTotal,
};
List<object> PickRows(int pickEntry, int docEntry, int lineNum, Item it, Warehouse from, string to, int qty, List<Move> reserved) =>
    st.Allocate(reserved, it, from, qty).Select(a => (object)new
    {
        PickEntry = pickEntry, LineNum = lineNum, DocEntry = docEntry, it.ItemCode, it.Sku, it.Name,
        StockDocument = a.Qty.ToString(CultureInfo.InvariantCulture), it.ManageBatch, it.ManageSerie, Warehouse = to, FromWarehouse = from.Code,
        Location = a.Bin ?? "-", LocationQuantity = a.Bin != null ? a.Qty.ToString(CultureInfo.InvariantCulture) : "-",
        BatchSerieNumber = a.Batch ?? "-", BatchSerieQuantity = a.Batch != null ? a.Qty.ToString(CultureInfo.InvariantCulture) : "-",
        BatchSerieExpiration = st.ExpOf(it.ItemCode, a.Batch) ?? "-", Barcodes = it.BarcodesJson,
    }).ToList();
IEnumerable<Bin> CountBins(InventoryCount ic)
{
    var scope = (Val(ic.Scope) == null || ic.Scope.Trim() == "--") ? null
        : ic.Scope.Split(',').Select(s => s.Split(':')[0].Trim()).Where(s => s.Length > 0).ToList();
    return st.Bins.Where(b => scope == null || scope.Any(s => b.Code.Contains(s, StringComparison.OrdinalIgnoreCase)));
}

// ---------- config, users, printing ----------
Get(A + "/config/getcompanies", (c, u) => st.Companies.Select(x => new { x.Code, x.Name }));

Get(A + "/users/finduserincompany", (c, _) =>
{
    var company = Val(c.Request.Headers["WMS-Company"].ToString());
    var u = st.Users.FirstOrDefault(x => Norm(x.Rut) == Norm(Q(c, "Rut")) && Norm(x.Rut) != "" && (company == null || x.Companies.Any(k => Eq(k, company))))
        ?? throw new ApiError(404, "Usuario no encontrado");
    var token = Guid.NewGuid().ToString("N");
    st.Tokens[token] = u.Id;
    c.Response.Headers.Authorization = "Bearer " + token;
    return new { u.Id, u.FirstName, u.LastName, u.Active, u.EmpId, u.EmpCode, u.Password, u.Rut, u.Area, u.Position, u.Email, u.Phone };
});

Post<PasswordDto>(D + "/users/password/change", (p, u) =>
{
    var user = st.UserById(p.Id) ?? throw new ApiError(404, "Usuario no encontrado");
    user.Password = p.Password ?? "";
    return (true, null);
});

Get(D + "/config/printers", (c, u) => st.Printers);

Post<PrintDto>(D + "/products/barcodelabels/print", (p, u) =>
{
    var job = new PrintJob { Id = st.PrintJobs.Count + 1, Printer = p.PrinterName ?? "", User = Uname(u), LabelType = p.LabelType ?? "", Quantity = p.Quantity, Time = Now() };
    foreach (var pr in p.Products ?? [])
        for (var i = 0; i < p.Quantity; i++)
            job.Labels.Add($"^XA^FO30,30^A0N,30,30^FD{pr.Code}^FS^FO30,70^A0N,24,24^FD{pr.Name}^FS^FO30,110^BCN,80^FD{pr.Sku}^FS^FO30,210^FD{(job.LabelType == "box" ? "CAJA" : "PRODUCTO")}^FS^XZ");
    st.PrintJobs.Add(job);
    return (new { JobId = job.Id, Labels = job.Labels.Count }, null);
});

// ---------- stock queries ----------
Get(D + "/locations/transient", (c, u) => st.Bins.Where(b => b.Transient).Select(b => b.Code));
Get(A + "/stock/getwarehouses", (c, u) => st.Warehouses.Select(w => new { w.Code, w.Name, w.ManageBin }));

Get(A + "/stock/getwarehouselocations", (c, u) =>
{
    var w = st.FindWhs(Q(c, "Warehouse"));
    if (w == null) return Array.Empty<object>();
    if (Val(Q(c, "ItemCode")) is not string code)
        return st.Bins.Where(b => Eq(b.Warehouse, w.Code)).OrderBy(b => b.Code, StringComparer.Ordinal)
            .Select(b => new { Warehouse = w.Code, BinCode = b.Code, Stock = st.Stock.Where(r => Eq(r.Bin, b.Code)).Sum(r => r.Quantity) }).ToArray<object>();
    var it = st.FindItem(code);
    if (it == null) return Array.Empty<object>();
    return st.Stock.Where(r => r.Bin != null && Eq(r.ItemCode, it.ItemCode) && Eq(r.Warehouse, w.Code)).GroupBy(r => r.Bin!)
        .Select(g => new { Warehouse = w.Code, BinCode = g.Key, Stock = g.Sum(r => r.Quantity) }).Where(x => x.Stock > 0).OrderBy(x => x.BinCode, StringComparer.Ordinal).ToArray<object>();
});

Get(A + "/stock/validatelocation", (c, u) => st.FindBin(Q(c, "BinCode")) != null);

Get(A + "/stock/getitem", (c, u) =>
{
    var it = st.FindItem(Q(c, "Code"));
    if (it == null) return null;
    var loc = Val(Q(c, "Location"));
    var bin = st.FindBin(loc);
    var whs = bin?.Warehouse ?? st.FindWhs(loc)?.Code ?? it.DefaultWarehouse;
    var stock = bin != null ? st.Qty(it.ItemCode, whs, bin.Code) : st.Qty(it.ItemCode, whs);
    return new { Num = 1, it.ItemCode, it.Sku, it.Name, Warehouse = whs, Stock = stock, it.ManageBatch, it.ManageSerie, it.DefaultLocation, Barcodes = it.BarcodesJson };
});

Get(A + "/stock/searchitems", (c, u) =>
{
    var q = Q(c, "Query");
    var rows = new List<object>();
    foreach (var it in st.Items.Where(i => new[] { i.ItemCode, i.Name, i.Sku }.Concat(i.Barcodes).Any(s => s.Contains(q, StringComparison.OrdinalIgnoreCase))))
    {
        var byWhs = st.Stock.Where(r => Eq(r.ItemCode, it.ItemCode)).GroupBy(r => r.Warehouse).Select(g => (Whs: g.Key, Qty: g.Sum(r => r.Quantity))).Where(x => x.Qty > 0).OrderBy(x => x.Whs).ToList();
        if (byWhs.Count == 0) byWhs.Add((it.DefaultWarehouse, 0));
        foreach (var (whs, qty) in byWhs)
            rows.Add(new { Num = rows.Count + 1, it.ItemCode, it.Sku, it.Name, Warehouse = whs, Stock = qty, it.ManageBatch, it.ManageSerie, it.DefaultLocation, Barcodes = it.BarcodesJson });
    }
    return rows;
});

Get(A + "/stock/getalternativeitems", (c, u) => (st.FindItem(Q(c, "ItemCode"))?.Alternatives ?? []).Select(st.FindItem).OfType<Item>()
    .Select(a => new { a.ItemCode, a.Name, a.Sku, a.ManageBatch, a.ManageSerie }));

object BatchRow(StockRow r, string? number) => new
{
    Number = number, Quantity = r.Quantity, ExpDate = st.ExpOf(r.ItemCode, number), r.ItemCode,
    ItemName = st.FindItem(r.ItemCode)?.Name ?? "", WhsCode = r.Warehouse, BinCode = r.Bin,
};
IEnumerable<StockRow> Fefo(IEnumerable<StockRow> rows) => rows.Where(r => r.Quantity > 0)
    .OrderBy(r => st.ExpOf(r.ItemCode, r.Batch) ?? "9999").ThenBy(r => r.Batch).ThenBy(r => r.Warehouse).ThenBy(r => r.Bin, StringComparer.Ordinal);

Get(A + "/stock/getbatchandseries", (c, u) =>
{
    var it = st.FindItem(Q(c, "ItemCode"));
    if (it == null) return Array.Empty<object>();
    var whs = Val(Q(c, "Warehouse"));
    var rows = st.Stock.Where(r => Eq(r.ItemCode, it.ItemCode) && (whs == null || Eq(r.Warehouse, whs)));
    if (Val(Q(c, "BatchOrSerie")) == null)   // one row per bin, no batch
        rows = rows.GroupBy(r => (r.Warehouse, r.Bin)).Select(g => new StockRow { ItemCode = it.ItemCode, Warehouse = g.Key.Warehouse, Bin = g.Key.Bin, Quantity = g.Sum(r => r.Quantity) });
    return Fefo(rows).Select(r => BatchRow(r, r.Batch)).ToArray();
});

Get(A + "/stock/getbatchandseriesbylocation", (c, u) =>
{
    var whs = Val(Q(c, "Warehouse"));
    var loc = Val(Q(c, "Location"));
    var bin = st.FindBin(loc);
    if (loc != null && bin == null) return Array.Empty<object>();
    return Fefo(st.Stock.Where(r => (whs == null || Eq(r.Warehouse, whs)) && (bin == null || Eq(r.Bin, bin.Code)))).Select(r => BatchRow(r, r.Batch)).ToArray();
});

Post<RecomendationDto>(A + "/stock/location/recomendation", (p, u) =>
{
    var res = new List<object>();
    foreach (var req in p.Items ?? [])
    {
        var it = st.FindItem(req.ItemCode);
        var w = st.FindWhs(req.Warehouse);
        if (it == null || w == null) continue;
        var bins = st.Bins.Where(b => Eq(b.Warehouse, w.Code) && !b.Transient && !Eq(b.Code, st.SystemBin(w))).ToList();
        var holding = bins.Where(b => st.Qty(it.ItemCode, w.Code, b.Code) > 0).OrderByDescending(b => st.Qty(it.ItemCode, w.Code, b.Code)).ThenBy(b => b.Code, StringComparer.Ordinal);
        var dflt = bins.Where(b => Eq(b.Code, it.DefaultLocation));
        var empty = bins.Where(b => !st.Stock.Any(r => Eq(r.Bin, b.Code) && r.Quantity > 0)).OrderBy(b => b.Code, StringComparer.Ordinal);
        foreach (var b in holding.Concat(dflt).Concat(empty).DistinctBy(b => b.Code).Take(5))
            res.Add(new { itemcode = it.ItemCode, location = b.Code, stock = st.Qty(it.ItemCode, w.Code, b.Code).ToString(CultureInfo.InvariantCulture) });
    }
    return (res, null);
});

Get(A + "/stock/getstockaudit", (c, u) =>
{
    var it = st.FindItem(Q(c, "ItemCode"));
    if (it == null) return Array.Empty<object>();
    var from = DateTime.TryParse(Q(c, "StartDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : DateTime.MinValue;
    var endText = Q(c, "EndDate");
    var to = DateTime.TryParse(endText, CultureInfo.InvariantCulture, DateTimeStyles.None, out var t) ? (endText.Length <= 10 ? t.Date.AddDays(1).AddTicks(-1) : t) : DateTime.MaxValue;
    var balance = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    var rows = new List<object>();
    foreach (var g in st.Journal.Where(j => Eq(j.ItemCode, it.ItemCode)).OrderBy(j => j.Date).GroupBy(j => (j.Date, j.DocType, j.DocNum, j.Warehouse)))
    {
        int inQ = g.Sum(j => j.In), outQ = g.Sum(j => j.Out);
        balance[g.Key.Warehouse] = balance.GetValueOrDefault(g.Key.Warehouse) + inQ - outQ;
        if (g.Key.Date >= from && g.Key.Date <= to)
            rows.Add(new { CreateDate = g.Key.Date, g.Key.DocNum, JrnlMemo = g.First().Memo, InQty = inQ, OutQty = outQ, g.Key.Warehouse, BalanceQty = balance[g.Key.Warehouse] });
    }
    return rows;
});

Get(A + "/stock/itemlocationhistory", (c, u) =>
{
    var it = st.FindItem(Q(c, "ItemCode"));
    if (it == null) return Array.Empty<object>();
    return st.Journal.Select((j, i) => (j, i)).Where(x => Eq(x.j.ItemCode, it.ItemCode)).OrderByDescending(x => x.j.Date).ThenByDescending(x => x.i)
        .Select(x => new
        {
            Date = x.j.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), x.j.In, x.j.Out, x.j.Warehouse, BinCode = x.j.Bin ?? "",
            Document = $"{x.j.DocType} {x.j.DocNum}", Account = st.FindWhs(x.j.Warehouse)?.Account ?? "",
        }).ToArray();
});

// ---------- documents ----------
Get(A + "/documents/getpendients", (c, u) =>
{
    object Purchase(Doc d) => new { d.DocEntry, d.DocNum, d.CardCode, d.CardName, DocTotal = Money(d.Lines.Sum(l => l.Quantity * l.Price)), d.DocDate, d.DocCur };
    var open = st.ProductionOrders.Where(o => o.Status == "O").ToList();
    return new
    {
        SalesOrders = st.SalesOrders.Where(d => d.Status == "O" && Free("despacho", d.DocEntry, u)).Select(d => new { d.DocEntry, d.DocNum, d.CardCode, d.CardName, d.DocDate, Type = "I" }).ToList(),
        TransferRequests = st.TransferRequests.Where(d => d.Status == "O" && Free("transferencia", d.AbsEntry, u)).Select(d => new { d.AbsEntry, d.PickDate, d.FromWarehouse, d.ToWarehouse }).ToList(),
        PurchaseOrders = st.PurchaseOrders.Where(d => d.Status == "O" && Free("recepcion", d.DocEntry, u)).Select(Purchase).ToList(),
        ReservationInvoices = st.ReserveInvoices.Where(d => d.Status == "O" && Free("reservacion", d.DocEntry, u)).Select(Purchase).ToList(),
        Pickings = st.PickLists.Where(d => d.Status == "O" && Free("picking", d.AbsEntry, u)).Select(d => new { d.AbsEntry, d.PickDate }).ToList(),
        PickingsProduction = open.Where(o => o.Components.Any(k => k.Issued < k.Planned) && Free("picking_ot", o.DocEntry, u)).Select(ProdOrder).ToList(),
        ProductionOrders = open.Where(o => o.Planned > o.Completed && Free("produccion", o.DocEntry, u)).Select(ProdOrder).ToList(),
        InventoryCounts = st.InventoryCounts.Where(d => d.Status == "O" && Free("recuento", d.DocEntry, u)).Select(d => new { d.DocEntry, d.DocNum, d.DocDate, d.DocTime, BinCode = d.Scope }).ToList(),
    };
});

Post<List<RefDto>>(A + "/documents/blockdocuments", (refs, u) =>
{
    foreach (var r in refs) Usable((r.Type ?? "").ToLowerInvariant(), r.DocEntry, u);
    foreach (var r in refs)
    {
        var type = (r.Type ?? "").ToLowerInvariant();
        if (!st.Blocks.Any(b => b.Type == type && b.DocEntry == r.DocEntry))
            st.Blocks.Add(new Block { Type = type, DocEntry = r.DocEntry, UserId = Uid(u), UserName = Uname(u), Time = Now() });
    }
    return (true, null);
});

Post<List<RefDto>>(A + "/documents/unblockdocuments", (refs, u) =>
{
    foreach (var r in refs) st.Blocks.RemoveAll(b => b.Type == (r.Type ?? "").ToLowerInvariant() && b.DocEntry == r.DocEntry && b.UserId == Uid(u));
    return (true, null);
});

Get(A + "/documents/getdetail", (c, u) =>
{
    var type = Q(c, "Type").ToLowerInvariant();
    var entry = int.TryParse(Q(c, "DocEntry"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var e) ? e : -1;
    if (StatusOf(type, entry) == null) throw new ApiError(404, $"Documento {entry} no encontrado");
    var reserved = new List<Move>();
    switch (type)
    {
        case "recepcion" or "reservacion" or "despacho":
            var doc = (type == "recepcion" ? st.PurchaseOrders : type == "reservacion" ? st.ReserveInvoices : st.SalesOrders).First(d => d.DocEntry == entry);
            if (doc.Status != "O") return Array.Empty<object>();
            return doc.Lines.Where(l => l.OpenQty > 0).Select(l => Product(l.LineNum, st.ItemOrFail(l.ItemCode), l.OpenQty, l.Warehouse, null, Money(l.Quantity * l.Price))).ToArray();
        case "picking_ot" or "produccion":
            var o = st.ProductionOrders.First(x => x.DocEntry == entry);
            if (o.Status != "O") return Array.Empty<object>();
            if (type == "produccion") return new[] { Product(0, st.ItemOrFail(o.ItemCode), o.Planned - o.Completed, o.Warehouse) };
            return o.Components.Where(k => k.Issued < k.Planned).Select(k => Product(k.LineNum, st.ItemOrFail(k.ItemCode), k.Planned - k.Issued, k.Warehouse)).ToArray();
        case "picking":
            var pl = st.PickLists.First(x => x.AbsEntry == entry);
            if (pl.Status != "O") return Array.Empty<object>();
            return pl.Lines.SelectMany(l =>
            {
                var so = st.SalesOrders.FirstOrDefault(d => d.DocEntry == l.OrderEntry);
                var ol = so?.Lines.FirstOrDefault(x => x.LineNum == l.OrderLine);
                if (so == null || ol == null || Math.Min(l.Quantity, ol.OpenQty) <= 0) return new List<object>();
                return PickRows(l.PickEntry, so.DocEntry, ol.LineNum, st.ItemOrFail(ol.ItemCode), st.WhsOrFail(ol.Warehouse), ol.Warehouse, Math.Min(l.Quantity, ol.OpenQty), reserved);
            }).ToArray();
        case "transferencia":
            var tr = st.TransferRequests.First(x => x.AbsEntry == entry);
            if (tr.Status != "O") return Array.Empty<object>();
            return tr.Lines.Where(l => l.OpenQty > 0).SelectMany(l => PickRows(l.PickEntry, tr.AbsEntry, l.LineNum, st.ItemOrFail(l.ItemCode), st.WhsOrFail(tr.FromWarehouse), tr.ToWarehouse, l.OpenQty, reserved)).ToArray();
        default: // recuento
            var ic = st.InventoryCounts.First(x => x.DocEntry == entry);
            if (ic.Status != "O") return Array.Empty<object>();
            if (Eq(Q(c, "InventoryCountProducts"), "true"))
                return ic.Lines.Select(l => Product(l.LineNum, st.ItemOrFail(l.ItemCode), l.Bin != null ? st.Qty(l.ItemCode, l.Warehouse, l.Bin) : st.Qty(l.ItemCode, l.Warehouse), l.Warehouse, l.Bin)).ToArray();
            var bins = CountBins(ic).OrderBy(b => b.Code, StringComparer.Ordinal)
                .Select(b => (object)new { b.Warehouse, BinCode = (string?)b.Code, Stock = st.Stock.Where(r => Eq(r.Bin, b.Code)).Sum(r => r.Quantity) }).ToList();
            if (Val(ic.Scope) == null || ic.Scope.Trim() == "--")   // warehouses without bins: one row each
                bins.AddRange(st.Warehouses.Where(w => w.ManageBin != "Y").Select(w => (object)new { Warehouse = w.Code, BinCode = (string?)null, Stock = st.Stock.Where(r => Eq(r.Warehouse, w.Code)).Sum(r => r.Quantity) }));
            return bins;
    }
});

// ---------- postings ----------
(object?, string?) Receipt(PostDto p, User? u, string type)
{
    var h = p.Header ?? throw new ApiError(400, "Falta el encabezado del documento");
    Usable(type, h.DocEntry, u);
    var doc = (type == "recepcion" ? st.PurchaseOrders : st.ReserveInvoices).First(d => d.DocEntry == h.DocEntry);
    var tx = new List<Move>();
    var done = new List<(DocLine Line, int Qty)>();
    foreach (var d in (p.DocDetail ?? []).Where(d => d.Quantity > 0))
    {
        var line = doc.Lines.FirstOrDefault(l => l.LineNum == d.LineNum) ?? doc.Lines.FirstOrDefault(l => Eq(l.ItemCode, d.ItemCode))
            ?? throw new ApiError(400, $"La línea {d.LineNum} no existe en el documento {doc.DocNum}");
        var it = st.ItemOrFail(Val(d.ItemCode) ?? line.ItemCode);
        tx.AddRange(st.In(it, st.WhsOrFail(Val(d.Warehouse) ?? line.Warehouse), d.Quantity, Locs(d.Locations), Lots(d.BatchNumbers, d.SerieNumbers)));
        done.Add((line, d.Quantity));
    }
    st.Validate(tx);
    var num = st.NextNum("GoodsReceiptPO");
    var label = type == "recepcion" ? "OC" : "Reserva";
    st.Apply(tx, "EM", num, $"Entrada de mercancías {label} {doc.DocNum}", Uname(u), Now());
    foreach (var (line, q) in done) line.OpenQty = Math.Max(0, line.OpenQty - q);
    if (doc.Lines.All(l => l.OpenQty == 0)) doc.Status = "C";
    Release(type, doc.DocEntry);
    Record("Entrada de mercancías", num, $"{label} {doc.DocNum}", u, tx, $"{h.FolioPrefix}-{h.FolioNumber}{(h.DocRate is > 0 ? " tasa " + h.DocRate.Value.ToString(CultureInfo.InvariantCulture) : "")}");
    return (num, num.ToString(CultureInfo.InvariantCulture));
}
Post<PostDto>(A + "/purchases/createmerchandiseentry", (p, u) => Receipt(p, u, "recepcion"));
Post<PostDto>(A + "/reservations/createmerchandiseentry", (p, u) => Receipt(p, u, "reservacion"));

Post<PostDto>(A + "/production/createproductionissue", (p, u) =>
{
    var h = p.Header ?? throw new ApiError(400, "Falta el encabezado del documento");
    Usable("picking_ot", h.DocEntry, u);
    var o = st.ProductionOrders.First(x => x.DocEntry == h.DocEntry);
    var tx = new List<Move>();
    var done = new List<(Component Comp, int Qty)>();
    foreach (var d in (p.DocDetail ?? []).Where(d => d.Quantity > 0))
    {
        var comp = o.Components.FirstOrDefault(k => k.LineNum == d.LineNum && Eq(k.ItemCode, d.ItemCode)) ?? o.Components.FirstOrDefault(k => Eq(k.ItemCode, d.ItemCode))
            ?? o.Components.FirstOrDefault(k => k.LineNum == d.LineNum) ?? throw new ApiError(400, $"La línea {d.LineNum} no existe en la orden {o.DocNum}");
        var it = st.ItemOrFail(Val(d.ItemCode) ?? comp.ItemCode);
        tx.AddRange(st.Out(tx, it, st.WhsOrFail(Val(d.Warehouse) ?? comp.Warehouse), d.Quantity, Locs(d.Locations, d.FromLocations), Lots(d.BatchNumbers, d.SerieNumbers)));
        done.Add((comp, d.Quantity));
    }
    st.Validate(tx);
    var num = st.NextNum("ProductionIssue");
    st.Apply(tx, "EP", num, $"Emisión para producción OF {o.DocNum}", Uname(u), Now());
    foreach (var (comp, q) in done) comp.Issued += q;
    Release("picking_ot", o.DocEntry);
    Record("Emisión para producción", num, $"OF {o.DocNum}", u, tx);
    return (num, num.ToString(CultureInfo.InvariantCulture));
});

// Moves one transfer line out of `from` (FromLocations, batches) and into `to` (Locations), batch by batch.
List<Move> TransferMoves(List<Move> tx, Item it, Warehouse from, Warehouse to, int qty, List<LocDto>? fromLocs, List<LocDto>? toLocs, List<LotDto>? b, List<LotDto>? s)
{
    var outs = st.Out(tx, it, from, qty, Locs(fromLocs), Lots(b, s));
    var pool = outs.Where(m => m.Batch != null).GroupBy(m => m.Batch!).Select(g => new Part(g.Key, -g.Sum(m => m.Qty), null, st.ExpOf(it.ItemCode, g.Key)));
    return outs.Concat(st.In(it, to, -outs.Sum(m => m.Qty), Locs(toLocs), pool)).ToList();
}

Post<PostDto>(A + "/stock/createstocktransfer", (p, u) =>
{
    var tx = new List<Move>();
    foreach (var d in (p.DocDetail ?? []).Where(d => d.Quantity > 0))
    {
        var from = st.WhsOrFail(d.Warehouse);
        tx.AddRange(TransferMoves(tx, st.ItemOrFail(d.ItemCode), from, st.WhsOrFail(Val(d.ToWarehouse) ?? from.Code), d.Quantity, d.FromLocations, d.Locations, d.BatchNumbers, d.SerieNumbers));
    }
    st.Validate(tx);
    var num = st.NextNum("StockTransfer");
    st.Apply(tx, "TR", num, $"Transferencia de stock {num}", Uname(u), Now());
    Record("Transferencia de stock", num, "", u, tx);
    return (num, num.ToString(CultureInfo.InvariantCulture));
});

Post<PostDto>(A + "/stock/closepickingandcreatestocktransfer", (p, u) =>
{
    Usable("transferencia", p.AbsEntry, u);
    var tr = st.TransferRequests.First(x => x.AbsEntry == p.AbsEntry);
    var tx = new List<Move>();
    var done = new List<(TransferLine Line, int Qty)>();
    foreach (var d in (p.PickingDetail ?? []).Where(d => d.Quantity > 0))
    {
        var line = tr.Lines.FirstOrDefault(l => l.PickEntry == d.PickEntry) ?? tr.Lines.FirstOrDefault(l => Eq(l.ItemCode, d.ItemCode))
            ?? throw new ApiError(400, $"La línea {d.PickEntry} no existe en la solicitud {tr.AbsEntry}");
        tx.AddRange(TransferMoves(tx, st.ItemOrFail(Val(d.ItemCode) ?? line.ItemCode), st.WhsOrFail(Val(d.FromWarehouse) ?? tr.FromWarehouse),
            st.WhsOrFail(Val(d.ToWarehouse) ?? tr.ToWarehouse), d.Quantity, d.FromLocations, d.Locations, d.BatchNumbers, d.SerieNumbers));
        done.Add((line, d.Quantity));
    }
    st.Validate(tx);
    var num = st.NextNum("StockTransfer");
    st.Apply(tx, "TR", num, $"Transferencia solicitud {tr.AbsEntry}", Uname(u), Now());
    foreach (var (line, q) in done) line.OpenQty = Math.Max(0, line.OpenQty - q);
    if (tr.Lines.All(l => l.OpenQty == 0)) tr.Status = "C";
    Release("transferencia", tr.AbsEntry);
    Record("Transferencia de stock", num, $"Solicitud {tr.AbsEntry}", u, tx);
    return (num, num.ToString(CultureInfo.InvariantCulture));
});

Post<PostDto>(A + "/sales/closepickingandcreatedocuments", (p, u) =>
{
    Usable("picking", p.AbsEntry, u);
    var pl = st.PickLists.First(x => x.AbsEntry == p.AbsEntry);
    var invoices = Eq(p.Target, "Invoices");
    var tx = new List<Move>();
    var done = new List<(Doc Order, DocLine Line, int Qty)>();
    foreach (var d in (p.PickingDetail ?? []).Where(d => d.Quantity > 0))
    {
        var pline = pl.Lines.FirstOrDefault(l => l.PickEntry == d.PickEntry) ?? throw new ApiError(400, $"La línea {d.PickEntry} no existe en el picking {pl.AbsEntry}");
        var so = st.SalesOrders.FirstOrDefault(x => x.DocEntry == pline.OrderEntry) ?? throw new ApiError(404, $"Orden de venta {pline.OrderEntry} no encontrada");
        if (so.Status != "O") throw new ApiError(400, $"La orden de venta {so.DocNum} ya está cerrada");
        var ol = so.Lines.First(l => l.LineNum == pline.OrderLine);
        tx.AddRange(st.Out(tx, st.ItemOrFail(Val(d.ItemCode) ?? ol.ItemCode), st.WhsOrFail(ol.Warehouse), d.Quantity, Locs(d.Locations, d.FromLocations),
            Lots(d.BatchNumbers, d.SerieNumbers), so.DocEntry.ToString(CultureInfo.InvariantCulture)));
        done.Add((so, ol, d.Quantity));
    }
    st.Validate(tx);
    var nums = new List<int>();
    foreach (var so in done.Select(x => x.Order).Distinct())
    {
        var moves = tx.Where(m => m.Group == so.DocEntry.ToString(CultureInfo.InvariantCulture)).ToList();
        var num = st.NextNum(invoices ? "Invoice" : "Delivery");
        st.Apply(moves, invoices ? "FV" : "EN", num, $"{(invoices ? "Factura" : "Entrega")} {num} OV {so.DocNum}", Uname(u), Now());
        foreach (var x in done.Where(x => x.Order == so)) x.Line.OpenQty = Math.Max(0, x.Line.OpenQty - x.Qty);
        if (so.Lines.All(l => l.OpenQty == 0)) so.Status = "C";
        Record(invoices ? "Factura de deudores" : "Entrega", num, $"OV {so.DocNum} / Picking {pl.AbsEntry}", u, moves);
        nums.Add(num);
    }
    pl.Status = "C";
    Release("picking", pl.AbsEntry);
    return (nums, string.Join(", ", nums));
});

Post<PostDto>(A + "/production/createproductionreceipt", (p, u) =>
{
    var entry = p.ProductionDocEntry ?? 0;
    Usable("produccion", entry, u);
    var o = st.ProductionOrders.First(x => x.DocEntry == entry);
    var it = st.ItemOrFail(o.ItemCode);
    var tx = st.In(it, st.WhsOrFail(o.Warehouse), Math.Max(p.ReceiptQuantity ?? 0, 0), Locs(p.Locations), Lots(p.BatchNumbers, p.SerieNumbers));
    var received = tx.Sum(m => m.Qty);
    foreach (var a in (p.Additionals ?? []).Where(a => a.Quantity > 0))   // by-products received with the finished item
        tx.AddRange(st.In(st.ItemOrFail(a.ItemCode), st.WhsOrFail(Val(a.Warehouse) ?? o.Warehouse), a.Quantity, Locs(a.Locations), Lots(a.Batches, a.Series)));
    st.Validate(tx);
    var num = st.NextNum("ProductionReceipt");
    st.Apply(tx, "RP", num, $"Recibo de producción OF {o.DocNum}", Uname(u), Now());
    o.Completed += received;
    if (o.Completed >= o.Planned) o.Status = "C";
    Release("produccion", o.DocEntry);
    Record("Recibo de producción", num, $"OF {o.DocNum}", u, tx);
    return (num, num.ToString(CultureInfo.InvariantCulture));
});

Post<PostDto>(A + "/stock/updateinventorycount", (p, u) =>
{
    var h = p.Header ?? throw new ApiError(400, "Falta el encabezado del documento");
    Usable("recuento", h.DocEntry, u);
    var ic = st.InventoryCounts.First(x => x.DocEntry == h.DocEntry);
    foreach (var d in p.DocDetail ?? [])
    {
        var it = st.FindItem(d.ItemCode);
        var code = it?.ItemCode ?? d.ItemCode ?? "";
        var loc = (d.Locations ?? []).FirstOrDefault(l => Val(l.Code) != null);
        var bin = st.FindBin(loc?.Code)?.Code ?? Val(loc?.Code);
        var whs = Val(d.Warehouse) ?? st.FindBin(bin)?.Warehouse ?? bin?.Split('-')[0] ?? "";
        var batch = Val(loc?.BatchOrSerie) ?? Val(d.BatchNumbers?.FirstOrDefault()?.Number) ?? Val(d.SerieNumbers?.FirstOrDefault()?.Number);
        var system = bin != null ? st.Qty(code, whs, bin, batch) : st.Qty(code, whs, null, batch);
        ic.Results.Add(new CountResult { ItemCode = code, Warehouse = whs, Bin = bin, Batch = batch, Counted = d.Quantity, System = system, Variance = d.Quantity - system, Counter = Uname(u), Date = Now() });
        if (!ic.Lines.Any(l => Eq(l.ItemCode, code) && Eq(l.Warehouse, whs) && Eq(l.Bin, bin)))   // blind counts add their lines
            ic.Lines.Add(new CountLine { LineNum = ic.Lines.Count, ItemCode = code, Warehouse = whs, Bin = bin });
    }
    ic.Status = "C";
    Release("recuento", ic.DocEntry);
    return (ic.Results.Count, ic.DocNum.ToString(CultureInfo.InvariantCulture));
});

app.MapFallback((HttpContext c) => Reply(404, $"Recurso no encontrado: {c.Request.Method} {c.Request.Path}", null, null));

app.Run();

// ---------- request bodies (as the client's Newtonsoft serialises them) ----------
public class PasswordDto { public string? Id, Password; }
public class PrintDto { public List<PrintProductDto>? Products; public string? LabelType, PrinterName; public int Quantity; }
public class PrintProductDto { public string? Code, Name, Sku, LabelQuantity, Company; }
public class RecomendationDto { public List<RecomendationItemDto>? Items; }
public class RecomendationItemDto { public string? ItemCode, Warehouse; }
public class RefDto { public int DocEntry; public string? Type; }
public class LocDto { public string? Code, BatchOrSerie; public int Quantity; }
public class LotDto { public string? Number, ExpirationDate; public int Quantity; }
public class HeaderDto { public int DocEntry, DocNum; public string? CardCode, FolioPrefix, FolioNumber; public decimal? DocRate; }
public class DetailDto
{
    public string? ItemCode, Warehouse, ToWarehouse; public int Quantity, LineNum, IsSwap;
    public List<LocDto>? Locations, FromLocations; public List<LotDto>? BatchNumbers, SerieNumbers;
}
public class PickDetailDto
{
    public int PickEntry, DocEntry, LineNum, Quantity; public string? ItemCode, FromWarehouse, ToWarehouse;
    public List<LocDto>? Locations, FromLocations; public List<LotDto>? BatchNumbers, SerieNumbers;
}
public class MaterialDto { public string? ItemCode, Warehouse; public int Quantity, LineNum; public List<LocDto>? Locations; public List<LotDto>? Batches, Series; }
public class PostDto
{
    public int AbsEntry; public string? Target; public HeaderDto? Header; public List<DetailDto>? DocDetail; public List<PickDetailDto>? PickingDetail;
    public int? ProductionDocEntry, ReceiptQuantity; public List<LotDto>? BatchNumbers, SerieNumbers; public List<LocDto>? Locations; public List<MaterialDto>? Additionals;
}
