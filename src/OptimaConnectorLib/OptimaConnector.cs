/*
 * Connector to Optima that uses the Ekspkonf and Konfimport set on it. GetIdFaktury looks up a
 * document number over ODBC in the database that Konfimport names. PobierzFakture prints an
 * invoice through OptimaAplikacja into the configured directory.
 */
using System.Data.Odbc;
using GoNetCommon.Entities;
using GoNetEksport;

namespace OptimaConnectorLib
{
    public class OptimaConnector : FKConnector
    {
        //id dokumentu o numerze numer w bazie Optimy; 0, gdy go nie ma
        public int GetIdFaktury(string numer)
        {
            using var polaczenie = new OdbcConnection($"DSN={Konfimport.Serwer};Database={Konfimport.Sciezka}");
            polaczenie.Open();
            var cmd = new OdbcCommand("select id from dokumenty where numer = ?", polaczenie);
            cmd.Parameters.AddWithValue("", numer);
            // With no matching row ExecuteScalar returns null, so the result is 0.
            return Convert.ToInt32(cmd.ExecuteScalar() ?? 0);
        }

        //drukuje fakturę w Optimie; w info ścieżka pliku albo błąd
        public bool PobierzFakture(Fakhead f, ref string info)
        {
            try
            {
                // Numer_str FS/1 becomes the file name FS_1, because a slash would be read as a
                // path separator. A failure returns false with the message in info.
                info = new OptimaAplikacja(Ekspkonf.Sciezka, Ekspkonf.Serwer, Ekspkonf.Login).Drukuj(
                    f.IdOut(Konfimport.Typprogramu, Konfimport.Wersjazrodla), Ekspkonf.GetParam("EKSPORT_IDWYDRUK", ""),
                    Ekspkonf.GetParam("EKSPORT_KATALOG", ""), f.Numer_str.Replace('/', '_'));
                return true;
            }
            catch (Exception ex)
            {
                info = ex.Message;
                return false;
            }
        }
    }
}
