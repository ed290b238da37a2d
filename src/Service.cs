/*
 * Connects the rest of the program to two back ends: a local store reached through Data.Data, and
 * an HTTP JSON API on a WMS server whose address comes from the WMS_SERVER environment variable.
 * Pending documents and their product rows are downloaded, mapped into local DocumentItem and
 * Product rows, edited locally, then grouped per line and posted back as DocumentCreationParams,
 * after which the local document is cleaned. Every remote call goes through Request, which checks
 * reachability, adds company and bearer token headers, stores any refreshed token, and turns
 * failures into WMSConnectionException or ServerApiException. A current document must be chosen
 * (SaveDocument or a Start method) before GetProducts or the Send methods, which read it from
 * storage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using control_inventario_ce.Data;
using Newtonsoft.Json;

namespace control_inventario_ce
{
    /// <summary>
    /// Keeps the session values (user, company, token) next to the storage object and exposes
    /// static endpoint URLs shared by every instance. Because the constructor overwrites EndPoint
    /// and DashboardEndPoint, the most recently created instance decides the base URLs that all
    /// instances use.
    /// </summary>
    public class Service
    {
        //Local
        private String company;
        /// <summary>
        /// Bearer token sent by Request; it is kept equal to the stored token by SetToken, which
        /// ExtractToken calls whenever a response carries an Authorization header.
        /// </summary>
        private String token;
        /// <summary>
        /// Local persistence layer; nearly every local read or write here is delegated to it,
        /// including which document is the current one.
        /// </summary>
        private Data.Data Storage;
        /// <summary>
        /// User loaded from storage at construction and replaced by SaveUser only when storage
        /// accepts the new user.
        /// </summary>
        private User currentUser;

        /// <summary>
        /// Base URL of the main API, built from Server by the constructor; being static, it is
        /// shared by all instances.
        /// </summary>
        public static String EndPoint { get; set; }
        /// <summary>
        /// Base URL of the dashboard API, used for password changes, label printing, printer names
        /// and transient locations.
        /// </summary>
        public static String DashboardEndPoint { get; set; }
        public static String NameSpace { get; set; }

        // Direccion del servidor WMS (ip:puerto), configurable con la variable de entorno WMS_SERVER
        private static String Server
        {
            get
            {
                // The variable is read again on every access, so CanReachServer sees a changed
                // value at once, while EndPoint and DashboardEndPoint keep the value read when the
                // constructor ran. The value must be a literal IP address and a port joined by a
                // colon, or CanReachServer returns false.
                return Environment.GetEnvironmentVariable("WMS_SERVER") ?? "203.0.113.10:5001";
            }
        }

        /// <summary>
        /// Last read location, persisted through storage instead of being held in memory, so it
        /// survives a new instance.
        /// </summary>
        public String ReadLocation
        {
            get
            {
                return this.Storage.ReadLocation();
            }

            set
            {
                this.Storage.SetReadLocation(value);
            }
        }

        /// <summary>
        /// Returns the folio text stored for a document id; SendMerchandiseEntry splits this text
        /// on colons into prefix, number and exchange rate.
        /// </summary>
        public String GetFolioInformation(String id)
        {
            return this.Storage.ReadFolioInformation(id);
        }

        /// <summary>
        /// Stores folio prefix, number and optional exchange rate for a document so
        /// SendMerchandiseEntry can put them into the header later.
        /// </summary>
        public void SetFolioInformation(String id, String type, String folio, decimal? tasaCambio)
        {
            this.Storage.SetFolioInformation(id, type, folio, tasaCambio);
        }

        //web service
        public User ActiveUser
        {
            get
            {
                return this.currentUser;
            }
        }
        
        public String Company
        {
            get
            {
                return this.company;
            }
        }

        public String Token
        {
            get
            {
                return this.token;
            }
        }

        /// <summary>
        /// Session values are restored from storage first, so a user, company and token saved by an
        /// earlier run are reused without logging in again. The endpoint URLs are then rebuilt from
        /// Server with plain HTTP and the fixed wmslite paths.
        /// </summary>
        public Service()
        {
            this.Storage = new Data.Data();
            this.currentUser = this.Storage.User();
            this.company = this.Storage.Company();
            this.token = this.Storage.Token();

            EndPoint = "http://" + Server + "/wmslite/api";
            DashboardEndPoint = "http://" + Server + "/wmslite/dashboard/api";
        }

        // Metodos genericos
        public void SetCompany(String Code)
        {
            // Storage is written before the field, so a throwing storage call leaves the in-memory
            // company unchanged; Request reads the field to set the WMS-Company header.
            this.Storage.SetCompany(Code);
            this.company = Code;
        }

        public void SetToken(String Token)
        {
            // Same order as SetCompany: persist first, then update the field that Request sends in
            // the Authorization header.
            this.Storage.SetToken(Token);
            this.token = Token;
        }

        public bool IsAuth()
        {
            return this.Storage.isAuth();
        }

        public bool WithPendients()
        {
            return this.Storage.WithPendients();
        }

        public bool pendientDocument()
        {
            return this.Storage.ExistDocument();
        }

        public bool ExistDocuments(string type)
        {
            return this.Storage.ExistDocuments(type);
        }


        /// <summary>
        /// Lists the companies the server offers; exceptions from Request or DeserializeResponse
        /// reach the caller unchanged because there is no try/catch here.
        /// </summary>
        public List<CompanyItem> GetCompanies()
        {
            String json = this.Request(Service.EndPoint + "/config/getcompanies", "GET", null);
            var response = this.DeserializeResponse<List<CompanyItem>>(json);
            return response.DataResponse;
        }


        /// <summary>
        /// Asks the server for items that can replace the given item code; like GetCompanies, any
        /// exception propagates as thrown.
        /// </summary>
        public List<AlternativeItem> GetAlternativeItems(String ItemCode)
        {
            String json = this.Request(Service.EndPoint + "/stock/getalternativeitems?ItemCode="+ItemCode, "GET", null);
            var response = this.DeserializeResponse<List<AlternativeItem>>(json);
            return response.DataResponse;
        }

        // User related methods
        public User RemoteLogin(String rut)
        {
            // Finds the user by rut within the company sent in the WMS-Company header, then copies
            // each remote field into a local User. Nothing is stored here; Login or SaveUser must
            // be called to make the result the active user.
            String json = this.Request(Service.EndPoint + "/users/finduserincompany?Rut=" + rut, "GET", null);
            var response = this.DeserializeResponse<RemoteUser>(json);

            // If the server returns no user, DataResponse is null and reading its fields throws
            // NullReferenceException.
            return new User { id = response.DataResponse.Id, first_name = response.DataResponse.FirstName, last_name = response.DataResponse.LastName, active = response.DataResponse.Active, empid = response.DataResponse.EmpId, empcode = response.DataResponse.EmpCode, password = response.DataResponse.Password, rut = response.DataResponse.Rut, area = response.DataResponse.Area, position = response.DataResponse.Position, email = response.DataResponse.Email, phone = response.DataResponse.Phone };
        }

        /// <summary>
        /// Posts the new password together with the active user's id to the dashboard API;
        /// ActiveUser must be set, and the response body is not read, so only an exception from
        /// Request signals failure.
        /// </summary>
        public void ChangePassword(String password)
        {
            var changePasswordParams = new ChangePasswordParams { Id = this.ActiveUser.id, Password = password };
            this.Request(Service.DashboardEndPoint + "/users/password/change", "POST", JsonConvert.SerializeObject(changePasswordParams));
        }

        /// <summary>
        /// Login only persists the given user as the active one; any exception becomes Result.FAIL
        /// instead of propagating.
        /// </summary>
        public Result Login(User currentUser)
        {
            try
            {
                return this.SaveUser(currentUser);
            }
            catch (Exception e)
            {
                return Result.FAIL;
            }
        }

        /// <summary>
        /// Clears the persisted session and cached data by writing nulls and cleaning documents.
        /// The null warehouse cache later makes GetWarehouses fetch from the server again, and
        /// ResetInitialLoad makes IsInitialLoadFinished report the load as pending.
        /// </summary>
        public void Logout()
        {
            this.Storage.SetUser(null);
            this.Storage.SetCompany(null);
            this.Storage.SetToken(null);
            this.Storage.CleanDocuments();
            this.Storage.ResetInitialLoad();
            this.Storage.SaveWarehouses(null);
            this.Storage.SaveLocations(null);
            this.Storage.SaveTransientLocations(null);
        }

        /// <summary>
        /// currentUser changes only when storage reports success, so a failed or throwing save
        /// keeps the previous active user and returns FAIL.
        /// </summary>
        public Result SaveUser(User user)
        {
            try
            {
                if(this.Storage.SetUser(user))
                {
                    this.currentUser = user;
                    return Result.OK;
                }
                else
                {
                    return Result.FAIL;
                }
            }
            catch (Exception e)
            {
                return Result.FAIL;
            }
        }

        // Document related methods
        public Result SelectPickingDocument()
        {
            // Works on the current document. The server block request is sent only once per
            // document, remembered through SetPickingSelected, so repeated calls return OK without
            // another request.
            var document = this.Storage.Document();
            if (this.Storage.ExistPickingSelected(document.doc_entry))
            {
                return Result.OK;
            }

            List<RemoteDocumentReference> references = new List<RemoteDocumentReference>();
            references.Add(new RemoteDocumentReference { DocEntry = document.doc_entry, Type = document.type });            
            this.SelectDocuments(references);
            // Marked only after SelectDocuments returns, so a failed block request leaves the
            // document unmarked and a later call tries again.
            this.Storage.SetPickingSelected(document.doc_entry);
            return Result.OK;
        }

        /// <summary>
        /// Registers a document locally the first time it is seen and makes it the current one.
        /// Production orders also store the product row prepared in GetDocuments, and every type
        /// other than picking, transferencia and picking_ot is blocked on the server at once;
        /// picking documents are blocked through SelectPickingDocument.
        /// </summary>
        public Result SaveDocument(DocumentItem document)
        {
            if(!this.Storage.ExistDocumentById(document.type, document.doc_entry.ToString()))
            {
                this.Storage.AddDocument(document);
                if(document.type == "produccion")
                {
                    this.Storage.AddProduct(document.product);
                }
                if(document.type != "picking" && document.type != "transferencia" && document.type != "picking_ot")
                {
                    List<RemoteDocumentReference> references = new List<RemoteDocumentReference>();
                    var user = this.Storage.User();
                    references.Add(new RemoteDocumentReference { DocEntry = document.doc_entry, Type = document.type });            
                    this.SelectDocuments(references);      
                }
            }

            // SetDocument runs for new and already known documents alike, so reopening a known
            // document only switches the current one.
            if (this.Storage.SetDocument(document))
            {
                return Result.OK;
            }
            else
            {
                return Result.FAIL;
            }
        }

        /// <summary>
        /// Loads the stored draft of a free-form entry and makes it current; StartOutput and
        /// StartTransfer do the same for exits and transfers. Any exception is turned into FAIL.
        /// </summary>
        public Result StartInput()
        {
            try
            {
                var input = this.Storage.Input();
                if (this.Storage.SetDocument(input))
                {
                    return Result.OK;
                }
                else
                {
                    return Result.FAIL;
                }
            }
            catch (Exception e)
            {
                return Result.FAIL;
            }
        }

        public Result StartOutput()
        {
            try
            {
                var output = this.Storage.Output();
                if (this.Storage.SetDocument(output))
                {
                    return Result.OK;
                }
                else
                {
                    return Result.FAIL;
                }
            }
            catch (Exception e)
            {
                return Result.FAIL;
            }
        }

        public Result StartTransfer()
        {
            try
            {
                var transfer = this.Storage.Transfer();
                if (this.Storage.SetDocument(transfer))
                {
                    return Result.OK;
                }
                else
                {
                    return Result.FAIL;
                }
            }
            catch (Exception e)
            {
                return Result.FAIL;
            }
        }

        /// <summary>
        /// Saving the edited transfer document again is what persists its changed warehouses.
        /// </summary>
        public void UpdateTransferWarehouses(DocumentItem document)
        {
            this.Storage.SetDocument(document);
        }

        /// <summary>
        /// A transfer counts as started once its stored draft has an initial warehouse; a draft
        /// with a null or empty initial_warehouse yields false.
        /// </summary>
        public bool ExistTransfer()
        {
            var document = this.Storage.Transfer();
            if (String.IsNullOrEmpty(document.initial_warehouse))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Local pending documents of a type; GetDocuments is the remote counterpart that asks the
        /// server.
        /// </summary>
        public List<DocumentItem> GetPendients(String type)
        {
            return this.Storage.Documents(type);
        }

        public DocumentItem CurrentDocument()
        {
            return this.Storage.Document();
        }

        /// <summary>
        /// Fetches every pending list from the server in one call and maps the requested kind into
        /// DocumentItem rows; type 'all' maps every list, and an unknown type returns an empty
        /// list. Result order follows the order of the if blocks, then the server order inside each
        /// list.
        /// </summary>
        public List<DocumentItem> GetDocuments(String type)
        {
            // The new instance is replaced at once by the server data; if the envelope holds no
            // data, the first selected loop throws NullReferenceException.
            PendientDocuments documents = new PendientDocuments();
            var remoteJson = this.Request(Service.EndPoint + "/documents/getpendients", "GET", null);
            var response = this.DeserializeResponse<PendientDocuments>(remoteJson);
            documents = response.DataResponse;

            List<DocumentItem> data = new List<DocumentItem>();
           
            if (type == "despacho" || type == "all")
            {
                foreach (SaleOrder order in documents.SalesOrders)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = order.DocEntry;
                    document.doc_num = order.DocNum;
                    document.cardcode = order.CardCode;
                    document.cardname = order.CardName;
                    // Dates become day/month/year text; in a custom .NET format the slash is
                    // replaced by the current culture's date separator.
                    document.date = order.DocDate.ToString("dd/MM/yyyy");
                    document.itemcode = "";
                    document.name = "";
                    document.type = "despacho";
                    // Sales orders get warehouse '01' on both sides as a default; receipts,
                    // reservations, pickings and production orders use the same default.
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.finish = 0;
                    document.sub_type = "";

                    data.Add(document);
                }
            }
            if (type == "recepcion" || type == "all")
            {
                foreach (PurchaseOrder order in documents.PurchaseOrders)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = order.DocEntry;
                    document.doc_num = order.DocNum;
                    document.cardcode = order.CardCode;
                    document.cardname = order.CardName;
                    // The total is normalised by FormatearDecimal to two decimals with a dot, or
                    // to empty text when it cannot be parsed.
                    document.doc_total = FormatearDecimal(order.DocTotal);
                    document.date = order.DocDate.ToString("dd/MM/yyyy");
                    document.itemcode = "";
                    document.name = "";
                    document.type = "recepcion";
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.finish = 0;
                    document.sub_type = "";
                    document.currency = order.DocCur;

                    data.Add(document);
                }
            }
            if (type == "reservacion" || type == "all")
            {
                // Reservation invoices use the PurchaseOrder shape and are mapped like receipts,
                // with type 'reservacion' and their own currency.
                foreach (PurchaseOrder order in documents.ReservationInvoices)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = order.DocEntry;
                    document.doc_num = order.DocNum;
                    document.cardcode = order.CardCode;
                    document.cardname = order.CardName;
                    document.doc_total = FormatearDecimal(order.DocTotal);
                    document.date = order.DocDate.ToString("dd/MM/yyyy");
                    document.itemcode = "";
                    document.name = "";
                    document.type = "reservacion";
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.finish = 0;
                    document.sub_type = "";
                    document.currency = order.DocCur;

                    data.Add(document);
                }
            }
            if (type == "recuento" || type == "all")
            {
                foreach (_InventoryCount count in documents.InventoryCounts)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = count.DocEntry;
                    document.doc_num = count.DocNum;
                    document.cardcode = "";
                    document.cardname = "";
                    document.date = count.DocDate.ToString("dd/MM/yyyy");
                    // For counts the bin code travels in itemcode, and warehouses and partner
                    // fields stay empty.
                    document.itemcode = count.BinCode;
                    document.name = "";
                    document.type = "recuento";
                    document.initial_warehouse = "";
                    document.target_warehouse = "";
                    document.finish = 0;
                    document.sub_type = "";
                    data.Add(document);
                }
            }
            if (type == "transferencia" || type == "all")
            {
                foreach( InventoryTransferRequest transfer in documents.TransferRequests)
                {
                    DocumentItem document = new DocumentItem();
                    // Transfer requests have no separate number, so AbsEntry fills both doc_entry
                    // and doc_num; the request's own warehouses replace the '01' default.
                    document.doc_entry = transfer.AbsEntry;
                    document.doc_num = transfer.AbsEntry;
                    document.cardcode = "";
                    document.cardname = "";
                    document.date = transfer.PickDate.ToString("dd/MM/yyyy");
                    document.itemcode = "";
                    document.name = "";
                    document.type = "transferencia";
                    document.initial_warehouse = transfer.FromWarehouse;
                    document.target_warehouse = transfer.ToWarehouse;
                    document.finish = 0;
                    document.sub_type = "";
                    data.Add(document);
                }
            }
            if (type == "picking" || type == "all")
            {
                foreach(PickingList picking in documents.Pickings)
                {
                    DocumentItem document = new DocumentItem();
                    // Pick lists likewise use AbsEntry as both entry and number and take the pick
                    // date as document date.
                    document.doc_entry = picking.AbsEntry;
                    document.doc_num = picking.AbsEntry;
                    document.cardcode = "";
                    document.cardname = "";
                    document.date = picking.PickDate.ToString("dd/MM/yyyy");
                    document.itemcode = "";
                    document.name = "";
                    document.type = "picking";
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.finish = 0;
                    document.sub_type = "";
                    data.Add(document);
                }
            }
            if (type == "picking_ot" || type == "all")
            {
                // Production orders listed for material picking keep their finished item code and
                // name and are typed 'picking_ot'.
                foreach(ProductionOrder production in documents.PickingsProduction)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = production.DocEntry;
                    document.doc_num = production.DocNum;
                    document.cardcode = production.CardCode;
                    document.cardname = production.CardName;
                    document.date = production.PostDate.ToString("dd/MM/yyyy");
                    document.itemcode = production.ItemCode;
                    document.name = production.Name;
                    document.type = "picking_ot";
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.finish = 0;
                    document.sub_type = "";
                    data.Add(document);
                }
            }
            if (type == "produccion" || type == "all")
            {
                foreach (ProductionOrder order in documents.ProductionOrders)
                {
                    DocumentItem document = new DocumentItem();
                    document.doc_entry = order.DocEntry;
                    document.doc_num = order.DocNum;
                    document.cardcode = order.CardCode;
                    document.cardname = order.CardName;
                    document.date = order.PostDate.ToString("dd/MM/yyyy");
                    document.itemcode = order.ItemCode;
                    // Single quotes are removed from the name, and the product row below copies
                    // this cleaned name.
                    document.name = Regex.Replace(order.Name, "'", "");
                    document.type = "produccion";
                    document.initial_warehouse = "01";
                    document.target_warehouse = "01";
                    document.sub_type = "";
                    document.finish = 0;

                    // A production order carries one ready-made Product for the item being
                    // produced, stored by SaveDocument when the document is first saved. It has a
                    // fresh GUID id, TO direction, reference_number -1 and zero read stock;
                    // SendProduction later finds it because its itemcode equals the document's
                    // itemcode.
                    Product product = new Product();
                    product.batch_serie_expiration = null;
                    product.batch_serie_number = null;
                    product.batch_serie_quantity = 0;
                    product.document_number = document.doc_entry.ToString();
                    product.document_type = "produccion";
                    product.id = Guid.NewGuid().ToString();
                    product.is_additional = 0;
                    product.itemcode = document.itemcode;
                    product.location = null;
                    product.location_quantity = 0;
                    product.location_type = "TO";
                    // 'Y' becomes 1 and any other value, null included, becomes 0; every remote
                    // batch and serial flag in this class is mapped this way.
                    product.manage_batch = order.ManageBatch == "Y" ? 1 : 0;
                    product.manage_serie = order.ManageSerie == "Y" ? 1 : 0;
                    product.name = document.name;
                    product.sku = order.Sku;
                    product.stock_document = order.StockDocument;
                    product.stock_read = 0;
                    product.warehouse_destination = order.Warehouse;
                    product.warehouse_origin = null;
                    product.pickentry = 0;
                    product.swap = 0;
                    product.linenum = 0;
                    product.reference_number = -1;
                    document.product = product;

                    data.Add(document);
                }
            }

            return data;
        }

        /// <summary>
        /// Delegates to storage the choice of rows whose read quantity differs from the document
        /// quantity.
        /// </summary>
        public List<Product> GetProductsWithDifference(String doc_number, String type)
        {
            return this.Storage.ProductsWithDifference(doc_number, type);
        }

        /// <summary>
        /// Returns the cached rows of a document when storage has any; otherwise free-form types
        /// (entrada, salida, _transferencia_) start empty, and all other types are downloaded,
        /// stored and read back.
        /// </summary>
        public List<Product> GetProducts(String doc_number, String type)
        {
            if (this.Storage.ExistProducts(doc_number,type))
            {
                return this.Storage.Products(doc_number, type);
            }

            // These types have no server detail, so their rows are only created locally through
            // AddProduct and the Assign methods.
            if(type == "entrada" || type == "salida" || type == "_transferencia_")
            {
                return new List<Product>();
            }

            var remoteProducts = new List<RemoteProduct>();
            var pickingProducts = new List<RemotePickingProduct>();
            // The detail request uses the current stored document, not doc_number, so callers must
            // pass the current document's number and type or the final read will not find the rows
            // just stored.
            var document = this.Storage.Document();
            var remoteJson = this.Request(Service.EndPoint + "/documents/getdetail?DocEntry=" + document.doc_entry + "&Type=" + document.type, "GET", null);

            var products = new List<Product>();
            int linenum = 0;
            // Two response shapes exist: order-like documents return plain lines, while picking
            // and transferencia return lines already split by bin and batch or serial.
            if(document.type == "recepcion" || document.type == "reservacion" || document.type == "despacho" || document.type == "picking_ot")
            {
                var response = this.DeserializeResponse<List<RemoteProduct>>(remoteJson);
                remoteProducts = response.DataResponse;
                // An empty detail returns before anything is stored, so the next call asks the
                // server again.
                if(remoteProducts.Count == 0)
                {
                    return products;
                }

                foreach (RemoteProduct remoteProduct in remoteProducts)
                {
                    Product product = new Product();
                    product.itemcode = remoteProduct.ItemCode;
                    // Single quotes, commas and double quotes are removed from names.
                    product.name = Regex.Replace(remoteProduct.Name, "[',\"]", "");
                    product.sku = remoteProduct.Sku;
                    product.stock_document = Convert.ToInt32(remoteProduct.StockDocument);
                    product.manage_batch = remoteProduct.ManageBatch == "Y" ? 1 : 0;
                    product.manage_serie = remoteProduct.ManageSerie == "Y" ? 1 : 0;
                    product.warehouse_destination = remoteProduct.Warehouse;
                    product.warehouse_origin = remoteProduct.FromWarehouse;
                    product.location = null;
                    product.location_quantity = 0;
                    product.location_type = document.type == "transferencia" ? "FROM" : "TO";
                    product.batch_serie_number = null;
                    product.batch_serie_quantity = 0;
                    product.batch_serie_expiration = null;
                    // Server line numbers are kept so SendDocument can key rows as
                    // itemcode::linenum and post quantities against the right document line.
                    product.linenum = remoteProduct.LineNum;
                    product.reference_number = 0;
                    product.document_number = document.doc_entry.ToString();
                    product.document_type = document.type;
                    product.stock_read = 0;
                    product.id = Guid.NewGuid().ToString();
                    product.pickentry = 0;
                    product.barcodes = remoteProduct.Barcodes;
                    // Line totals are normalised to two decimals with a dot separator.
                    product.line_total = FormatearDecimal(remoteProduct.LineTotal);

                    products.Add(product);
                }
            }
            else if(document.type == "picking" || document.type == "transferencia")
            {
                var response = this.DeserializeResponse<List<RemotePickingProduct>>(remoteJson);
                pickingProducts = response.DataResponse;
                if(pickingProducts.Count == 0)
                {
                    return products;
                }

                // Picking lines arrive already split by bin and batch, so each row carries
                // location, batch and their quantities from the server.
                foreach (RemotePickingProduct remoteProduct in pickingProducts)
                {
                    Product product = new Product();
                    product.itemcode = remoteProduct.ItemCode;
                    product.name = Regex.Replace(remoteProduct.Name, "[',\"]", "");
                    product.sku = remoteProduct.Sku;
                    product.barcodes = remoteProduct.Barcodes;
                    product.stock_document = Convert.ToInt32(remoteProduct.StockDocument);
                    product.manage_batch = remoteProduct.ManageBatch == "Y" ? 1 : 0;
                    product.manage_serie = remoteProduct.ManageSerie == "Y" ? 1 : 0;
                    // The source document entry of each pick line is kept in reference_number;
                    // SendPicking sends it back as DocEntry.
                    product.reference_number = remoteProduct.DocEntry;
                    product.warehouse_destination = remoteProduct.Warehouse;
                    product.location = remoteProduct.Location;
                    // '-' marks a missing quantity and becomes 0; any other text must parse as an
                    // integer or Convert.ToInt32 throws FormatException.
                    product.location_quantity = remoteProduct.LocationQuantity == "-" ? 0 : Convert.ToInt32(remoteProduct.LocationQuantity);
                    product.batch_serie_number = remoteProduct.BatchSerieNumber;
                    product.batch_serie_quantity = remoteProduct.BatchSerieQuantity == "-" ? 0: Convert.ToInt32(remoteProduct.BatchSerieQuantity);
                    product.batch_serie_expiration = remoteProduct.BatchSerieExpiration;
                    // This branch only runs for picking and transferencia, so lines are numbered
                    // by the local counter: three lines get linenum 0, 1 and 2.
                    if(document.type == "picking" || document.type == "transferencia")
                    {
                        product.linenum = linenum;
                    }
                    else
                    {
                        product.linenum = remoteProduct.LineNum;
                    }
                    product.document_number = document.doc_entry.ToString();
                    product.document_type = document.type;
                    product.stock_read = 0;
                    product.id = Guid.NewGuid().ToString();
                    product.warehouse_origin = "-";
                    // Transfer lines start at their source warehouse and are FROM rows; pick lines
                    // are TO rows with origin '-'.
                    if(document.type == "transferencia")
                    {
                        product.warehouse_origin = remoteProduct.FromWarehouse;
                        product.location_type = "FROM";
                    }
                    else
                    {
                        product.warehouse_origin = "-";
                        product.location_type = "TO";
                    }
                    // PickEntry identifies the pick line; SendPicking and SendPickingStockTransfer
                    // group rows by it.
                    product.pickentry = remoteProduct.PickEntry;
                    product.swap = 0;

                    linenum += 1;

                    // Pick lines carry no price, so the total is set to '0.00'.
                    product.line_total = FormatearDecimal("0");

                    products.Add(product);
                }
            }

            // Every built row is stored before the document is saved as current, so the cache
            // check at the top finds them on the next call.
            foreach (Product product in products)
            {
                this.Storage.AddProduct(product);
            }

            this.Storage.SetDocument(document);

            // Reading back from storage returns the stored form of the rows rather than the
            // objects built above.
            return this.Storage.Products(doc_number, type);
        }

        /// <summary>
        /// Looks the item up by its code first and by its GTIN only when the first lookup finds
        /// nothing, returning null when both fail. The result is a Product not tied to any
        /// document, built from the first item, with zero quantities and null document fields.
        /// </summary>
        public Product GetProductInSap(String code, String gtin, String location)
        {
            List<InventoryItem> items = this.GetItemFromSap(code, location);

            if(items == null)
            {
                items = this.GetItemFromSap(gtin, location);
            }

            if(items == null)
            {
                return null;
            }

            Product product = new Product {
                    itemcode = items[0].itemcode,
                    sku = items[0].sku,
                    name = items[0].name,
                    document_number = null,
                    document_type = null,
                    warehouse_origin = null,
                    manage_batch = items[0].manage_batch,
                    manage_serie = items[0].manage_serie,
                    location = null,
                    warehouse_destination = null,
                    reference_number = 0,
                    stock_document = 0,
                    stock_read = 0,
                    linenum = 0,
                    batch_serie_expiration = null,
                    batch_serie_quantity = 0,
                    batch_serie_number = null,
                    id = null,
                    location_quantity = 0,
                    location_type = null,
                    pickentry = 0,
                    swap = 0,
                    barcodes = items[0].barcodes,
                    line_total = FormatearDecimal("0"),
                };
                
            return product;
        }

        /// <summary>
        /// Asks the server for one item, optionally limited to a bin; returns null when the server
        /// has no item, otherwise a list with that single item.
        /// </summary>
        public List<InventoryItem> GetItemFromSap(String ItemCode, String Location)
        {
            // Values are appended to the query string as given, without URL escaping.
            String query = "Code="+ItemCode;
            RemoteItem remoteProduct = null;

            if (!String.IsNullOrEmpty(Location))
            {
                query = query + "&Location=" + Location;
            }

            var remoteJson = this.Request(Service.EndPoint + "/stock/getitem?" + query, "GET", null);
            var response = this.DeserializeResponse<RemoteItem>(remoteJson);
            remoteProduct = response.DataResponse;

            if(remoteProduct == null)
            {
                return null;
            }

            List<InventoryItem> data = new List<InventoryItem>();
            
            InventoryItem product = new InventoryItem();
            product.itemcode = remoteProduct.ItemCode;
            product.name = Regex.Replace(remoteProduct.Name, "'", "");
            product.sku = remoteProduct.Sku;
            product.warehouse = remoteProduct.Warehouse;
            product.stock = remoteProduct.Stock;
            product.manage_batch = remoteProduct.ManageBatch == "Y" ? 1 : 0;
            product.manage_serie = remoteProduct.ManageSerie == "Y" ? 1 : 0;
            // Locations are left null; GetLocationsByWarehouse is the separate way to obtain bins.
            product.locations = null;
            product.barcodes = remoteProduct.Barcodes;
            data.Add(product);

            return data;
        }

        /// <summary>
        /// The storage call takes the quantity before the id, the reverse of this method's
        /// parameters.
        /// </summary>
        public Boolean UpdateStock(String id, int quantity)
        {
            return this.Storage.UpdateStock(quantity, id);
        }

        /// <summary>
        /// Normalises a date string to year-month-day using its first ten characters; shorter input
        /// throws ArgumentOutOfRangeException from Substring. A yyyy/MM/dd value has its first dash
        /// after index 2 and is returned with dashes; a dd/MM/yyyy value has it at index 2, so its
        /// three parts are reversed into yyyy-MM-dd.
        /// </summary>
        public String FormatDateString(String Date)
        {
            Date = Date.Substring(0, 10);
            Date = Date.Replace("/", "-");
            if (Date.IndexOf("-") > 2)
            {
                return Date;
            }
            return string.Join("-", Date.Split('-').Reverse().ToArray());
        }

        /// <summary>
        /// Closes a pick list on the server and asks it to create the target documents. Rows are
        /// grouped by pickentry: each group sums stock_read, collects quantities per batch or
        /// serial number and per bin and batch; only groups with read stock above zero are sent.
        /// The local document is cleaned only after a successful response.
        /// </summary>
        public String SendPicking(DocumentItem document, String target)
        {
            
            try
            {
                
                var parameters = new DocumentCreationParams();
                parameters.AbsEntry = document.doc_entry;
                parameters.Target = target;
                parameters.PickingDetail = new List<PickingDocDetails>();
                // Rows come from storage, including every bin and batch split made while picking.
                var products = this.Storage.Products(document.doc_entry.ToString(), document.type);

                var productsDictionary = new Dictionary<String, Product>();
                var batchSerieNumbersDictionary = new Dictionary<String, Dictionary<String, BatchSerieNumber>>();
                var productLocationDictionary = new Dictionary<String, Dictionary<String, ProductPosition>>();
                foreach (Product product in products)
                {
                    // The first row seen for a pickentry provides item, warehouse and flag data;
                    // later rows only add quantities.
                    if(!productsDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        productsDictionary[product.pickentry.ToString()] = new Product
                                         {
                                             itemcode = product.itemcode,
                                             stock_read = 0,
                                             stock_document = product.stock_document,
                                             manage_batch = product.manage_batch,
                                             manage_serie = product.manage_serie,
                                             reference_number = product.reference_number,
                                             warehouse_destination = product.warehouse_destination,
                                             batch_serie_quantity = 0,
                                             linenum = 0,
                                             pickentry = product.pickentry,
                                             location_quantity = 0,
                                             swap = product.swap
                                         };
                    }

                    if(!batchSerieNumbersDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        batchSerieNumbersDictionary[product.pickentry.ToString()] = new Dictionary<String, BatchSerieNumber>();
                    }

                    if(!productLocationDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        productLocationDictionary[product.pickentry.ToString()] = new Dictionary<String, ProductPosition>();
                    }

                        // The summed read quantity becomes the line quantity: two rows for
                        // pickentry 7 with stock_read 3 and 2 give Quantity 5.
                        productsDictionary[product.pickentry.ToString()].stock_read += product.stock_read;

                        // batch_serie_number is used as a dictionary key; a null value makes
                        // ContainsKey throw ArgumentNullException, which the generic catch below
                        // receives.
                        if (!batchSerieNumbersDictionary[product.pickentry.ToString()].ContainsKey(product.batch_serie_number))
                        {
                            batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number] = new BatchSerieNumber
                            {
                                expiration = product.batch_serie_expiration,
                                number = product.batch_serie_number,
                                quantity = 0
                            };
                        }

                        // Batch quantity source: for non-picking documents a real bin wins
                        // (location_quantity), then a real batch number (batch_serie_quantity);
                        // picking documents, and anything else, use stock_read. A picking row in
                        // bin A1 with batch L5 and stock_read 4 adds 4 to L5.
                        if (!String.IsNullOrEmpty(product.location) && product.location != "-" && document.type != "picking")
                        {
                            batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.location_quantity;
                        }
                        else if (!String.IsNullOrEmpty(product.batch_serie_number) && product.batch_serie_number != "-" && document.type != "picking")
                        {
                            batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.batch_serie_quantity;
                        }
                        else
                        {
                            batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.stock_read;
                        }

                        if (!productLocationDictionary.ContainsKey(product.pickentry.ToString()))
                        {
                            productLocationDictionary[product.pickentry.ToString()] = new Dictionary<String, ProductPosition>();
                        }

                        // The bin key joins location and batch with '__'. A null location
                        // concatenates as empty text, so a row without a bin is keyed like '__L5'
                        // and still sent, with a null code.
                        if (!productLocationDictionary[product.pickentry.ToString()].ContainsKey(product.location + "__" + product.batch_serie_number))
                        {
                            productLocationDictionary[product.pickentry.ToString()][product.location + "__" + product.batch_serie_number] = new ProductPosition
                            {
                                code = product.location,
                                quantity = 0,
                                batch_serie = product.batch_serie_number
                            };
                        }

                        productLocationDictionary[product.pickentry.ToString()][product.location + "__" + product.batch_serie_number].quantity += product.stock_read;
                }

                foreach (String key in productsDictionary.Keys)
                {
                    var product = productsDictionary[key];
                    var batchSerieNumbers = batchSerieNumbersDictionary[key];

                    // Groups with nothing read are left out, so lines that were not picked are not
                    // sent.
                    if(product.stock_read > 0)
                    {
                        var detail = new PickingDocDetails();
                        detail.DocEntry = product.reference_number;
                        detail.PickEntry = product.pickentry;
                        detail.ItemCode = product.itemcode;
                        detail.Quantity = product.stock_read;

                        // Batch-managed items send every collected batch; an expiration that is
                        // empty or '-' is omitted, otherwise a noon time is appended to form a
                        // date-time.
                        if (product.manage_batch == 1)
                        {
                            detail.BatchNumbers = new List<RemoteBatchNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                var remoteBatchNumber = new RemoteBatchNumber
                                {
                                    Number = batchSerieNumbers[batchSerieKey].number,
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity
                                };

                                if(!String.IsNullOrEmpty(batchSerieNumbers[batchSerieKey].expiration) && batchSerieNumbers[batchSerieKey].expiration != "-")
                                {
                                    // An expiration yyyy-MM-dd becomes yyyy-MM-ddT12:00:00.
                                    remoteBatchNumber.ExpirationDate = batchSerieNumbers[batchSerieKey].expiration + "T12:00:00";
                                }

                                detail.BatchNumbers.Add(remoteBatchNumber);
                            }
                        }

                        if (product.manage_serie == 1)
                        {
                            detail.SerieNumbers = new List<RemoteSerieNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                detail.SerieNumbers.Add(new RemoteSerieNumber
                                {
                                    Number = batchSerieNumbers[batchSerieKey].number,
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity
                                });
                            }
                        }

                        if (productLocationDictionary.ContainsKey(product.pickentry.ToString()))
                        {
                            detail.Locations = new List<RemoteLocation>();
                            foreach (String locationKey in productLocationDictionary[product.pickentry.ToString()].Keys)
                            {
                                var location = productLocationDictionary[product.pickentry.ToString()][locationKey];
                                detail.Locations.Add(new RemoteLocation
                                {
                                    Code = location.code,
                                    Quantity = location.quantity,
                                    BatchOrSerie = location.batch_serie
                                });
                            }
                        }
                        

                        parameters.PickingDetail.Add(detail);
                    }
                }

                // The response is parsed but its content is not used; a body that is not valid
                // JSON makes DeserializeResponse throw before CleanDocument runs.
                var creationJson = this.Request(Service.EndPoint + "/sales/closepickingandcreatedocuments", "POST", JsonConvert.SerializeObject(parameters));
                this.DeserializeResponse<object>(creationJson);
                // Cleaning comes after the post, so the local rows survive a failed server call
                // and the user can retry.
                this.Storage.CleanDocument();
                return "OK";
            }
            catch (WMSConnectionException)
            {
                // Connection errors pass through unchanged so callers can tell network problems
                // from server rejections.
                throw;
            }
            catch (Exception e)
            {
                // Other exceptions are expected to hold the server's JSON envelope in their
                // message; it is parsed and its MessageResponse becomes the text of a new
                // Exception. A message that is not valid JSON makes DeserializeResponse throw its
                // own exception instead.
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
			
        }   

        /// <summary>
        /// Closes a transfer pick list and asks the server to create the stock transfer, returning
        /// the document number from the response. Grouping is by pickentry as in SendPicking, but
        /// only FROM rows add to quantity and batch totals, while FROM and TO rows that have a bin
        /// both feed the bin lists, kept apart by direction.
        /// </summary>
        public String SendPickingStockTransfer(DocumentItem document)
        {
            try
            {
                
                var parameters = new DocumentCreationParams();
                parameters.AbsEntry = document.doc_entry;
                parameters.PickingDetail = new List<PickingDocDetails>();
                var products = this.Storage.Products(document.doc_entry.ToString(), document.type);

                var productsDictionary = new Dictionary<String, Product>();
                var batchSerieNumbersDictionary = new Dictionary<String, Dictionary<String, BatchSerieNumber>>();
                var productLocationDictionary = new Dictionary<String, Dictionary<String, ProductPosition>>();
                foreach (Product product in products)
                {
                    if(!productsDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        // Unlike SendPicking, the group keeps the row's linenum, origin warehouse
                        // and a '0.00' total, because the transfer line needs both warehouses.
                        productsDictionary[product.pickentry.ToString()] = new Product
                                         {
                                             itemcode = product.itemcode,
                                             stock_read = 0,
                                             stock_document = product.stock_document,
                                             manage_batch = product.manage_batch,
                                             manage_serie = product.manage_serie,
                                             reference_number = product.reference_number,
                                             warehouse_origin = product.warehouse_origin,
                                             warehouse_destination = product.warehouse_destination,
                                             batch_serie_quantity = 0,
                                             linenum = product.linenum,
                                             pickentry = product.pickentry,
                                             location_quantity = 0,
                                             swap = product.swap,
                                             line_total = FormatearDecimal("0")
                                         };
                    }

                    if(!batchSerieNumbersDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        batchSerieNumbersDictionary[product.pickentry.ToString()] = new Dictionary<String, BatchSerieNumber>();
                    }

                    if(!productLocationDictionary.ContainsKey(product.pickentry.ToString()))
                    {
                        productLocationDictionary[product.pickentry.ToString()] = new Dictionary<String, ProductPosition>();
                    }

                    // Only source rows count, so a move is not doubled by the matching TO rows
                    // that AssignProductBatchSeries and UpdateSameProductDestination create.
                    if(product.location_type == "FROM")
                    {
                        productsDictionary[product.pickentry.ToString()].stock_read += product.stock_read;

                        // Rows without a batch number are skipped for batch totals, which also
                        // keeps null keys out of the batch dictionary.
                        if (!String.IsNullOrEmpty(product.batch_serie_number))
                        {
                            if (!batchSerieNumbersDictionary[product.pickentry.ToString()].ContainsKey(product.batch_serie_number))
                            {
                                batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number] = new BatchSerieNumber
                                {
                                    expiration = product.batch_serie_expiration,
                                    number = product.batch_serie_number,
                                    quantity = 0
                                };
                            }
                        }

                        if (!String.IsNullOrEmpty(product.batch_serie_number))
                        {
                            if (batchSerieNumbersDictionary[product.pickentry.ToString()].ContainsKey(product.batch_serie_number))
                            {
                                // Per-batch quantity: location_quantity for a row with a real bin,
                                // otherwise batch_serie_quantity for a real batch number,
                                // otherwise stock_read. A row with location '-' and batch L5
                                // holding 6 adds 6.
                                if (!String.IsNullOrEmpty(product.location) && product.location != "-")
                                {
                                    batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.location_quantity;
                                }
                                else if (!String.IsNullOrEmpty(product.batch_serie_number) && product.batch_serie_number != "-")
                                {
                                    batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.batch_serie_quantity;
                                }
                                else
                                {
                                    batchSerieNumbersDictionary[product.pickentry.ToString()][product.batch_serie_number].quantity += product.stock_read;
                                }
                            }
                        }
                    }

                    if(!String.IsNullOrEmpty(product.location))
                    {
                        // The bin key is location + '___' + direction + '__' + batch, with an
                        // empty direction read as TO. Bin A1, FROM, batch L5 gives
                        // 'A1___FROM__L5', which lets the later Contains filters tell source bins
                        // from destination bins.
                        if(!productLocationDictionary[product.pickentry.ToString()].ContainsKey(product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number))
                        {
                            productLocationDictionary[product.pickentry.ToString()][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number] = new ProductPosition
                            {
                                code = product.location,
                                quantity = 0,
                                type = product.location_type,
                                batch_serie = product.batch_serie_number
                            };
                        }
                    }


                        if (!String.IsNullOrEmpty(product.location))
                        {
                            // Bin totals add stock_read here, whereas SendDocument adds
                            // location_quantity.
                            productLocationDictionary[product.pickentry.ToString()][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number].quantity += product.stock_read;
                        }
                 
                }

                foreach (String key in productsDictionary.Keys)
                {
                    var product = productsDictionary[key];
                    var batchSerieNumbers = batchSerieNumbersDictionary[key];
                    var locations = productLocationDictionary.ContainsKey(key) ? productLocationDictionary[key] : null;

                    if (product.stock_read > 0)
                    {
                        var detail = new PickingDocDetails();
                        detail.DocEntry = product.reference_number;
                        detail.PickEntry = product.pickentry;
                        // The transfer line takes its line number and both warehouses from the
                        // first row of the group.
                        detail.LineNum = product.linenum;
                        detail.ItemCode = product.itemcode;
                        detail.Quantity = product.stock_read;
                        detail.FromWarehouse = product.warehouse_origin;
                        detail.ToWarehouse = product.warehouse_destination;

                        if(locations != null) {
                            detail.Locations = new List<RemoteLocation>();
                            detail.FromLocations = new List<RemoteLocation>();
                            // Destination bins are the keys containing '__TO__': 'B2___TO__L5'
                            // holds that text after its first underscore. Source bins are selected
                            // the same way with '__FROM__'.
                            foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__TO__")).ToList())
                            {
                                var location = locations[locationKey];
                                detail.Locations.Add(new RemoteLocation
                                {
                                    Code = location.code,
                                    Quantity = location.quantity,
                                    BatchOrSerie = location.batch_serie
                                });
                            } 

                            foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__FROM__")).ToList())
                            {
                                var location = locations[locationKey];
                                detail.FromLocations.Add(new RemoteLocation
                                {
                                    Code = location.code,
                                    Quantity = location.quantity,
                                    BatchOrSerie = location.batch_serie
                                });
                            }
                        }

                        // Batch and serial lists contain only entries made by FROM rows, as only
                        // those add batch entries above.
                        if (product.manage_batch == 1 && batchSerieNumbers != null)
                        {
                            detail.BatchNumbers = new List<RemoteBatchNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                var remoteBatchNumber = new RemoteBatchNumber
                                {
                                    Number = batchSerieNumbers[batchSerieKey].number,
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity
                                };

                                if(!String.IsNullOrEmpty(batchSerieNumbers[batchSerieKey].expiration) && batchSerieNumbers[batchSerieKey].expiration != "-")
                                {
                                    remoteBatchNumber.ExpirationDate = batchSerieNumbers[batchSerieKey].expiration + "T12:00:00";
                                }

                                detail.BatchNumbers.Add(remoteBatchNumber);
                            }
                        }

                        if (product.manage_serie == 1 && batchSerieNumbers != null)
                        {
                            detail.SerieNumbers = new List<RemoteSerieNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                detail.SerieNumbers.Add(new RemoteSerieNumber
                                {
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity,
                                    Number = batchSerieNumbers[batchSerieKey].number
                                });
                            }
                        }

                        parameters.PickingDetail.Add(detail);
                    }
                }

                var creationJson = this.Request(Service.EndPoint + "/stock/closepickingandcreatestocktransfer", "POST", JsonConvert.SerializeObject(parameters));
                var response = this.DeserializeResponse<object>(creationJson);
                this.Storage.CleanDocument();
                // DocNumResponse from the server's envelope is returned as the number of the
                // created transfer.
                return response.DocNumResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
        }

        /// <summary>
        /// Posts the counted quantities of the current inventory count document and then clears its
        /// local count rows. Each count row becomes one detail with a single bin entry, plus one
        /// batch or one serial built from the row's batchs field.
        /// </summary>
        public String SendInventoryCount()
        {
            try
            {
                var document = this.CurrentDocument();
                var products = this.Storage.InventoryCountOpen(document.doc_entry.ToString());
                var parameters = new DocumentCreationParams();
                parameters.Header = new DocHeader();
                parameters.Header.DocEntry = document.doc_entry;
                parameters.Header.DocNum = document.doc_num;
                parameters.DocDetail = new List<DocDetails>();

                foreach (InventoryCountItem product in products)
                {
                    // A row without a warehouse takes it from its bin code up to the first '-':
                    // bin '02-A-01' gives warehouse '02'.
                    var detail = new DocDetails
                    {
                        ItemCode = product.itemcode,
                        Quantity = product.quantity,
                        Warehouse = String.IsNullOrEmpty(product.warehouse) && !String.IsNullOrEmpty(product.location) ? product.location.Split('-').First() : product.warehouse,
                        Locations = new List<RemoteLocation>() { new RemoteLocation { BatchOrSerie = product.batchs, Code = product.location, Quantity = product.quantity } }
                    };

                    if(product.manage_batch == 1)
                    {
                        detail.BatchNumbers = new List<RemoteBatchNumber>() { 
                            new RemoteBatchNumber 
                            { 
                                // Count rows hold no expiration here, so today's date at noon is
                                // sent with each counted batch.
                                Number = product.batchs, 
                                Quantity = product.quantity, 
                                ExpirationDate = DateTime.Now.ToString("yyyy-MM-dd") + "T12:00:00" 
                            }
                        };
                    }
                    else if(product.manage_serie == 1)
                    {
                        // A row is sent as batch or serial, never both; batch wins when both flags
                        // are set, and serials carry the current time as their date.
                        detail.SerieNumbers = new List<RemoteSerieNumber>() { 
                            new RemoteSerieNumber 
                            { 
                                Number = product.batchs, 
                                Quantity = product.quantity, 
                                ExpirationDate = DateTime.Now 
                            }
                        };
                    }

                    parameters.DocDetail.Add(detail);
                }

                var creationJson = this.Request(Service.EndPoint + "/stock/updateinventorycount", "POST", JsonConvert.SerializeObject(parameters));
                this.DeserializeResponse<object>(creationJson);
                // Only this document's count rows are cleaned; the current document itself is
                // kept, unlike in the other Send methods.
                this.Storage.CleanInventoryCount(document.doc_entry.ToString());
                return "OK";
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
        }

        /// <summary>
        /// Posts a production receipt. Rows whose itemcode equals the document's give the receipt
        /// quantity, batches and bins; every other row is sent as an additional material grouped by
        /// item code. The server's document number is returned, and the local document is cleaned
        /// on success.
        /// </summary>
        public String SendProduction(DocumentItem document)
        {
            try
            {
                var products = this.Storage.Products(document.doc_entry.ToString(), document.type);
                // At least one row for the produced item must exist, since items[0] is read next;
                // an empty list throws ArgumentOutOfRangeException, which reaches the generic
                // catch.
                var items = products.Where(p => p.itemcode == document.itemcode).ToList();
                var parameters = new DocumentCreationParams();
                parameters.ProductionDocEntry = document.doc_entry; 
                // The receipt quantity comes from the first matching row's stock_read alone.
                parameters.ReceiptQuantity = items[0].stock_read;
                

                var batchSerieNumbersDictionary = new Dictionary<String, BatchSerieNumber>();
                var productPositionDictionary = new Dictionary<String, ProductPosition>();
                foreach (Product product in items)
                {
                    if (product.manage_batch == 1 || product.manage_serie == 1)
                    {
                        if (!batchSerieNumbersDictionary.ContainsKey(product.batch_serie_number))
                        {
                            batchSerieNumbersDictionary[product.batch_serie_number] = new BatchSerieNumber
                            {
                                number = product.batch_serie_number,
                                quantity = 0,
                                expiration = product.batch_serie_expiration
                            };
                        }

                        // Batch quantity uses location_quantity for a row with a real bin,
                        // otherwise batch_serie_quantity. Rows (A1, L5, 4) and (A2, L5, 6) give
                        // batch L5 a quantity of 10.
                        batchSerieNumbersDictionary[product.batch_serie_number].quantity += (!String.IsNullOrEmpty(product.location) && product.location != "-" ? product.location_quantity : product.batch_serie_quantity);
                    }

                    if(!String.IsNullOrEmpty(product.location))
                    {
                        if (!productPositionDictionary.ContainsKey(product.location + "__" + product.batch_serie_number))
                        {
                            productPositionDictionary[product.location + "__" + product.batch_serie_number] = new ProductPosition
                            {
                                batch_serie = product.batch_serie_number,
                                code = product.location,
                                quantity = 0
                            };
                        }

                        // Bin totals are keyed by bin and batch, such as 'A1__L5', and add
                        // location_quantity.
                        productPositionDictionary[product.location + "__" + product.batch_serie_number].quantity += product.location_quantity;
                    }
                }

                if (batchSerieNumbersDictionary.Count > 0)
                {
                    // The produced item's flags decide the list: a batch-managed item sends
                    // BatchNumbers, any other item with collected numbers sends SerieNumbers.
                    if (items[0].manage_batch == 1)
                    {
                        parameters.BatchNumbers = new List<RemoteBatchNumber>();
                        foreach (BatchSerieNumber batchSerieNumber in batchSerieNumbersDictionary.Values)
                        {
                            // Each batch is sent with its expiration followed by a noon time.
                            parameters.BatchNumbers.Add(new RemoteBatchNumber
                            {
                                Quantity = batchSerieNumber.quantity,
                                Number = batchSerieNumber.number,
                                ExpirationDate = batchSerieNumber.expiration + "T12:00:00"
                            });
                        }
                    }
                    else
                    {
                        parameters.SerieNumbers = new List<RemoteSerieNumber>();
                        foreach (BatchSerieNumber batchSerieNumber in batchSerieNumbersDictionary.Values)
                        {
                            parameters.SerieNumbers.Add(new RemoteSerieNumber
                            {
                                Quantity = batchSerieNumber.quantity,
                                Number = batchSerieNumber.number
                            });
                        }
                    }
                }

                if (productPositionDictionary.Count > 0)
                {
                    parameters.Locations = new List<RemoteLocation>();
                    foreach (ProductPosition productLocation in productPositionDictionary.Values)
                    {
                        parameters.Locations.Add(new RemoteLocation
                        {
                            Code = productLocation.code,
                            Quantity = productLocation.quantity,
                            BatchOrSerie = productLocation.batch_serie
                        });
                    }
                }

                batchSerieNumbersDictionary.Clear();
                productPositionDictionary.Clear();

                // Additionals
                items = products.Where(p => p.itemcode != document.itemcode).ToList();
                // Every row for any other item is treated as an additional material.
                if (items.Count > 0)
                {
                    parameters.Additionals = new List<Material>();
                    var productsDictionary = new Dictionary<String, Product>();
                    var additionalBatchSerieNumbersDictionary = new Dictionary<String, Dictionary<String, BatchSerieNumber>>();
                    var additionalProductPositionDictionary = new Dictionary<String, Dictionary<String, ProductPosition>>();
                    foreach (Product product in items)
                    {
                        if (!productsDictionary.ContainsKey(product.itemcode))
                        {
                            // Materials carry linenum -1, and the first row of each item provides
                            // warehouse, reference and flags.
                            productsDictionary[product.itemcode] = new Product
                                             {
                                                 itemcode = product.itemcode,
                                                 stock_read = 0,
                                                 manage_batch = product.manage_batch,
                                                 manage_serie = product.manage_serie,
                                                 reference_number = product.reference_number,
                                                 warehouse_destination = product.warehouse_destination,
                                                 batch_serie_quantity = 0,
                                                 linenum = -1,
                                                 location_quantity = 0,
                                                 swap = product.swap
                                             };
                        }

                        if (!additionalBatchSerieNumbersDictionary.ContainsKey(product.itemcode))
                        {
                            additionalBatchSerieNumbersDictionary[product.itemcode] = new Dictionary<String, BatchSerieNumber>();
                        }

                        if (!additionalProductPositionDictionary.ContainsKey(product.itemcode))
                        {
                            additionalProductPositionDictionary[product.itemcode] = new Dictionary<String, ProductPosition>();
                        }

                        // Material quantity follows the same priority as GetQuantity: bin
                        // quantity, then batch quantity, then read stock; a row with all three at
                        // zero adds nothing.
                        if(product.location_quantity > 0)
                        {
                            productsDictionary[product.itemcode].stock_read += product.location_quantity;
                        }
                        else if(product.batch_serie_quantity > 0)
                        {
                            productsDictionary[product.itemcode].stock_read += product.batch_serie_quantity;
                        }
                        else if(product.stock_read > 0)
                        {
                            productsDictionary[product.itemcode].stock_read += product.stock_read;
                        }

                        if (!additionalBatchSerieNumbersDictionary[product.itemcode].ContainsKey(product.batch_serie_number))
                        {
                            additionalBatchSerieNumbersDictionary[product.itemcode][product.batch_serie_number] = new BatchSerieNumber
                            {
                                expiration = product.batch_serie_expiration,
                                number = product.batch_serie_number,
                                quantity = 0
                            };
                        }

                        // Per-batch material quantity: location_quantity for a real bin, then
                        // batch_serie_quantity for a real batch number, otherwise stock_read.
                        if (!String.IsNullOrEmpty(product.location) && product.location != "-" && document.type != "picking")
                        {
                            additionalBatchSerieNumbersDictionary[product.itemcode][product.batch_serie_number].quantity += product.location_quantity;
                        }
                        else if (!String.IsNullOrEmpty(product.batch_serie_number) && product.batch_serie_number != "-" && document.type != "picking")
                        {
                            additionalBatchSerieNumbersDictionary[product.itemcode][product.batch_serie_number].quantity += product.batch_serie_quantity;
                        }
                        else
                        {
                            additionalBatchSerieNumbersDictionary[product.itemcode][product.batch_serie_number].quantity += product.stock_read;
                        }

                        // Bin keys include the direction, and only '__TO__' keys are sent as
                        // material bins, so FROM rows contribute no bins.
                        if (!additionalProductPositionDictionary[product.itemcode].ContainsKey(product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number))
                        {
                            additionalProductPositionDictionary[product.itemcode][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number] = new ProductPosition
                            {
                                code = product.location,
                                quantity = 0,
                                type = product.location_type,
                                batch_serie = product.batch_serie_number
                            };
                        }

                        additionalProductPositionDictionary[product.itemcode][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number].quantity += product.location_quantity;
                    }

                    foreach (String key in productsDictionary.Keys)
                    {
                        var product = productsDictionary[key];
                        var batchSerieNumbers = additionalBatchSerieNumbersDictionary[key];
                        var locations = additionalProductPositionDictionary[key];

                        if (product.stock_read > 0)
                        {
                            var material = new Material();
                            material.ItemCode = product.itemcode;
                            material.Quantity = product.stock_read;
                            material.Warehouse = product.warehouse_destination;
                            material.LineNum = product.linenum;
                            material.Locations = new List<RemoteLocation>();
                            foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__TO__")).ToList())
                            {
                                var location = locations[locationKey];
                                material.Locations.Add(new RemoteLocation
                                {
                                    Code = location.code,
                                    Quantity = location.quantity,
                                    BatchOrSerie = location.batch_serie
                                });
                            }

                            if (product.manage_batch == 1)
                            {
                                material.Batches = new List<RemoteBatchNumber>();
                                foreach (String batchSerieKey in batchSerieNumbers.Keys)
                                {
                                    var remoteBatchNumber = new RemoteBatchNumber
                                    {
                                        Number = batchSerieNumbers[batchSerieKey].number,
                                        Quantity = batchSerieNumbers[batchSerieKey].quantity
                                    };

                                    if(!String.IsNullOrEmpty(batchSerieNumbers[batchSerieKey].expiration) && batchSerieNumbers[batchSerieKey].expiration != "-")
                                    {
                                        remoteBatchNumber.ExpirationDate = batchSerieNumbers[batchSerieKey].expiration + "T12:00:00";
                                    }

                                    material.Batches.Add(remoteBatchNumber);
                                }
                            }

                            if (product.manage_serie == 1)
                            {
                                material.Series = new List<RemoteSerieNumber>();
                                foreach(String batchSerieKey in batchSerieNumbers.Keys)
                                {
                                    material.Series.Add(new RemoteSerieNumber
                                    {
                                        Number = batchSerieNumbers[batchSerieKey].number,
                                        Quantity = batchSerieNumbers[batchSerieKey].quantity
                                    });
                                }
                            }

                            parameters.Additionals.Add(material);
                        }
                    }
                }

                // Any exception before this post leaves the local document untouched.
                var creationJson = this.Request(Service.EndPoint + "/production/createproductionreceipt", "POST", JsonConvert.SerializeObject(parameters));
                var response = this.DeserializeResponse<object>(creationJson);
                this.Storage.CleanDocument();
                return response.DocNumResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                var message = response.MessageResponse;
                
                // Server messages may carry trailing diagnostic text starting with 'at
                // WmsLite.WmsLib'; everything from there on is cut. 'No stock at
                // WmsLite.WmsLib.Check()' becomes 'No stock '.
                if(message.ToLower().Contains("at wmslite.wmslib"))
                {
                    message = message.Substring(0, message.ToLower().IndexOf("at wmslite.wmslib"));
                }
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Picks the most specific quantity a row holds: bin split first, then batch or serial
        /// split, then the plain read. Location 0, batch 3, read 5 returns 3; location 2 returns 2
        /// whatever the others hold.
        /// </summary>
        private int GetQuantity(Product product)
        {
            if(product.location_quantity > 0)
            {
                return product.location_quantity;
            }

            if(product.batch_serie_quantity > 0)
            {
                return product.batch_serie_quantity;
            }

            return product.stock_read;
        }

        /// <summary>
        /// Posts the current document to the endpoint chosen by its type, after grouping its rows
        /// by item code and line number. Inventory counts are handed to SendInventoryCount instead.
        /// Returns the server's document number and cleans the local document on success.
        /// </summary>
        public String SendDocument()
        {
            try
            {
                var document = this.Storage.Document();

                if(document.type == "recuento")
                {
                    return this.SendInventoryCount();
                }

                var products = this.Storage.Products(document.doc_entry.ToString(), document.type);
                var parameters = new DocumentCreationParams();
                // Free-form entries, exits and transfers send no header, as they are not linked to
                // a server document.
                if(document.type == "entrada" || document.type == "salida" || document.type == "_transferencia_")
                {
                    parameters.DocDetail = new List<DocDetails>();
                }
                else
                {
                    // Document-based types send entry, number and business partner so the server
                    // can link the new document to its source.
                    parameters.Header = new DocHeader { DocEntry = document.doc_entry, DocNum = document.doc_num, CardCode = document.cardcode };
                    parameters.DocDetail = new List<DocDetails>();
                }

                var productsDictionary = new Dictionary<String, Product>();
                var batchSerieNumbersDictionary = new Dictionary<String, Dictionary<String, BatchSerieNumber>>();
                var productLocationDictionary = new Dictionary<String, Dictionary<String, ProductPosition>>();
                foreach (Product product in products)
                {
                    // The group key is itemcode + '::' + linenum, such as 'A100::2', so the same
                    // item on two document lines stays separate.
                    if(!productsDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        productsDictionary[product.itemcode + "::" + product.linenum] = new Product
                                         {
                                             itemcode = product.itemcode,
                                             stock_read = 0,
                                             manage_batch = product.manage_batch,
                                             manage_serie = product.manage_serie,
                                             reference_number = product.reference_number,
                                             warehouse_origin = product.warehouse_origin,
                                             warehouse_destination = product.warehouse_destination,
                                             batch_serie_quantity = 0,
                                             linenum = product.linenum,
                                             location_quantity = 0,
                                             swap = product.swap
                                         };
                    }
                    else if(String.IsNullOrEmpty(productsDictionary[product.itemcode + "::" + product.linenum].warehouse_destination))
                    {
                        // A later row can supply a destination warehouse missing from the first
                        // row of the group.
                        productsDictionary[product.itemcode + "::" + product.linenum].warehouse_destination = product.warehouse_destination;
                    }

                    if(!batchSerieNumbersDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum] = new Dictionary<String, BatchSerieNumber>();
                    }

                    if(!productLocationDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        productLocationDictionary[product.itemcode + "::" + product.linenum] = new Dictionary<String, ProductPosition>();
                    }

                    // In a free transfer only FROM rows count toward quantity and batches, so each
                    // move is counted once even though a TO row exists for it.
                    if(document.type != "_transferencia_" || (document.type == "_transferencia_" && product.location_type == "FROM"))
                    {
                        // Rows with bin quantities 2 and 3 for 'A100::2' give a line quantity of
                        // 5.
                        productsDictionary[product.itemcode + "::" + product.linenum].stock_read += this.GetQuantity(product);

                        // Empty batch numbers are skipped, which keeps null keys out of the batch
                        // dictionary.
                        if (!String.IsNullOrEmpty(product.batch_serie_number) && !batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum].ContainsKey(product.batch_serie_number))
                        {
                            batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number] = new BatchSerieNumber
                            {
                                expiration = product.batch_serie_expiration,
                                number = product.batch_serie_number,
                                quantity = 0
                            };
                        }

                        if (!String.IsNullOrEmpty(product.batch_serie_number) && batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum].ContainsKey(product.batch_serie_number))
                        {
                            if (!String.IsNullOrEmpty(product.location) && product.location != "-" && document.type != "picking")
                            {
                                batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.location_quantity;
                            }
                            else if (!String.IsNullOrEmpty(product.batch_serie_number) && product.batch_serie_number != "-" && document.type != "picking")
                            {
                                batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.batch_serie_quantity;
                            }
                            else if(!String.IsNullOrEmpty(product.batch_serie_number))
                            {
                                batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.stock_read;
                            }
                        }
                    } 

                    if (!String.IsNullOrEmpty(product.location))
                    {
                        if (!productLocationDictionary[product.itemcode + "::" + product.linenum].ContainsKey(product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number))
                        {
                            productLocationDictionary[product.itemcode + "::" + product.linenum][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number] = new ProductPosition
                            {
                                code = product.location,
                                quantity = 0,
                                type = product.location_type,
                                batch_serie = product.batch_serie_number
                            };
                        }
                    }


                    // Bin totals add location_quantity, so a row without a bin split adds 0 here.
                    if (!String.IsNullOrEmpty(product.location))
                    {
                        productLocationDictionary[product.itemcode + "::" + product.linenum][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number].quantity += product.location_quantity;
                    }
                }

                foreach (String key in productsDictionary.Keys)
                {
                    var product = productsDictionary[key];
                    var batchSerieNumbers = batchSerieNumbersDictionary.ContainsKey(key) ? batchSerieNumbersDictionary[key] : null;
                    var locations = productLocationDictionary.ContainsKey(key) ? productLocationDictionary[key] : null;

                    if (product.stock_read > 0)
                    {
                        var detail = new DocDetails();
                        detail.ItemCode = product.itemcode;
                        detail.Quantity = product.stock_read;
                        detail.Warehouse = product.warehouse_destination;
                        detail.LineNum = product.linenum;
                        detail.IsSwap = product.swap;

                        // For free transfers the line's Warehouse is the source and ToWarehouse
                        // the destination; other types send only the destination as Warehouse.
                        if(document.type == "_transferencia_")
                        {
                            detail.Warehouse = product.warehouse_origin;
                            detail.ToWarehouse = product.warehouse_destination;
                        }

                        if (locations != null)
                        {
                            detail.Locations = new List<RemoteLocation>();
                            // Destination bins are the keys containing '__TO__'; source bins with
                            // '__FROM__' are sent only for free transfers.
                            foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__TO__")).ToList())
                            {
                                var location = locations[locationKey];
                                detail.Locations.Add(new RemoteLocation
                                {
                                    Code = location.code,
                                    Quantity = location.quantity,
                                    BatchOrSerie = location.batch_serie
                                });
                            }

                            if(document.type == "_transferencia_")
                            {
                                detail.FromLocations = new List<RemoteLocation>();
                                foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__FROM__")).ToList())
                                {
                                    var location = locations[locationKey];
                                    detail.FromLocations.Add(new RemoteLocation
                                    {
                                        Code = location.code,
                                        Quantity = location.quantity,
                                        BatchOrSerie = location.batch_serie
                                    });
                                }
                            }
                        }

                        if (product.manage_batch == 1 && batchSerieNumbers != null)
                        {
                            detail.BatchNumbers = new List<RemoteBatchNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                var remoteBatchNumber = new RemoteBatchNumber
                                {
                                    Number = batchSerieNumbers[batchSerieKey].number,
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity
                                };

                                if(!String.IsNullOrEmpty(batchSerieNumbers[batchSerieKey].expiration) && batchSerieNumbers[batchSerieKey].expiration != "-")
                                {
                                    remoteBatchNumber.ExpirationDate = batchSerieNumbers[batchSerieKey].expiration + "T12:00:00";
                                }

                                detail.BatchNumbers.Add(remoteBatchNumber);
                            }
                        }

                        if (product.manage_serie == 1 && batchSerieNumbers != null)
                        {
                            detail.SerieNumbers = new List<RemoteSerieNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                detail.SerieNumbers.Add(new RemoteSerieNumber
                                {
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity,
                                    Number = batchSerieNumbers[batchSerieKey].number
                                });
                            }
                        }

                        parameters.DocDetail.Add(detail);
                    }
                }

                String createDocumentApiUrl = null;

                // Each type maps to its own create endpoint. recepcion is matched by its own if
                // and matches none of the following branches, so its URL stays set.
                if(document.type == "recepcion")
                {
                    createDocumentApiUrl = Service.EndPoint + "/purchases/createmerchandiseentry";
                }

                if (document.type == "reservacion")
                {
                    createDocumentApiUrl = Service.EndPoint + "/reservations/createmerchandiseentry";
                } 
                else if(document.type == "_transferencia_")
                {
                    createDocumentApiUrl = Service.EndPoint + "/stock/createstocktransfer";
                }
                else if(document.type == "despacho")
                {
                    createDocumentApiUrl = Service.EndPoint + "/sales/createdeliveryguide";
                }
                else if(document.type == "picking_ot")
                {
                    createDocumentApiUrl = Service.EndPoint + "/production/createproductionissue";
                }
                else if(document.type == "entrada")
                {
                    createDocumentApiUrl = Service.EndPoint + "/stock/createmerchandiseentry";
                }
                else if(document.type == "salida")
                {
                    createDocumentApiUrl = Service.EndPoint + "/stock/createmerchandiseout";
                }

                // No request is made when the type matched no endpoint.
                var creationJson = createDocumentApiUrl == null ? null : this.Request(createDocumentApiUrl, "POST", JsonConvert.SerializeObject(parameters));
                var response = this.DeserializeResponse<object>(creationJson);
                this.Storage.CleanDocument();
                return response.DocNumResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Exceptions whose message does not mention MessageResponse are rethrown
                // unchanged, since their text is not a server envelope to unwrap.
                if(!e.Message.Contains("MessageResponse"))
                {
                    throw;
                }
               
                var response = this.DeserializeResponse<object>(e.Message);
                var message = response.MessageResponse;
                if(message.ToLower().Contains("at wmslite.wmslib"))
                {
                    message = message.Substring(0, message.ToLower().IndexOf("at wmslite.wmslib"));
                }
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Posts a merchandise entry for the current receipt or reservation, adding the folio
        /// prefix, number and optional exchange rate stored by SetFolioInformation to the header.
        /// Rows are grouped by item code and line number as in SendDocument, and all destination
        /// bins are sent.
        /// </summary>
        public String SendMerchandiseEntry()
        {
            try
            {
                var document = this.Storage.Document();
                var products = this.Storage.Products(document.doc_entry.ToString(), document.type);

                var parameters = new DocumentCreationParams();
                parameters.Header = new DocHeader { DocNum = document.doc_num, DocEntry = document.doc_entry, CardCode = document.cardcode };
                var rawFolio = this.GetFolioInformation(document.doc_entry.ToString());
                // The stored folio text must have at least three colon-separated parts, or
                // indexing throws. 'F:1234:950' gives prefix 'F', number '1234' and rate 950;
                // 'F:1234:' leaves DocRate unset.
                var infoFolio = rawFolio.Split(':');
                parameters.Header.FolioPrefix = infoFolio[0];
                parameters.Header.FolioNumber = infoFolio[1];
                if(!String.IsNullOrEmpty(infoFolio[2]))
                {
                    // Decimal.Parse uses the current culture here, so a fractional rate must use
                    // that culture's decimal separator.
                    parameters.Header.DocRate = Decimal.Parse(infoFolio[2]);
                }

                var productsDictionary = new Dictionary<String, Product>();
                var batchSerieNumbersDictionary = new Dictionary<String, Dictionary<String, BatchSerieNumber>>();
                var productLocationDictionary = new Dictionary<String, Dictionary<String, ProductPosition>>();
                foreach (Product product in products)
                {
                    if(!productsDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        productsDictionary[product.itemcode + "::" + product.linenum] = new Product
                                         {
                                             itemcode = product.itemcode,
                                             stock_read = 0,
                                             manage_batch = product.manage_batch,
                                             manage_serie = product.manage_serie,
                                             reference_number = product.reference_number,
                                             warehouse_destination = product.warehouse_destination,
                                             batch_serie_quantity = 0,
                                             linenum = product.linenum,
                                             location_quantity = 0,
                                             swap = product.swap
                                         };
                    }

                    if(!batchSerieNumbersDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum] = new Dictionary<String, BatchSerieNumber>();
                    }

                    if(!productLocationDictionary.ContainsKey(product.itemcode + "::" + product.linenum))
                    {
                        productLocationDictionary[product.itemcode + "::" + product.linenum] = new Dictionary<String, ProductPosition>();
                    }

                    // Every row adds its GetQuantity value; there is no FROM filter as in
                    // SendDocument.
                    productsDictionary[product.itemcode + "::" + product.linenum].stock_read += this.GetQuantity(product);

                    
                    if (!batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum].ContainsKey(product.batch_serie_number))
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number] = new BatchSerieNumber
                        {
                            expiration = product.batch_serie_expiration,
                            number = product.batch_serie_number,
                            quantity = 0
                        };
                    }

                    if (!String.IsNullOrEmpty(product.location) && product.location != "-" && document.type != "picking")
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.location_quantity;
                    }
                    else if (!String.IsNullOrEmpty(product.batch_serie_number) && product.batch_serie_number != "-" && document.type != "picking")
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.batch_serie_quantity;
                    }
                    else
                    {
                        batchSerieNumbersDictionary[product.itemcode + "::" + product.linenum][product.batch_serie_number].quantity += product.stock_read;
                    }


                    if (!productLocationDictionary[product.itemcode + "::" + product.linenum].ContainsKey(product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number))
                    {
                        productLocationDictionary[product.itemcode + "::" + product.linenum][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number] = new ProductPosition
                        {
                            code = product.location,
                            quantity = 0,
                            type = product.location_type,
                            batch_serie = product.batch_serie_number
                        };
                    }

                    productLocationDictionary[product.itemcode + "::" + product.linenum][product.location + "___" + (String.IsNullOrEmpty(product.location_type) ? "TO" : product.location_type) + "__" + product.batch_serie_number].quantity += product.location_quantity;
                }

                parameters.DocDetail = new List<DocDetails>();

                foreach (String key in productsDictionary.Keys)
                {
                    var product = productsDictionary[key];
                    var batchSerieNumbers = batchSerieNumbersDictionary[key];
                    var locations = productLocationDictionary[key];

                    if(product.stock_read > 0)
                    {
                        var detail = new DocDetails();
                        detail.ItemCode = product.itemcode;
                        detail.Quantity = product.stock_read;
                        detail.Warehouse = product.warehouse_destination;
                        detail.LineNum = product.linenum;
                        detail.IsSwap = product.swap;

                        detail.Locations = new List<RemoteLocation>();
                        foreach (String locationKey in locations.Keys.Where(_key => _key.Contains("__TO__")).ToList())
                        {
                            var location = locations[locationKey];
                            detail.Locations.Add(new RemoteLocation
                            {
                                Code = location.code,
                                Quantity = location.quantity,
                                BatchOrSerie = location.batch_serie
                            });
                        }

                        if (product.manage_batch == 1)
                        {
                            detail.BatchNumbers = new List<RemoteBatchNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                var remoteBatchNumber = new RemoteBatchNumber
                                {
                                    Number = batchSerieNumbers[batchSerieKey].number,
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity
                                };

                                if(!String.IsNullOrEmpty(batchSerieNumbers[batchSerieKey].expiration) && batchSerieNumbers[batchSerieKey].expiration != "-")
                                {
                                    remoteBatchNumber.ExpirationDate = batchSerieNumbers[batchSerieKey].expiration + "T12:00:00";
                                }

                                detail.BatchNumbers.Add(remoteBatchNumber);
                            }
                        }

                        if (product.manage_serie == 1)
                        {
                            detail.SerieNumbers = new List<RemoteSerieNumber>();
                            foreach (String batchSerieKey in batchSerieNumbers.Keys)
                            {
                                detail.SerieNumbers.Add(new RemoteSerieNumber
                                {
                                    Quantity = batchSerieNumbers[batchSerieKey].quantity,
                                    Number = batchSerieNumbers[batchSerieKey].number
                                });
                            }
                        }

                        parameters.DocDetail.Add(detail);
                    }
                }

                String createDocumentApiUrl = null;
                
                // Any type other than recepcion posts to the reservations endpoint.
                if (document.type == "recepcion")
                {
                    createDocumentApiUrl = Service.EndPoint + "/purchases/createmerchandiseentry";
                }
                else
                {
                    createDocumentApiUrl = Service.EndPoint + "/reservations/createmerchandiseentry";
                }

                var creationJson = this.Request(createDocumentApiUrl, "POST", JsonConvert.SerializeObject(parameters));
                var response = this.DeserializeResponse<object>(creationJson);
                this.Storage.CleanDocument();
                return response.DocNumResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                var message = response.MessageResponse;
                if(message.ToLower().Contains("at wmslite.wmslib"))
                {
                    message = message.Substring(0, message.ToLower().IndexOf("at wmslite.wmslib"));
                }
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Releases server locks on documents and then removes them locally. With null references
        /// the list is built from the local pending documents of the given type, or of every type
        /// when type is null or empty.
        /// </summary>
        public void UnselectDocuments(String type, List<RemoteDocumentReference> references)
        {
            try
            {
                // Obtener documentos bloqueados y desbloquearlos
                List<DocumentItem> pendients;
                if (references == null)
                {
                    references = new List<RemoteDocumentReference>();
                    pendients = new List<DocumentItem>();

                    if(String.IsNullOrEmpty(type))
                    {
                        pendients = this.Storage.Documents(null);
                    }
                    else
                    {
                        pendients = this.Storage.Documents(type);
                    }

                    foreach(DocumentItem document in pendients)
                    {
                        references.Add(new RemoteDocumentReference { DocEntry = document.doc_entry, Type = document.type });
                    }
                }

                // Local removal runs only after this request returned without an exception, so a
                // failed unblock keeps the documents for another try.
                this.Request(Service.EndPoint + "/documents/unblockdocuments", "POST", JsonConvert.SerializeObject(references));

                foreach(RemoteDocumentReference reference in references)
                {
                    this.Storage.RemoveDocument(reference.DocEntry.ToString(), reference.Type);
                }
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
        }

        public void RemoveTransfer(DocumentItem doc)
        {
            this.Storage.RemoveDocument(doc.doc_entry.ToString(), doc.type);
        }

        /// <summary>
        /// Removes the item's rows in this document for the row's direction only, so a transfer's
        /// FROM and TO rows can be removed separately.
        /// </summary>
        public void RemoveProductInOut(Product product)
        {
            this.Storage.RemoveProduct(product.itemcode, product.document_number.ToString(), product.document_type, product.location_type);
        }

        public void RemoveProductTransfer(Product product)
        {
            // Same removal with null passed as the direction argument.
            this.Storage.RemoveProduct(product.itemcode, product.document_number.ToString(), product.document_type, null);
        }

        public void RemoveProductInDocumentById(String id)
        {
            this.Storage.RemoveProductById(id);
        }

        public void RemoveProductInDocumentByLineNum(int LineNum)
        {
            this.Storage.RemoveProductByLineNum(LineNum);
        }

        /// <summary>
        /// Locks the listed documents on the server; the response body is not read, so only
        /// exceptions from Request signal failure.
        /// </summary>
        public void SelectDocuments(List<RemoteDocumentReference> references)
        {
            this.Request(Service.EndPoint + "/documents/blockdocuments", "POST", JsonConvert.SerializeObject(references));
        }

        /// <summary>
        /// Sends barcode label print data to the dashboard API.
        /// </summary>
        public void PrintProducts(ProductBarcodeLabelParams data)
        {
            this.Request(Service.DashboardEndPoint + "/products/barcodelabels/print", "POST", JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Returns null instead of throwing when storage cannot read the last sync.
        /// </summary>
        public SyncItem GetLastSync()
        {
            try
            {
                return this.Storage.LastSync();
            }
            catch(Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the item on success and null on any storage error.
        /// </summary>
        public SyncItem UpdateLastSync(SyncItem item)
        {
            try 
            {
                this.Storage.SetLastSync(item);
                return item;            
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Asks the server whether a bin code exists; ValidateLocationLocal is the offline check
        /// against saved bins.
        /// </summary>
        public bool ValidateLocation(String BinCode)
        {
            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/validatelocation?BinCode=" + BinCode, "GET", null);
                var response = this.DeserializeResponse<bool>(remoteJson);
                return response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
        }

        /// <summary>
        /// Free-text item search; the text is escaped with Uri.EscapeDataString, so spaces or
        /// '&amp;' stay inside the Query parameter. Results become InventoryItem rows with single
        /// quotes removed from names.
        /// </summary>
        public List<InventoryItem> SearchProducts(String search)
        {
            List<InventoryItem> data = new List<InventoryItem>();
            List<RemoteItem> remoteProducts = new List<RemoteItem>();
            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/searchitems?Query=" + Uri.EscapeDataString(search), "GET", null);
                var response = this.DeserializeResponse<List<RemoteItem>>(remoteJson);
                remoteProducts = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteProducts.Count == 0)
            {
                return new List<InventoryItem>();
            }

            foreach (RemoteItem remoteProduct in remoteProducts)
            {
                InventoryItem product = new InventoryItem();
                product.itemcode = remoteProduct.ItemCode;
                product.name = Regex.Replace(remoteProduct.Name, "'", "");
                product.sku = remoteProduct.Sku;
                product.warehouse = remoteProduct.Warehouse;
                product.stock = remoteProduct.Stock;
                product.manage_batch = remoteProduct.ManageBatch == "Y" ? 1 : 0;
                product.manage_serie = remoteProduct.ManageSerie == "Y" ? 1 : 0;
                data.Add(product);
            }

            return data;
        }

        /// <summary>
        /// Lists batches or serials for an item in a warehouse as StockLocation rows whose position
        /// is the bin; target is sent as BatchOrSerie.
        /// </summary>
        public List<StockLocation> GetStockLocations(String itemcode, String warehouse, String target)
        {
            List<StockLocation> data = new List<StockLocation>();
            List<RemoteBatchSerie> remoteBatchSeries = new List<RemoteBatchSerie>();

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getbatchandseries?ItemCode="+itemcode+"&Warehouse="+warehouse+"&BatchOrSerie="+target, "GET", null);
                var response = this.DeserializeResponse<List<RemoteBatchSerie>>(remoteJson);
                remoteBatchSeries = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteBatchSeries.Count == 0)
            {
                return new List<StockLocation>();
            }


            foreach (RemoteBatchSerie remoteBatchSerie in remoteBatchSeries)
            {
                StockLocation location = new StockLocation();
                location.batchserie = remoteBatchSerie.Number;
                location.stock = remoteBatchSerie.Quantity;
                location.expiration = remoteBatchSerie.ExpDate;
                location.itemcode = remoteBatchSerie.ItemCode;
                location.warehouse = remoteBatchSerie.WhsCode;
                location.position = remoteBatchSerie.BinCode;
                location.available = 0;
                location.item_stock = 0;
                data.Add(location);
            }

            return data;
        }

        /// <summary>
        /// Persists only the destination warehouse of the row found by id, and returns true in
        /// every case.
        /// </summary>
        public bool AssignProductWarehouse(Product product)
        {
            this.Storage.UpdateWarehouse(product.id, product.warehouse_destination);
            return true;
        }

        /// <summary>
        /// Sets the same destination warehouse on every row of the document.
        /// </summary>
        public bool AssignWarehouseToDocument(String warehouse, DocumentItem document)
        {
            var products = this.Storage.Products(document.doc_entry.ToString(), document.type);
            foreach (Product item in products)
            {
                item.warehouse_destination = warehouse;
                this.AssignProductWarehouse(item);
            }
            return true;
        }

        /// <summary>
        /// For each item code, removes the stored rows matching the group's first row (document,
        /// type, direction), then adds every row of the group. Rows in a group whose direction
        /// differs from the first are added without a matching removal.
        /// </summary>
        public void AssignProductLocations(List<Product> products)
        {
           var groups = products.GroupBy(p => p.itemcode).Select(grp => grp.ToList()).ToList();
            foreach (List<Product> group in groups)
            {
                this.Storage.RemoveProduct(group[0].itemcode, group[0].document_number, group[0].document_type, group[0].location_type);
                foreach (Product item in group)
                {
                    this.Storage.AddProduct(item);
                }
            }
        }

        /// <summary>
        /// Replaces the batch or serial rows of one item with the given list, using the first row's
        /// keys for the removal, so the list must not be empty. In a free transfer each row is
        /// stored twice: first as given, then the same object with a new id and TO direction, so
        /// the caller's objects end up marked TO.
        /// </summary>
        public void AssignProductBatchSeries(List<Product> products)
        {
            this.Storage.RemoveProduct(products[0].itemcode, products[0].document_number, products[0].document_type, products[0].location_type);
            foreach (Product item in products)
            {
                this.Storage.AddProduct(item);

                if(item.document_type == "_transferencia_")
                {
                    item.id = Guid.NewGuid().ToString();
                    item.location_type = "TO";
                    this.Storage.AddProduct(item);
                }
            }
        }

        /// <summary>
        /// An update is a delete by id followed by an add of the whole row.
        /// </summary>
        public void UpdateProduct(Product product)
        {
            this.Storage.RemoveProductById(product.id);
            this.Storage.AddProduct(product);
        }

        /// <summary>
        /// Keeps a free transfer's destination row in step with its source row. If a TO row with
        /// the same item, batch, line and document exists, it is rebuilt with the source's read and
        /// batch quantities and a new id; otherwise a TO copy of the source without a bin is added.
        /// </summary>
        public void UpdateSameProductDestination(Product product)
        {
            var destination = this.Storage.GetSameProductDestination(product.itemcode, product.batch_serie_number, product.linenum, product.document_number, product.document_type, "TO");
            // The old TO row is removed before re-adding, so the destination row is not stored
            // twice.
            this.Storage.RemoveSameProductDestination(product.itemcode, product.batch_serie_number, product.linenum, product.document_number, product.document_type, "TO");
            if(destination != null)
            {
                destination.stock_read = product.stock_read;
                destination.batch_serie_quantity = product.batch_serie_quantity;
                destination.location_type = "TO";
                // A destination that holds a bin quantity keeps its bin; one with no bin quantity
                // loses its bin.
                if(destination.location_quantity > 0)
                {
                    destination.location_quantity = destination.location_quantity;
                    destination.location = destination.location;
                }
                else
                {
                    destination.location_quantity = 0;
                    destination.location = "";
                }

                destination.id = Guid.NewGuid().ToString();
                this.Storage.AddProduct(destination);
            }
            else
            {
                // The caller's object is turned into the TO copy and then restored, so it is still
                // the FROM row after the call; a null direction, bin or id comes back as empty
                // text.
                var location_type = product.location_type ?? "";
                var location_quantity = product.location_quantity;
                var location = product.location ?? "";
                var id = product.id ?? "";

                product.location_type = "TO";
                product.location_quantity = 0;
                product.location = "";
                product.id = Guid.NewGuid().ToString();
                this.Storage.AddProduct(product);

                product.location_type = location_type;
                product.location_quantity = location_quantity;
                product.location = location;
                product.id = id;
            }
        }
        
        // Local
        public List<Warehouse> GetWarehouses()
        {
            // Warehouses are cached in storage: null means not loaded yet (Logout stores null),
            // and the server list, even an empty one, is saved on first use.
            List<Warehouse> data = this.Storage.Warehouses();
            
            if(data == null)
            {
                data = this.GetWarehousesRemote();
                this.Storage.SaveWarehouses(data);
            }

            return data;
        }

        /// <summary>
        /// Server errors are unwrapped from the JSON envelope, connection errors pass through, and
        /// an empty server list returns an empty list.
        /// </summary>
        public List<Warehouse> GetWarehousesRemote()
        {
            List<Warehouse> data = new List<Warehouse>();
            List<RemoteWarehouse> remoteWarehouses = new List<RemoteWarehouse>();

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getwarehouses", "GET", null);
                var response = this.DeserializeResponse<List<RemoteWarehouse>>(remoteJson);
                remoteWarehouses = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteWarehouses.Count == 0)
            {
                return new List<Warehouse>();
            }

            foreach (RemoteWarehouse remoteWarehouse in remoteWarehouses)
            {
                Warehouse warehouse = new Warehouse();
                warehouse.code = remoteWarehouse.Code;
                warehouse.name = remoteWarehouse.Name;
                // 'Y' in ManageBin becomes 1, marking warehouses that use bins.
                warehouse.manage_bin = remoteWarehouse.ManageBin== "Y" ? 1 : 0;
                data.Add(warehouse);
            }

            return data;
        }

        /// <summary>
        /// Lists the bins of a warehouse with their stock, optionally only those holding one item.
        /// </summary>
        public List<StockLocation> GetLocationsByWarehouse(String warehouse, String itemcode)
        {
            String query = "Warehouse="+warehouse;
            if(!String.IsNullOrEmpty(itemcode))
            {
                query = query + "&ItemCode="+itemcode;
            }
            List<StockLocation> data = new List<StockLocation>();
            List<StockLocationRemote> remoteLocations = new List<StockLocationRemote>();

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getwarehouselocations?"+query, "GET", null);
                var response = this.DeserializeResponse<List<StockLocationRemote>>(remoteJson);
                remoteLocations = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteLocations.Count == 0)
            {
                return new List<StockLocation>();
            }

            foreach (StockLocationRemote remoteLocation in remoteLocations)
            {
                StockLocation location = new StockLocation();
                location.warehouse = remoteLocation.Warehouse;
                location.position = remoteLocation.BinCode;
                location.stock = remoteLocation.Stock;
                location.available = 0;
                data.Add(location);
            }

            return data;
        }

        /// <summary>
        /// Temporary batch or serial list kept in storage; Set and Remove below write and clear it.
        /// </summary>
        public List<BatchSerieNumber> GetBatchSerieTemp()
        {
            return this.Storage.GetBatchSerieTemp();
        }

        public void SetBatchSerieTemp(List<BatchSerieNumber> items)
        {
            this.Storage.SetBatchSerieTemp(items);
        }

        public void RemoveBatchSerieTemp()
        {
            this.Storage.RemoveBatchSerieTemp();
        }

        /// <summary>
        /// Uses the same endpoint as GetStockLocations but maps to BatchSerieNumber with the bin
        /// code as location; type is sent as BatchOrSerie.
        /// </summary>
        public List<BatchSerieNumber> GetBatchSeries(String itemcode, String warehouse, String type)
        {
            List<BatchSerieNumber> data = new List<BatchSerieNumber>();
            List<RemoteBatchSerie> remoteBatchSeries = new List<RemoteBatchSerie>();

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getbatchandseries?ItemCode="+itemcode+"&Warehouse="+warehouse+"&BatchOrSerie="+type, "GET", null);
                var response = this.DeserializeResponse<List<RemoteBatchSerie>>(remoteJson);
                remoteBatchSeries = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteBatchSeries.Count == 0)
            {
                return new List<BatchSerieNumber>();
            }

            foreach (RemoteBatchSerie remoteBatchSerie in remoteBatchSeries)
            {
                BatchSerieNumber batchSerie = new BatchSerieNumber();
                batchSerie.number = remoteBatchSerie.Number;
                batchSerie.quantity = remoteBatchSerie.Quantity;
                batchSerie.expiration = remoteBatchSerie.ExpDate;
                batchSerie.itemcode = remoteBatchSerie.ItemCode;
                batchSerie.warehouse = remoteBatchSerie.WhsCode;
                batchSerie.location = remoteBatchSerie.BinCode;
                data.Add(batchSerie);
            }

            return data;
        }

        /// <summary>
        /// All batches or serials in one bin of a warehouse, including item names.
        /// </summary>
        public List<BatchSerieNumber> GetBatchSeriesByLocation(String location, String warehouse)
        {
            List<BatchSerieNumber> data = new List<BatchSerieNumber>();
            List<RemoteBatchSerie> remoteBatchSeries = new List<RemoteBatchSerie>();

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getbatchandseriesbylocation?Warehouse="+warehouse+"&Location="+location, "GET", null);
                var response = this.DeserializeResponse<List<RemoteBatchSerie>>(remoteJson);
                remoteBatchSeries = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            
            if(remoteBatchSeries.Count == 0)
            {
                return new List<BatchSerieNumber>();
            }

            foreach (RemoteBatchSerie remoteBatchSerie in remoteBatchSeries)
            {
                BatchSerieNumber batchSerie = new BatchSerieNumber();
                batchSerie.number = remoteBatchSerie.Number;
                batchSerie.quantity = remoteBatchSerie.Quantity;
                batchSerie.expiration = remoteBatchSerie.ExpDate;
                batchSerie.itemcode = remoteBatchSerie.ItemCode;
                batchSerie.itemname = remoteBatchSerie.ItemName;
                batchSerie.warehouse = remoteBatchSerie.WhsCode;
                batchSerie.location = remoteBatchSerie.BinCode;
                data.Add(batchSerie);
            }

            return data;
        }

        /// <summary>
        /// Printer names from the dashboard API; errors are handled as in the stock queries.
        /// </summary>
        public List<String> GetPrinters()
        {
            try
            {
                var remoteJson = this.Request(Service.DashboardEndPoint + "/config/printers", "GET", null);
                var response = this.DeserializeResponse<List<String>>(remoteJson);

                return response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
        }

        /// <summary>
        /// Stock movements of an item over a fixed wide date range, so its whole history is
        /// returned.
        /// </summary>
        public List<AuditItem> GetStockAudit(String itemcode)
        {
            List<AuditItem> data = new List<AuditItem>();
            List<AuditItemRemote> remoteAuditItems = new List<AuditItemRemote>();

            String parameters = "ItemCode=" + itemcode + "&StartDate=" + "2000-01-01T00:00:00" + "&EndDate=" + "3000-12-12";

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/getstockaudit?" + parameters, "GET", null);
                var response = this.DeserializeResponse<List<AuditItemRemote>>(remoteJson);
                remoteAuditItems = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            

            if (remoteAuditItems.Count == 0)
            {
                return new List<AuditItem>();
            }

            foreach (AuditItemRemote remoteAuditItem in remoteAuditItems)
            {
                AuditItem auditItem = new AuditItem();
                // The creation date is formatted day/month/year, as in GetDocuments.
                auditItem.create_date = remoteAuditItem.CreateDate.ToString("dd/MM/yyyy");
                auditItem.jrnl_memo = remoteAuditItem.JrnlMemo;
                auditItem.doc_num = remoteAuditItem.DocNum;
                auditItem.in_qty = remoteAuditItem.InQty;
                auditItem.out_qty = remoteAuditItem.OutQty;
                auditItem.warehouse = remoteAuditItem.Warehouse;
                auditItem.balance = remoteAuditItem.BalanceQty;
                data.Add(auditItem);
            }

            return data;
        }

        /// <summary>
        /// Bin-level movement history of an item, mapped field by field.
        /// </summary>
        public List<HistoryLocationItem> GetItemHistoryLocation(String itemcode)
        {
            List<HistoryLocationItem> data = new List<HistoryLocationItem>();
            List<HistoryLocationItemRemote> remoteHistoryLocationItems = new List<HistoryLocationItemRemote>();

            String parameters = "ItemCode=" + itemcode;

            try
            {
                var remoteJson = this.Request(Service.EndPoint + "/stock/itemlocationhistory?" + parameters, "GET", null);
                var response = this.DeserializeResponse<List<HistoryLocationItemRemote>>(remoteJson);
                remoteHistoryLocationItems = response.DataResponse;
            }
            catch (WMSConnectionException)
            {
                throw;
            }
            catch (Exception e)
            {
                var response = this.DeserializeResponse<object>(e.Message);
                throw new Exception(response.MessageResponse);
            }
            

            if (remoteHistoryLocationItems.Count == 0)
            {
                return new List<HistoryLocationItem>();
            }

            foreach (HistoryLocationItemRemote remoteHistoryLocationItem in remoteHistoryLocationItems)
            {
                HistoryLocationItem historyLocationItem = new HistoryLocationItem();
                historyLocationItem.date = remoteHistoryLocationItem.Date;
                historyLocationItem.in_qty = remoteHistoryLocationItem.In;
                historyLocationItem.out_qty = remoteHistoryLocationItem.Out;
                historyLocationItem.warehouse = remoteHistoryLocationItem.Warehouse;
                historyLocationItem.bincode = remoteHistoryLocationItem.BinCode;
                historyLocationItem.document = remoteHistoryLocationItem.Document;
                historyLocationItem.account = remoteHistoryLocationItem.Account;
                data.Add(historyLocationItem);
            }

            return data;
        }

        /// <summary>
        /// Posts the parameters and returns the server's bin suggestions; there is no try/catch, so
        /// exceptions from Request reach the caller as thrown.
        /// </summary>
        public List<Recomendation> GetRecomendations(GetRecomendationParams recomendationParams)
        {
            var remoteJson = this.Request(Service.EndPoint + "/stock/location/recomendation", "POST", JsonConvert.SerializeObject(recomendationParams));
            var response = this.DeserializeResponse<List<Recomendation>>(remoteJson);

            return response.DataResponse;
        }

        public void CleanInventorySap()
        {
            this.Storage.CleanInventory();
        }

        /// <summary>
        /// Upserts a count row keyed by document, item, warehouse and bin.
        /// </summary>
        public void ChangeInventoryCount(InventoryCountItem item, String type)
        {
            if(this.Storage.ExistInInventoryCount(item.document_number, item.itemcode, item.warehouse, item.location))
            {
                this.Storage.UpdateInventoryCountItem(item);
            }
            else
            {
                this.Storage.AddInventoryCountItem(item);
            }
        }

        public void RemoveInventoryCount(InventoryCountItem item)
        {
            this.Storage.RemoveInventoryCountItem(item);
        }

        public List<StockLocationRemote> GetInventoryCountLocations(string number)
        {
            return this.Storage.InventoryCountOpenLocations(number);
        }

        /// <summary>
        /// Transient bin names from the dashboard API; SaveTransientLocationsLocal can keep them
        /// for offline use.
        /// </summary>
        public List<String> GetTransientLocation()
        {
            var remoteJson = this.Request(Service.DashboardEndPoint + "/locations/transient", "GET", null);
            var response = this.DeserializeResponse<List<String>>(remoteJson);

            return response.DataResponse;
        }

        /// <summary>
        /// Loads an inventory count. Local open rows win; otherwise the count's bins are downloaded
        /// and stored, and a blind count ('ciego') returns an empty list. Other counts also
        /// download the expected products, store each as a zero-quantity row and return them.
        /// </summary>
        public List<InventoryCountItem> GetInventoryCount(String number, String type)
        {
            var products = this.Storage.InventoryCountOpen(number);
            if(products != null && products.Count > 0)
            {
                return products;
            }

            var locations = this.Storage.InventoryCountOpenLocations(number);
            // A blind count whose bins are already stored needs nothing from the server.
            if(locations != null && locations.Count > 0 && type == "ciego")
            {
                return new List<InventoryCountItem>();
            }

            var remoteJson = this.Request(Service.EndPoint + "/documents/getdetail?DocEntry="+ number + "&Type=recuento", "GET", null);
            var response = this.DeserializeResponse<List<StockLocationRemote>>(remoteJson);
            var remoteLocations = response.DataResponse;
            if(remoteLocations.Count == 0 && type == "ciego")
            {
                return new List<InventoryCountItem>();
            }

            foreach (StockLocationRemote remoteLocation in remoteLocations)
            {
                // Bins are stored before the type check, so blind and other counts both keep them
                // offline.
                this.Storage.AddInventoryCountLocationItem(number, remoteLocation);
            }

            if(type == "ciego")
            {
                return new List<InventoryCountItem>();
            }

            // document_number below comes from the current stored document, not from number, so
            // the two must refer to the same count.
            var document = this.Storage.Document();

            var productResponseJson = this.Request(Service.EndPoint + "/documents/getdetail?DocEntry="+ number + "&Type=recuento&InventoryCountProducts=true", "GET", null);
            var productResponse = this.DeserializeResponse<List<RemoteProduct>>(productResponseJson);
            var remoteProducts = productResponse.DataResponse;
            if(remoteProducts.Count == 0)
            {
                return new List<InventoryCountItem>();
            }

            products = new List<InventoryCountItem>();
            foreach (RemoteProduct remoteProduct in remoteProducts)
            {
                InventoryCountItem product = new InventoryCountItem();
                product.batchs = "";
                product.document_number = document.doc_entry.ToString();
                product.itemcode = remoteProduct.ItemCode;
                product.linenum = remoteProduct.LineNum;
                product.location = remoteProduct.Location;
                product.manage_batch = remoteProduct.ManageBatch == "Y" ? 1 : 0;
                product.manage_serie = remoteProduct.ManageSerie == "Y" ? 1 : 0;
                product.name = Regex.Replace(remoteProduct.Name, "[',\"]", "");
                product.quantity = 0;
                // A missing SKU is stored as the text '[]'.
                product.sku = remoteProduct.Sku ?? "[]";
                product.stock = Convert.ToInt32(remoteProduct.StockDocument);
                product.warehouse = remoteProduct.Warehouse;
                product.barcodes = remoteProduct.Barcodes;

                products.Add(product);
                // Each row is upserted through ChangeInventoryCount, so the next call finds them
                // through InventoryCountOpen.
                this.ChangeInventoryCount(product,"selectivo");
            }

            return products;
        }

        public void SaveCurrentInventoryCountLineNum(int linenum)
        {
            this.Storage.SaveCurrentInventoryCountLineNum(linenum);
        }

        public int GetCurrentInventoryCountLineNum()
        {
            return this.Storage.GetCurrentInventoryCountLineNum();
        }

        public void SaveTempLocations(List<StockLocation> locations)
        {
            this.Storage.SaveTempLocations(locations);
        }

        public List<StockLocation> GetTempLocations()
        {
            return this.Storage.GetTempLocations();
        }

        /// <summary>
        /// Saved bins back GetLocationsByWarehouseLocal and ValidateLocationLocal when working
        /// offline.
        /// </summary>
        public void SaveLocationsLocal(List<StockLocation> locations)
        {
            this.Storage.SaveLocations(locations);
        }

        public List<StockLocation> GetLocationsByWarehouseLocal(String warehouse)
        {
            return this.Storage.GetLocationsByWarehouse(warehouse);
        }

        public bool ValidateLocationLocal(String location)
        {
            return this.Storage.ValidateLocation(location);
        }

        public void SaveTransientLocationsLocal(List<String> locations)
        {
            this.Storage.SaveTransientLocations(locations);
        }

        public List<String> GetTransientLocationsLocal()
        {
            return this.Storage.GetTransientLocations();
        }

        /// <summary>
        /// Initial load flag in storage; Logout resets it through ResetInitialLoad so the next
        /// session loads again.
        /// </summary>
        public bool IsInitialLoadFinished()
        {
            return this.Storage.IsInitialLoadFinished();
        }

        public void FinishInitialLoad()
        {
            this.Storage.FinishInitialLoad();
        }

        /// <summary>
        /// Returns the text between the first &lt;tag&gt; and the last &lt;/tag&gt; on the same
        /// line, case-insensitively; the greedy group cannot cross a newline.
        /// '&lt;a&gt;1&lt;/a&gt;&lt;a&gt;2&lt;/a&gt;' with tag 'a' gives '1&lt;/a&gt;&lt;a&gt;2'.
        /// No match makes matchResults[0] throw ArgumentOutOfRangeException, and the tag is
        /// inserted into the pattern unescaped.
        /// </summary>
        public static string ExtractXml(string xmlString, string tag)
        {
            var regexString = "(?<=<" + tag + ">)(.*)(?=</" + tag + ">)";
            var regexObj =
                new Regex(regexString, RegexOptions.IgnoreCase);

            MatchCollection matchResults = regexObj.Matches(xmlString);
            return matchResults[0].Groups[1].Value;
        }

        public void AddProduct(Product product)
        {
            this.Storage.AddProduct(product);
        }

        /// <summary>
        /// Sends one HTTP request and returns the body of a 200 response. Before sending it checks
        /// general network access and a TCP connection to the WMS server, which can take up to five
        /// seconds. An error status becomes ServerApiException built from the body; transport
        /// failures become WMSConnectionException with a Spanish message chosen from fresh
        /// connectivity checks and the WebException status.
        /// </summary>
        public String Request(String url, string method, String body)
        {
            try
            {
                // Verificar conectividad de red básica primero
                bool networkAvailable = HasBasicNetwork();

                // Verificar conectividad con el servidor específico
                bool serverReachable = CanReachServer();

                // Both checks failing means no network at all; only the server check failing means
                // a network that cannot reach the server.
                if (!networkAvailable && !serverReachable)
                {
                    throw new WMSConnectionException("No hay conexión a red disponible. Verifique la señal WiFi o la conexión de red.");
                }

                // The server check decides alone: with the server reachable the request proceeds
                // even if the public name lookup failed.
                if (!serverReachable)
                {
                    throw new WMSConnectionException("Hay conexión a red, pero no se puede acceder al servidor interno (posiblemente conectado a una red externa en lugar de la interna). Verifique la conexión a la red local.");
                }

                // WebRequest.Create with an http URL returns an HttpWebRequest, which this cast
                // relies on.
                var request = (HttpWebRequest)WebRequest.Create(url);

                // The company header is added only when a company is set; the token header
                // whenever the token is not null, even if it is empty.
                if (!String.IsNullOrEmpty(this.Company))
                {
                    request.Headers.Add("WMS-Company: " + this.Company);
                }
                if (this.Token != null)
                {
                    request.Headers.Add("Authorization: Bearer " + this.Token);
                }
                request.ContentType = "application/json";
                request.Method = method;

                // Only POST writes a body; GET requests send none, and a POST needs a non-null
                // body because GetBytes receives it.
                if (method == "POST")
                {
                    // ContentLength is the UTF-8 byte count, not the character count: 'ñ' takes
                    // two bytes.
                    var data = Encoding.UTF8.GetBytes(body);
                    request.ContentLength = data.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }

                // Get the response.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Get the stream containing content returned by the server.
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        // HttpWebRequest already throws WebException for error statuses, so this
                        // check sees other success codes such as 201 or 204, whose body is thrown
                        // as a plain Exception.
                        if(response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new System.Exception(reader.ReadToEnd());
                        }
                        // A refreshed token in the Authorization response header is stored before
                        // the body is returned, so the next request uses it.
                        this.ExtractToken(response.Headers);
                        return reader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                // Verificar si es un error del servidor con una respuesta HTTP
                if (ex.Response != null)
                {
                    try
                    {
                        // Error responses carry the server's JSON body, which is thrown as
                        // ServerApiException so callers can unwrap MessageResponse.
                        using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                        {
                            String json = reader.ReadToEnd();
                            throw new ServerApiException(json);
                        }
                    }
                    catch (ServerApiException)
                    {
                        throw; // Re-lanzar excepción de error de la API del servidor
                    }
                    catch
                    {
                        // A failure while reading the error body becomes a connection error
                        // instead.
                        throw new WMSConnectionException("Error al procesar la respuesta del servidor: " + ex.Message);
                    }
                }
                else
                {
                    // Proporcionar un mensaje más descriptivo para errores de red
                    bool networkAvailable = HasBasicNetwork();
                    // The checks run again after the failure, so the message reflects the network
                    // state at that moment.
                    bool serverReachable = CanReachServer();

                    string errorMessage;

                    // Connectivity results take precedence over the exception status; with the
                    // server reachable, the WebException status picks the message, such as Timeout
                    // giving the time-out text.
                    if (!networkAvailable && !serverReachable)
                    {
                        errorMessage = "No hay conexión a red disponible. Verifique la señal WiFi o la conexión de red.";
                    }
                    else if (!serverReachable)
                    {
                        errorMessage = "Hay conexión a red, pero no se puede acceder al servidor interno (posiblemente conectado a una red externa en lugar de la interna). Verifique la conexión a la red local.";
                    }
                    else if (ex.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        errorMessage = "No se pudo resolver el nombre del servidor. Verifique su conexión a la red o la configuración DNS.";
                    }
                    else if (ex.Status == WebExceptionStatus.ConnectFailure)
                    {
                        errorMessage = "No se pudo conectar al servidor. El servicio podría estar detenido, no accesible o no estar en la misma red.";
                    }
                    else if (ex.Status == WebExceptionStatus.Timeout)
                    {
                        errorMessage = "La solicitud excedió el tiempo de espera. Posiblemente hay una conexión inestable o el servidor no responde.";
                    }
                    else if (ex.Status == WebExceptionStatus.ReceiveFailure)
                    {
                        errorMessage = "Error al recibir datos del servidor. Posiblemente conectado a una red externa en lugar de la interna, o problemas en la conexión de transporte.";
                    }
                    else if (ex.Status == WebExceptionStatus.SendFailure)
                    {
                        errorMessage = "Error al enviar datos al servidor. Verifique la conexión y vuelva a intentarlo.";
                    }
                    else
                    {
                        errorMessage = "Error de conexión inesperado: " + ex.Message;
                    }

                    throw new WMSConnectionException(errorMessage);
                }
            }
        }

        /// <summary>
        /// Treats a successful DNS lookup of a fixed public host name as proof of general network
        /// access; any exception gives false.
        /// </summary>
        private static bool HasBasicNetwork()
        {
            try
            {
                IPHostEntry result = Dns.GetHostByName("www.google.com");
                return result.AddressList.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens and closes a TCP connection to the server's IP and port, waiting at most five
        /// seconds. Server must hold a literal IP address; a host name fails IPAddress.Parse and a
        /// missing port fails the index or int.Parse, both giving false.
        /// </summary>
        private static bool CanReachServer()
        {
            Socket socket = null;
            bool success = false;
            
            try
            {
                // A value 'host:port' is split at the colon: part 0 is parsed as the IP and part 1
                // as the port.
                String serverIP = Server.Split(':')[0];
                IPAddress ip;
                
                try
                {
                    ip = IPAddress.Parse(serverIP);
                }
                catch
                {
                    return false;
                }
                
                var endPoint = new IPEndPoint(ip, int.Parse(Server.Split(':')[1]));
                ManualResetEvent connectDone = new ManualResetEvent(false);

                // Try to connect with a very short timeout
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // The callback records the result and signals the wait handle on every path, so
                // WaitOne returns as soon as the attempt ends.
                AsyncCallback connectCallback = ar =>
                {
                    try
                    {
                        var connectingSocket = (Socket)ar.AsyncState;
                        connectingSocket.EndConnect(ar);
                        success = true;
                    }
                    catch (SocketException)
                    {
                        success = false;
                    }
                    catch (ObjectDisposedException)
                    {
                        success = false;
                    }
                    finally
                    {
                        connectDone.Set();
                    }
                };

                // The socket is passed as state so the callback can finish the connect on it.
                socket.BeginConnect(endPoint, connectCallback, socket);

                // Wait for 5 seconds max
                if (connectDone.WaitOne(5000, false))
                {
                    return success;
                }
                else
                {
                    // Timeout occurred
                    socket.Close();
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                // The socket is closed on every path, which also ends a connect still pending
                // after a time-out.
                if (socket != null)
                {
                    socket.Close();
                }
            }
        }

        /// <summary>
        /// Parses a body into the ResponseMessage&lt;T&gt; envelope; any parse error, null input
        /// included, is rethrown as an Exception whose message holds the raw text.
        /// </summary>
        public ResponseMessage<T> DeserializeResponse<T>(String json)
        {
            try
            {
                return JsonConvert.DeserializeObject<ResponseMessage<T>>(json);
            }
            catch(Exception e)
            {
                throw new Exception("Error al procesar la respuesta del servidor: " + json);
            }
        }

        /// <summary>
        /// Reads the token from a header shaped 'Bearer &lt;token&gt;': the part after the first
        /// space is stored through SetToken. A header without a space makes indexing throw; the
        /// error is written to the console and the old token is kept.
        /// </summary>
        public void ExtractToken(WebHeaderCollection headers)
        {
            try
            {
                String authorization = headers.Get("Authorization");
                if (!String.IsNullOrEmpty(authorization))
                {
                    String token = authorization.Split(' ')[1];
                    this.SetToken(token);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Normalises a number text to two decimals with a dot. Commas become dots, the value is
        /// parsed with the invariant culture and rounded with banker's rounding. '1234,567' gives
        /// '1234.57'; '2.345' gives '2.34'; '1.234,5' becomes '1.234.5', fails to parse and returns
        /// empty text, as do null and empty input.
        /// </summary>
        public static String FormatearDecimal(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // Reemplazar coma por punto si es necesario
            string normalized = input.Replace(',', '.');

            decimal number;
            string result;

            try
            {
                number = decimal.Parse(normalized, CultureInfo.InvariantCulture);
                result = decimal.Round(number, 2).ToString("F2", CultureInfo.InvariantCulture);
            }
            catch
            {
                result = string.Empty;
            }

            return result;
        }

    }
}
