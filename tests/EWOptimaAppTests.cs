/*
 * Tests the Optima exporter end to end against databases built with sqlite3 in a fresh temp
 * directory, and also tests its export parameter checks on their own. The first test seeds both
 * databases from the bundled SQL scripts, runs Execute once, and compares each queue row's status
 * and message plus the printed file's header.
 */
using System.Diagnostics;
using EWOptima;
using GoNetCommon.Entities;
using Xunit;

public class EWOptimaAppTests
{
    //sqlite3 baza polecenia…
    static string Sqlite(params string[] argumenty)
    {
        // Runs the sqlite3 command-line tool and returns its standard output. The first argument
        // is the database, followed by dot-commands or SQL.
        return Process.Start(new ProcessStartInfo("sqlite3", argumenty) { RedirectStandardOutput = true })!.StandardOutput.ReadToEnd();
    }

    [Fact]
    public void Execute_DrukujeFaktureSprzedazy_PozostalymElementomDajeBlad()
    {
        // Each run gets its own empty working directory, where gonet.db and optima.db are created.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        var wydruki = Directory.CreateDirectory("wydruki").FullName;
        Sqlite("optima.db", $".read '{AppContext.BaseDirectory}optima.sql'", "insert into dokumenty values (11, 'FS/1'), (12, 'FS/2');");
        // Fakhead rows 2 to 6 each break one rule: type 2, the third flag set, the fourth flag
        // set, document FS/9 missing from Optima, and source id 99 against Optima's 12 for FS/2.
        Sqlite("gonet.db", $".read '{AppContext.BaseDirectory}gonet.sql'", $@"
            insert into ekspkonf values (2, 'FIRMA', '/opt/optima', 'ADMIN');
            insert into ekspparam values (2, 'EKSPORT_KATALOG', '{wydruki}'), (2, 'EKSPORT_IDWYDRUK', '7');
            insert into konfimport values (2, 'Optima', 'optima.db', 5, 'A');
            insert into fakhead values (1, 1, 0, 0, 'FS/1', 5, 'A', 11), (2, 2, 0, 0, 'FZ/1', 5, 'A', 11),
                (3, 1, 1, 0, 'FS/1', 5, 'A', 11), (4, 1, 0, 1, 'FS/1', 5, 'A', 11),
                (5, 1, 0, 0, 'FS/9', 5, 'A', 19), (6, 1, 0, 0, 'FS/2', 5, 'A', 99);
            insert into kontrahent values (1);
            insert into zamhead values (1);
            insert into ekspdetail (idsystem, typelementu, idelementu, kod) values (2, 4, 1, 'F1'), (2, 4, 2, 'F2'),
                (2, 4, 3, 'F3'), (2, 4, 4, 'F4'), (2, 4, 5, 'F5'), (2, 4, 6, 'F6'), (2, 1, 1, 'K1'), (2, 2, 1, 'T1'), (2, 3, 1, 'Z1');");

        new EWOptimaApp().Execute();

        // One expected line per queue row, in id order. Only F1 succeeds. K1 and Z1 fail with
        // empty messages, and T1 fails with the missing-goods message.
        Assert.Equal(new[] {
            $"1|{wydruki}/FS_1.txt",
            "2|pobieranie możliwe jest tylko dla faktur sprzedażowych!",
            "2|pobieranie możliwe jest tylko dla faktur (nie dla korekt)!",
            "2|pobieranie możliwe jest tylko dla zwykłych faktur (nie dla zaliczkowych i proform)!",
            "2|nie znaleziono dokumentu FS/9 w systemie FK!",
            "2|id faktury w GoNet różni się od id faktury w systemie zewnętrznym!",
            "2|", "2|nieokreślony towar!", "2|" },
            Sqlite("gonet.db", "select status, statusinfo from ekspdetail order by id;").TrimEnd().Split('\n'));
        Assert.StartsWith("Wydruk 7: dokument 11", File.ReadAllText($"{wydruki}/FS_1.txt"));
    }

    [Fact]
    public void SprawdzParametryEksportu_OdrzucaBrakujaceParametry()
    {
        // The checks run in order and stop at the first failure: the directory setting, whether
        // that directory exists, then the print id.
        var app = new EWOptimaApp { Ekspkonf = new Ekspkonf() };
        Assert.False(app.SprawdzParametryEksportu(out var err));
        Assert.Equal("nieokreślony parametr: EKSPORT_KATALOG", err);

        app.Ekspkonf.Parametry["EKSPORT_KATALOG"] = "/nie/ma";
        Assert.False(app.SprawdzParametryEksportu(out err));
        Assert.Equal("katalog \"/nie/ma\" nie istnieje", err);

        app.Ekspkonf.Parametry["EKSPORT_KATALOG"] = "/";
        Assert.False(app.SprawdzParametryEksportu(out err));
        Assert.Equal("nieokreślony parametr: EKSPORT_IDWYDRUK", err);
    }
}
