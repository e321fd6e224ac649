/*
 * Connects the GoNet export framework to the Optima FK system. Of the export paths, only invoice
 * retrieval can succeed. PobierzFakture first checks the export parameters in Ekspkonf, then loads
 * the invoice from DB. It validates the invoice with SprawdzFakture, which looks up the document
 * number through the Optima connector, and then hands the invoice to that connector. The customer,
 * product and order paths report no match or reject the entity, and their export methods return
 * the error status. The connector comes from OnGetFKConnector and is reached through the Optima
 * property, which casts the base FK object.
 */
using GoNetCommon;
using GoNetCommon.Entities;
using GoNetEksport;
using OptimaConnectorLib;

namespace EWOptima
{
    public class EWOptimaApp : GoNetEksportApp
    {
        /// <summary>
        /// Casts FK directly, so a connector of another type throws InvalidCastException here,
        /// while a null FK gives null.
        /// </summary>
        public OptimaConnector? Optima { get { return (OptimaConnector?)FK; } }

        public override string SystemOut => "Optima";

        public override int IdSystemOut => 2;

        /// <summary>
        /// Server and path come from Konfimport, the rest from Ekspkonf; the export parameters are
        /// logged only at debug level.
        /// </summary>
        public override void OnLogEkspkonf()
        {
            L?.Info($" - alias ODBC bazy danych {SystemOut}: {Konfimport.Serwer} {Konfimport.Sciezka}");
            L?.Info($" - ścieżka do {SystemOut}: {Ekspkonf.Sciezka}");
            L?.Info($" - nazwa bazy: {Ekspkonf.Serwer}");
            L?.Info($" - login do aplikacji: {Ekspkonf.Login}");
            L?.Debug($" - Eksport dokumentów:");
            L?.Debug($"  - katalog: {Ekspkonf.GetParam("EKSPORT_KATALOG", "")}");
            L?.Debug($"  - id wydruku: {Ekspkonf.GetParam("EKSPORT_IDWYDRUK", "")}");
            L?.Info("");
        }

        //tworzy nowe połączenie do systemu FK
        //świadomie inicjuje tylko podstawowe parametry (ekspkonf, konfimport, log)
        protected override FKConnector OnGetFKConnector()
        {
            // Only these three properties are copied; every other connector property keeps its
            // default value.
            var dsc = new OptimaConnector();
            dsc.Ekspkonf = this.Ekspkonf;
            dsc.Konfimport = this.Konfimport;
            dsc.L = this.L;
            return dsc;
        }


        //sprawdza, czy podany parametr: k można wyeksportować do systemu zewnętrznego
        public override bool SprawdzKontrahenta(GoNetCommon.Entities.Kontrahent k, out string err)
        {
            err = "";
            if (k == null)
            {
                err = "nieokreślony kontrahent!";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports no match for any input, with id -1 and an empty code.
        /// </summary>
        public override bool IstniejeKontrahent(Kontrahent k, out int id, out string kod)
        {
            id = -1;
            kod = "";
            return false;
        }

        /// <summary>
        /// Returns the error status with id -1 on every call, so customer export never succeeds
        /// here.
        /// </summary>
        public override int EksportujKontrahenta(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod)
        {
            
            ekspdetailstatusinfo = "";
            exxid = -1;
            exxkod = "";

            return (int)ExportStatus._Error;
        }

        //sprawdza, czy podany parametr: t można wyeksportować do systemu zewnętrznego
        public override bool SprawdzTowar(GoNetCommon.Entities.Towar t, out string err)
        {
            err = "";
            // A null product gets a message; any other product is also rejected, but with an empty
            // err.
            if (t == null)
            {
                err = "nieokreślony towar!";
                return false;
            }
            else
                return false; //narazie nie eksportujemy towarów
        }

        public override bool IstniejeTowar(GoNetCommon.Entities.Towar t, out int id, out string kod)
        {
            // Reports no match for any product.
            id = -1;
            kod = "";
            return false;
        }

        /// <summary>
        /// Like customer export, returns the error status on every call.
        /// </summary>
        public override int EksportujTowar(int id, string kod, out string ekspdetailstatusinfo, out int exxid, out string exxkod)
        {

            ekspdetailstatusinfo = "";
            exxid = -1;
            exxkod = "";

            return (int)ExportStatus._Error;
        }




        //Eksport zamówień do innych systemów nie jest obsługiwany
        public override bool SprawdzZamowienie(GoNetCommon.Entities.Zamhead z, out string err)
        {
            // Rejects every order with an empty message.
            err = "";
            return false;
        }

        public override bool IstniejeZamowienie(GoNetCommon.Entities.Zamhead z , out int id , out string kod )
        {
            id = -1;
            kod = "";
            return false;
        }


        //Eksport zamówień do innych systemów nie jest obsługiwany
        public override int EksportujZamowienie(int id, string kod, out string ekspdetailstatusinfo, out int exxid,out string exxkod)
        {
            exxkod = "";
            exxid = -1;
            ekspdetailstatusinfo = "";
            return (int)ExportStatus._Error;
        }

        /// <summary>
        /// Checks run in this order and the first failure sets err and returns false: null,
        /// non-sales type, correction, then Idrodzaj above 0. Finally the document must exist in FK
        /// with a matching id. For example, a sales invoice with Idkorygowanej = 15 stops at the
        /// correction check.
        /// </summary>
        public override bool SprawdzFakture(GoNetCommon.Entities.Fakhead f, out string err)
        {
            err = "";
            if (f == null)
            {
                err = "nieokreślona faktura!";
                return false;
            }
            if (f.Idtypu != (int)FakheadTyp._Sprzedaz)
            {
                err = "pobieranie możliwe jest tylko dla faktur sprzedażowych!";
                return false;
            }
            if (f.Idkorygowanej > 0)
            {
                err = "pobieranie możliwe jest tylko dla faktur (nie dla korekt)!";
                return false;
            }
            if (f.Idrodzaj > 0)
            {
                err = "pobieranie możliwe jest tylko dla zwykłych faktur (nie dla zaliczkowych i proform)!";
                return false;
            }
            // The id stored in GoNet for the current Typprogramu and Wersjazrodla must equal the
            // FK id; stored 120 against found 121 fails.
            if (IstniejeFaktura(f, out int idext))
            {
                if (f.IdOut(Konfimport.Typprogramu, Konfimport.Wersjazrodla) != idext)
                {
                    err = "id faktury w GoNet różni się od id faktury w systemie zewnętrznym!";
                    return false;
                }
            }
            else
            {
                err = $"nie znaleziono dokumentu {f.Numer_str} w systemie FK!";
                return false;
            }
            return true;
        }

        public override bool IstniejeFaktura(Fakhead f, out int id)
        {
            // Looks up by document number only; any result of 0 or below counts as not found.
            id = Optima.GetIdFaktury(f.Numer_str);
            return (id > 0);
        }



        public override int PobierzFakture(int id, string kod, out string ekspdetailstatusinfo)
        {
            // Parameters are checked before the database load, so a misconfiguration fails without
            // touching the invoice.
            if (!SprawdzParametryEksportu(out ekspdetailstatusinfo))
                return (int)ExportStatus._Error;

            // kod is used only in these log lines.
            L?.Debug($"  - walidacja '{kod}' ...");
            var f = DB.GetDbEntity<Fakhead>(id, (int)ElementTyp._Faktura);
            if (!SprawdzFakture(f, out ekspdetailstatusinfo))
                return (int)ExportStatus._Error;


            L?.Debug($"  - pobieranie  '{kod}' ...");
            // The message is passed by ref, so the connector sees the empty text left by
            // successful validation and can set its own.
            if (Optima.PobierzFakture(f, ref ekspdetailstatusinfo))
                return (int)ExportStatus._OkEksportuj;
            else
                return (int)ExportStatus._Error;

        }


        /// <summary>
        /// Both parameters must be non-blank, and EKSPORT_KATALOG must name an existing path.
        /// Path.Exists accepts a file as well as a directory.
        /// </summary>
        public bool SprawdzParametryEksportu(out string err)
        {
            err = "";
            var sciezka = Ekspkonf.GetParam("EKSPORT_KATALOG", "");

            if (string.IsNullOrWhiteSpace(sciezka))
            {
                err = $"nieokreślony parametr: EKSPORT_KATALOG";
                return false;
            }

            if (!System.IO.Path.Exists(sciezka))
            {
                err = $"katalog \"{sciezka}\" nie istnieje";
                return false;
            }

            var idwydruk = Ekspkonf.GetParam("EKSPORT_IDWYDRUK", "");

            if (string.IsNullOrWhiteSpace(idwydruk))
            {
                err = $"nieokreślony parametr: EKSPORT_IDWYDRUK";
                return false;
            }

            return true;
        }
    }
}
