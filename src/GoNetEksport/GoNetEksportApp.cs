/*
 * Runs one pass over the GoNet export queue for the system that a subclass names through
 * IdSystemOut. Execute opens the database, loads the export and import settings, logs them and
 * gets the connector, then reads the queued ekspdetail rows. Customers, goods and orders go
 * through a check, an existence lookup and an export, while invoices go to PobierzFakture. Each
 * row's status, message, external id and code are written back and logged, even when handling the
 * row throws.
 */
using GoNetCommon;
using GoNetCommon.Entities;
using NLog;

namespace GoNetEksport
{
    /// <summary>
    /// Carries the settings a connector needs. Nothing here fills them, so whoever creates the
    /// connector must set them before use.
    /// </summary>
    public abstract class FKConnector
    {
        public Ekspkonf Ekspkonf { get; set; }
        public Konfimport Konfimport { get; set; }
        public Logger? L { get; set; }
    }

    //eksport kolejki GoNet do systemu IdSystemOut
    public abstract class GoNetEksportApp
    {
        /// <summary>
        /// Messages at Debug level and above go to the console as bare text. L may be set to null
        /// to silence logging, since every use is null-conditional.
        /// </summary>
        public Logger? L { get; set; } = LogManager.Setup()
            .LoadConfiguration(c => c.ForLogger().FilterMinLevel(LogLevel.Debug).WriteToConsole("${message}"))
            .GetCurrentClassLogger();
        public DB DB { get; private set; }
        public Ekspkonf Ekspkonf { get; set; }
        public Konfimport Konfimport { get; set; }
        public FKConnector? FK { get; private set; }

        public abstract string SystemOut { get; }
        public abstract int IdSystemOut { get; }
        public abstract void OnLogEkspkonf();
        protected abstract FKConnector OnGetFKConnector();

        public abstract bool SprawdzKontrahenta(Kontrahent k, out string err);
        public abstract bool IstniejeKontrahent(Kontrahent k, out int id, out string kod);
        public abstract int EksportujKontrahenta(int id, string kod, out string info, out int exxid, out string exxkod);
        public abstract bool SprawdzTowar(Towar t, out string err);
        public abstract bool IstniejeTowar(Towar t, out int id, out string kod);
        public abstract int EksportujTowar(int id, string kod, out string info, out int exxid, out string exxkod);
        public abstract bool SprawdzZamowienie(Zamhead z, out string err);
        public abstract bool IstniejeZamowienie(Zamhead z, out int id, out string kod);
        public abstract int EksportujZamowienie(int id, string kod, out string info, out int exxid, out string exxkod);
        public abstract bool SprawdzFakture(Fakhead f, out string err);
        public abstract bool IstniejeFaktura(Fakhead f, out int id);
        public abstract int PobierzFakture(int id, string kod, out string info);

        delegate bool Sprawdz<T>(T e, out string err);
        delegate bool Istnieje<T>(T e, out int id, out string kod);
        delegate int Eksportuj(int id, string kod, out string info, out int exxid, out string exxkod);

        //Sprawdz…, Istnieje… (znalezione id i kod) albo Eksportuj… elementu typu T
        int EksportujElement<T>(Ekspdetail d, Sprawdz<T> sprawdz, Istnieje<T> istnieje, Eksportuj eksportuj,
            out string info, out int exxid, out string exxkod) where T : new()
        {
            // A missing row reaches sprawdz as null. A failed check gives _Error with its message.
            // An element that already exists gives _OkEksportuj with its id and code and skips
            // eksportuj. Otherwise the status from eksportuj is returned.
            var e = DB.GetDbEntity<T>(d.Idelementu, d.Typelementu);
            // Out values must be assigned before the early returns; -1 and an empty code mean
            // there is no external element.
            exxid = -1;
            exxkod = "";
            if (!sprawdz(e, out info))
                return (int)ExportStatus._Error;
            if (istnieje(e, out exxid, out exxkod))
                return (int)ExportStatus._OkEksportuj;
            return eksportuj(d.Idelementu, d.Kod, out info, out exxid, out exxkod);
        }

        public void Execute()
        {
            DB = new DB();
            // Settings load before the hooks below, which may read them. A missing ekspkonf or
            // konfimport row throws out of Execute.
            Ekspkonf = DB.PobierzEkspkonf(IdSystemOut);
            Konfimport = DB.Wczytaj<Konfimport>("select * from konfimport where idsystem = ?", IdSystemOut).First();
            L?.Info($"Eksport do systemu {SystemOut}:");
            OnLogEkspkonf();
            FK = OnGetFKConnector();

            var kolejka = DB.Wczytaj<Ekspdetail>("select * from ekspdetail where idsystem = ? and status = ?",
                IdSystemOut, (int)ExportStatus._DoEksportu);
            foreach (var d in kolejka)
            {
                string info = "", exxkod = "";
                // Status starts as _Error, so an unknown element type leaves the row in error with
                // empty info.
                int exxid = -1, status = (int)ExportStatus._Error;
                try
                {
                    // Invoices bypass EksportujElement, so their exxid and exxkod stay -1 and
                    // empty.
                    status = (ElementTyp)d.Typelementu switch
                    {
                        ElementTyp._Kontrahent => EksportujElement<Kontrahent>(d, SprawdzKontrahenta,
                            IstniejeKontrahent, EksportujKontrahenta, out info, out exxid, out exxkod),
                        ElementTyp._Towar => EksportujElement<Towar>(d, SprawdzTowar,
                            IstniejeTowar, EksportujTowar, out info, out exxid, out exxkod),
                        ElementTyp._Zamowienie => EksportujElement<Zamhead>(d, SprawdzZamowienie,
                            IstniejeZamowienie, EksportujZamowienie, out info, out exxid, out exxkod),
                        ElementTyp._Faktura => PobierzFakture(d.Idelementu, d.Kod, out info),
                        _ => status
                    };
                }
                catch (Exception ex)
                {
                    // An exception from any step is recorded on the row instead of stopping the
                    // loop.
                    status = (int)ExportStatus._Error;
                    info = ex.Message;
                }
                // Saved for every row. A row left in error no longer has status 0, so the next
                // queue read skips it.
                DB.ZapiszStatus(d.Id, status, info, exxid, exxkod);
                L?.Info($" {(ElementTyp)d.Typelementu} {d.Kod}: {(ExportStatus)status} {info}");
            }
        }
    }
}
