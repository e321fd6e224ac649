// Stand-in for the Optima application (not on these machines): a login, and a print that writes
// a text file built from what it is asked to print.
namespace OptimaConnectorLib
{
    public class OptimaAplikacja
    {
        private readonly string _baza, _login;

        //logowanie do bazy baza
        public OptimaAplikacja(string sciezka, string baza, string login)
        {
            _baza = baza;
            _login = login;
        }

        //drukuje dokument wydrukiem idwydruku do pliku nazwa w katalogu; zwraca ścieżkę pliku
        public string Drukuj(int iddokumentu, string idwydruku, string katalog, string nazwa)
        {
            var plik = Path.Combine(katalog, nazwa + ".txt");
            File.WriteAllText(plik, $"Wydruk {idwydruku}: dokument {iddokumentu} {nazwa}, baza {_baza}, operator {_login}\n");
            return plik;
        }
    }
}
