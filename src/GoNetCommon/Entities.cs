/*
 * Plain data classes filled by DB.Wczytaj, so their property names must match table column names.
 * The empty classes receive no column values, so loading one only shows whether its row exists.
 * Fakhead.IdOut gives an invoice's id in its source program, and Ekspkonf.GetParam reads a named
 * setting with a fallback.
 */
namespace GoNetCommon.Entities
{
    public class Kontrahent { }

    public class Towar { }

    public class Zamhead { }

    public class Ekspdetail
    {
        public int Id { get; set; }
        public int Idelementu { get; set; }
        public int Typelementu { get; set; }
        public string Kod { get; set; }
    }

    public class Fakhead
    {
        public int Idtypu { get; set; }
        public int Idkorygowanej { get; set; }
        public int Idrodzaj { get; set; }
        public string Numer_str { get; set; }
        public int Typprogramu { get; set; }
        public string Wersjazrodla { get; set; }
        public int Idzrodla { get; set; }

        //id faktury w programie, z którego ją zaimportowano; -1, gdy to inny program
        public int IdOut(int typprogramu, string wersjazrodla)
        {
            // Example: Typprogramu 5 and Wersjazrodla "A" both match the import settings, so
            // Idzrodla is returned (11 in the tests). Any mismatch gives -1.
            return Typprogramu == typprogramu && Wersjazrodla == wersjazrodla ? Idzrodla : -1;
        }
    }

    public class Ekspkonf
    {
        public string Serwer { get; set; }
        public string Sciezka { get; set; }
        public string Login { get; set; }
        /// <summary>
        /// Filled from ekspparam rows by DB.PobierzEkspkonf. Keys compare case-sensitively.
        /// </summary>
        public Dictionary<string, string> Parametry { get; } = new();

        public string GetParam(string nazwa, string domyslna)
        {
            return Parametry.TryGetValue(nazwa, out var wartosc) ? wartosc : domyslna;
        }
    }

    public class Konfimport
    {
        public string Serwer { get; set; }
        public string Sciezka { get; set; }
        public int Typprogramu { get; set; }
        public string Wersjazrodla { get; set; }
    }
}
