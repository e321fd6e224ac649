-- Stand-in for Optima's database (not on these machines): its documents, as GetIdFaktury reads them.
CREATE TABLE dokumenty (id INTEGER PRIMARY KEY, numer TEXT);
