-- GoNet's database for SQLite: the tables and columns that EWOptima uses.
CREATE TABLE ekspkonf (idsystem INTEGER PRIMARY KEY, serwer TEXT, sciezka TEXT, login TEXT);
CREATE TABLE ekspparam (idsystem INTEGER, nazwa TEXT, wartosc TEXT);
CREATE TABLE konfimport (idsystem INTEGER PRIMARY KEY, serwer TEXT, sciezka TEXT, typprogramu INTEGER, wersjazrodla TEXT);
CREATE TABLE ekspdetail (id INTEGER PRIMARY KEY, idsystem INTEGER, typelementu INTEGER, idelementu INTEGER, kod TEXT,
  status INTEGER DEFAULT 0, statusinfo TEXT, exxid INTEGER, exxkod TEXT);
CREATE TABLE kontrahent (id INTEGER PRIMARY KEY);
CREATE TABLE towar (id INTEGER PRIMARY KEY);
CREATE TABLE zamhead (id INTEGER PRIMARY KEY);
CREATE TABLE fakhead (id INTEGER PRIMARY KEY, idtypu INTEGER, idkorygowanej INTEGER, idrodzaj INTEGER, numer_str TEXT,
  typprogramu INTEGER, wersjazrodla TEXT, idzrodla INTEGER);
