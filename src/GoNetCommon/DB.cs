/*
 * Keeps one ODBC connection to the GoNet DSN, opened in the constructor and shared by every query.
 * Queries bind their arguments by position. Wczytaj maps rows to objects, and GetDbEntity and
 * PobierzEkspkonf build on it. ZapiszStatus writes an export result back to a queue row.
 */
using System.Data.Odbc;
using System.Reflection;
using GoNetCommon.Entities;

namespace GoNetCommon
{
    /// <summary>
    /// Stored as ints in ekspdetail.status: 0 means queued, 1 success and 2 error.
    /// </summary>
    public enum ExportStatus { _DoEksportu, _OkEksportuj, _Error }

    public enum ElementTyp { _Kontrahent = 1, _Towar, _Zamowienie, _Faktura }

    public enum FakheadTyp { _Sprzedaz = 1 }

    //baza danych GoNet, otwierana przez alias ODBC GoNet
    public class DB
    {
        private readonly OdbcConnection _polaczenie = new("DSN=GoNet");

        public DB()
        {
            _polaczenie.Open();
        }

        /// <summary>
        /// ODBC binds by position, so the arguments must follow the order of the ? markers.
        /// </summary>
        private OdbcCommand Polecenie(string sql, params object[] parametry)
        {
            var cmd = new OdbcCommand(sql, _polaczenie);
            foreach (var p in parametry)
                cmd.Parameters.AddWithValue("", p);
            return cmd;
        }

        //wiersze zapytania jako nowe T (kolumny do właściwości o tej samej nazwie)
        public List<T> Wczytaj<T>(string sql, params object[] parametry) where T : new()
        {
            var lista = new List<T>();
            using var r = Polecenie(sql, parametry).ExecuteReader();
            while (r.Read())
            {
                var e = new T();
                for (int i = 0; i < r.FieldCount; i++)
                {
                    var p = typeof(T).GetProperty(r.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (p != null && !r.IsDBNull(i))
                        p.SetValue(e, Convert.ChangeType(r.GetValue(i), p.PropertyType));
                }
                lista.Add(e);
            }
            return lista;
        }

        //null, gdy elementu nie ma
        public T GetDbEntity<T>(int id, int typ) where T : new()
        {
            // The table is named after the class, for example Fakhead. When no row matches, the
            // result is default(T).
            return Wczytaj<T>($"select * from {typeof(T).Name} where id = ?", id).FirstOrDefault();
        }

        public Ekspkonf PobierzEkspkonf(int idsystem)
        {
            // First throws when the system has no ekspkonf row. A repeated parameter name keeps
            // the last value read.
            var k = Wczytaj<Ekspkonf>("select * from ekspkonf where idsystem = ?", idsystem).First();
            using var r = Polecenie("select nazwa, wartosc from ekspparam where idsystem = ?", idsystem).ExecuteReader();
            while (r.Read())
                k.Parametry[r.GetString(0)] = r.GetString(1);
            return k;
        }

        public void ZapiszStatus(int id, int status, string info, int exxid, string exxkod)
        {
            Polecenie("update ekspdetail set status = ?, statusinfo = ?, exxid = ?, exxkod = ? where id = ?",
                status, info, exxid, exxkod, id).ExecuteNonQuery();
        }
    }
}
