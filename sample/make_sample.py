#!/usr/bin/env python3
"""Writes the sample install: ObdaLin.ini, users.dbf and the dossier DEMO (two book years,
2023 and 2024, of 12 periods) with the index tag files of the DBF engine stand-in.

    python3 sample/make_sample.py [TARGET_DIR]      (default: sample/install beside this script)

users.dbf (SYSTEM row PATH) and ObdaLin.ini (WBSQL_Path) hold absolute paths of TARGET_DIR:
run it again with the folder where the install is to be used.  Standard library only; the
output depends only on TARGET_DIR.  Totals (ACF, CSF, ANF) are computed from the entries below.
"""
import os
import struct
import sys
from datetime import date, timedelta

CODE = "DEMO"
YEARS = {1: 2023, 2: 2024}          # book year number -> calendar year (BOOKYEAR field = "1"/"2")


# ---------------------------------------------------------------- writers
def dbf(path, fields, rows):
    """dBase III table. fields: (name, type C/N/D/L, length, decimals); rows: dicts, a row with
    "_deleted" True is written with the '*' flag. Missing values are blank. N values with decimals
    are given in hundredths (amounts in cents: 121000 is 1210.00)."""
    reclen = 1 + sum(f[2] for f in fields)
    out = bytearray(struct.pack("<BBBBIHH", 3, 124, 12, 31, len(rows), 32 + 32 * len(fields) + 1, reclen))
    out += bytes(17) + b"\x03" + bytes(2)                  # byte 29: Windows ANSI
    for name, typ, length, dec in fields:
        out += name.encode("ascii").ljust(11, b"\0") + typ.encode() + bytes(4) + bytes([length, dec]) + bytes(14)
    out += b"\r"
    for row in rows:
        out += b"*" if row.get("_deleted") else b" "
        for name, typ, length, dec in fields:
            v = row.get(name)
            if typ == "C":
                s = "" if v is None else str(v)
            elif typ == "N":
                s = ("%.*f" % (dec, (v or 0) / 100 if dec else (v or 0))).rjust(length)   # hundredths if dec
            elif typ == "D":
                s = v.strftime("%Y%m%d") if v else ""
            else:
                s = "T" if v else "F"
            b = s.encode("cp1252")
            assert len(b) <= length, (path, name, s)
            out += b.ljust(length, b" ")
    out += b"\x1a"
    with open(path, "wb") as fh:
        fh.write(out)


def cdx(path, tags):
    """Tag file of the engine stand-in: NAME<TAB>key expression<TAB>flags, one line a tag."""
    with open(path, "w", encoding="cp1252", newline="\n") as fh:
        for tag in tags:
            fh.write("\t".join((tag + ("",))[:3]) + "\n")


def table(folder, alias, fields, rows, tags):
    dbf(os.path.join(folder, "%s_%s.DBF" % (CODE, alias)), fields, rows)
    cdx(os.path.join(folder, "%s_%s.CDX" % (CODE, alias)), tags)


C = lambda n, l: (n, "C", l, 0)
N = lambda n, l=17, d=3: (n, "N", l, d)
D = lambda n: (n, "D", 8, 0)
L = lambda n: (n, "L", 1, 0)

# ---------------------------------------------------------------- users
RIGHTS_ADMIN = "1" + "0" * 39                 # [0]='1' administrator
RIGHTS_CLERK = "0" * 36 + "1" + "000"         # [36]='1' no access to confidential accounts
USERS = [  # NAME, CODESOC, PASSWORD, LANGUAGE, rights (PATH of user rows)
    ("ADMIN", CODE, "ADMIN2024", "F", RIGHTS_ADMIN),
    ("CLERK", CODE, "CLERK2024", "E", RIGHTS_CLERK),
]

# ---------------------------------------------------------------- reference tables
JOURNALS = [  # DBKID, DBKDESC, DBKTYPE, DBKTYPE2
    ("ACH", "Achats", "0", ""), ("NCA", "Notes de crédit achats", "1", ""),
    ("VEN", "Ventes", "2", ""), ("NCV", "Notes de crédit ventes", "3", ""),
    ("BNK", "Banque", "4", ""), ("OD", "Opérations diverses", "5", ""),
    ("SIMUL", "Simulations", "5", "6"),
]
DBKTYPE = {j[0]: j[2] for j in JOURNALS}

ACCOUNTS = [  # NUMBER, name FR (year 1), name NL, CATEGORY, DEBCREDFLT, extra
    ("100000", "Capital souscrit", "Geplaatst kapitaal", "BIL", "C", {}),
    ("140000", "Bénéfice reporté", "Overgedragen winst", "BIL", "C", {"CENTRALID": "REP67"}),
    ("400000", "Clients", "Klanten", "BIL", "D", {"ISTOMATCH": True}),
    ("411000", "TVA à récupérer", "Terug te vorderen btw", "BIL", "D", {}),
    ("440000", "Fournisseurs", "Leveranciers", "BIL", "C", {"ISTOMATCH": True}),
    ("451000", "TVA à payer", "Te betalen btw", "BIL", "C", {}),
    ("492000", "Charges à imputer", "Toe te rekenen kosten", "BIL", "C", {}),
    ("499000", "Compte d'attente", "Wachtrekening", "BIL", "D", {"INVISIBLE": True}),
    ("550000", "Banque", "Bank", "BIL", "D", {}),
    ("604000", "Achats de marchandises", "Aankopen handelsgoederen", "RES", "D", {"ZONANA1": "PROD"}),
    ("612000", "Fournitures de bureau", "Kantoorbenodigdheden", "RES", "D",
     {"ZONANA1": "ADMIN", "NAME12": "Fournitures et petit matériel"}),
    ("620000", "Rémunérations", "Bezoldigingen", "RES", "D", {"SECRET": True}),
    ("700000", "Ventes", "Verkopen", "RES", "C", {"ZONANA1": "VENTE"}),
]

PARTIES = [  # TYPE, NUMBER, NAME1, CIV, ADRESS1, ZIP, CITY, COUNTRY, LANG, CATEGORY, PAYCODE, VATNUMBER
    ("1", "C001", "Dupont & Fils", "SA", "Rue Neuve 12", "1000", "Bruxelles", "BE", "F", "NAT", "30J", "BE0401234567"),
    ("1", "C002", "Martin Électricité", "SPRL", "Place Saint-Lambert 3", "4000", "Liège", "BE", "F", "NAT", "30J", "BE0412345678"),
    ("1", "C003", "Janssens", "BV", "Veldstraat 45", "9000", "Gent", "BE", "N", "NAT", "CPT", "BE0423456789"),
    ("1", "C004", "Client supprimé", "", "", "", "", "BE", "F", "NAT", "", "", True),
    ("2", "F001", "Grossiste Lambert", "SA", "Chaussée de Louvain 200", "5000", "Namur", "BE", "F", "MARCH", "30J", "BE0434567890"),
    ("2", "F002", "Papeterie Moderne", "SPRL", "Meir 8", "2000", "Antwerpen", "BE", "N", "GEN", "60J", "BE0445678901"),
]

ANA_SECTIONS = [  # TYPE (plan), NUMBER, NAME1, NAME2, CATEGORY
    ("1", "ADMIN", "Administration", "Administratie", "IND"),
    ("1", "PROD", "Production", "Productie", "DIR"),
    ("1", "VENTE", "Service des ventes", "Verkoopdienst", "DIR"),
    ("2", "P01", "Projet Alpha", "Project Alpha", "DIR"),
    ("2", "P02", "Projet Beta", "Project Beta", "DIR"),
]

TABLE_ROWS = [  # TTYPE, TID, TDESC
    ("CIVILITY", "MR", "Monsieur"), ("CIVILITY", "MME", "Madame"), ("CIVILITY", "SA", "Société anonyme"),
    ("CIVILITY", "SPRL", "Société privée à resp. limitée"), ("CIVILITY", "BV", "Besloten vennootschap"),
    ("LANGUAGE", "F", "Français"), ("LANGUAGE", "N", "Néerlandais"), ("LANGUAGE", "E", "Anglais"),
    ("PAYCODE", "CPT", "Comptant"), ("PAYCODE", "30J", "30 jours date facture"), ("PAYCODE", "60J", "60 jours date facture"),
    ("CATGEN", "BIL", "Comptes de bilan"), ("CATGEN", "RES", "Comptes de résultats"),
    ("CATCUS", "NAT", "Clients nationaux"), ("CATCUS", "UE", "Clients Union européenne"),
    ("CATSUP", "MARCH", "Fournisseurs de marchandises"), ("CATSUP", "GEN", "Frais généraux"),
    ("CATANA", "DIR", "Sections directes"), ("CATANA", "IND", "Sections indirectes"),
    ("CATIMMO", "MAT", "Matériel"),
]

ZIPCODES = [("1000", "Bruxelles", "F"), ("1000", "Brussel", "N"), ("2000", "Antwerpen", "N"),
            ("4000", "Liège", "F"), ("5000", "Namur", "F"), ("9000", "Gent", "N")]
COUNTRIES = [("BE", "BEL", "Belgique", "NATIONAL", "BE", "EUR"), ("FR", "FRA", "France", "EU", "FR", "EUR"),
             ("NL", "NLD", "Pays-Bas", "EU", "NL", "EUR"), ("DE", "DEU", "Allemagne", "EU", "DE", "EUR"),
             ("US", "USA", "États-Unis", "OTHER", "", "USD")]
CURRENCIES = [("EUR", "Euro", 2, 100), ("BEF", "Franc belge", 0, 4033.99), ("USD", "Dollar US", 2, 108.5),
              ("GBP", "Livre sterling", 2, 85.5), ("CHF", "Franc suisse", 2, 95)]   # RATE in hundredths
VATCODES = [  # CODE, DESC1, DESC2, RATE (cents of %), TAX, ACCINV
    ("V21", "Ventes 21%", "Verkopen 21%", 2100, "S", "451000"), ("V06", "Ventes 6%", "Verkopen 6%", 600, "S", "451000"),
    ("V00", "Ventes exonérées", "Vrijgestelde verkopen", 0, "S", ""), ("A21", "Achats 21%", "Aankopen 21%", 2100, "P", "411000"),
]

# ---------------------------------------------------------------- entries
PARTY_ACCOUNT = {"1": "400000", "2": "440000"}
ENTRIES = []   # documents: dict(year, period, date, jnl, no, comment, lines, deleted)


def doc(year, period, day, jnl, no, comment, lines, deleted=False):
    """lines: (ACCOUNTGL, ACCOUNTRP, cents (debit > 0), extra dict); ana on a line: [(zon1, zon2, cents)]."""
    assert sum(l[2] for l in lines) == 0, (year, jnl, no)
    ENTRIES.append(dict(year=year, period=period, date=day, jnl=jnl, no=no, comment=comment,
                        lines=lines, deleted=deleted))


def invoice(year, period, day, jnl, no, party, account, base, rate, ana, match=""):
    """Sales (VEN/NCV, party C...) or purchase (ACH/NCA, party F...) invoice or credit note."""
    vat = base * rate // 100
    sales = jnl in ("VEN", "NCV")
    sign = (1 if sales else -1) * (-1 if jnl in ("NCV", "NCA") else 1)   # sign of the party line
    code = ("V%02d" if sales else "A%02d") % rate
    ptype = "1" if sales else "2"
    name = [p[2] for p in PARTIES if p[1] == party][0]
    what = {"VEN": "Facture", "NCV": "Note de crédit", "ACH": "Facture", "NCA": "Note de crédit"}[jnl]
    doc(year, period, day, jnl, no, "%s %s" % (what, name), [
        (PARTY_ACCOUNT[ptype], party, sign * (base + vat),
         dict(VATBASE=sign * base, VATTAX=sign * vat, VATCODE=code, DUEDATE=day + timedelta(30), MATCHNO=match)),
        (account, party, -sign * base, dict(VATCODE=code, ana=ana)),
        ("451000" if sales else "411000", party, -sign * vat, dict(VATCODE=code, VATBASE=-sign * base)),
    ])


def payment(year, period, day, no, party, cents, match=""):
    """Bank statement line: the customer pays (cents > 0) or the supplier is paid."""
    ptype = "1" if party.startswith("C") else "2"
    sign = -1 if ptype == "1" else 1
    doc(year, period, day, "BNK", no, "Paiement " + [p[2] for p in PARTIES if p[1] == party][0], [
        (PARTY_ACCOUNT[ptype], party, sign * cents, dict(MATCHNO=match)),
        ("550000", party, -sign * cents, {}),
    ])


d = date
# ---- book year 1 (2023)
doc(1, 1, d(2023, 1, 5), "BNK", 1, "Apport en capital", [("550000", "", 2000000, {}), ("100000", "", -2000000, {})])
invoice(1, 1, d(2023, 1, 15), "VEN", 1, "C001", "700000", 100000, 21, [("VENTE", "P01", -100000)], match="1")
invoice(1, 2, d(2023, 2, 10), "ACH", 1, "F001", "604000", 50000, 21, [("PROD", "P01", 50000)], match="2")
invoice(1, 3, d(2023, 3, 20), "VEN", 2, "C002", "700000", 200000, 21, [("VENTE", "P01", -120000), ("VENTE", "P02", -80000)], match="4")
payment(1, 4, d(2023, 4, 10), 2, "C001", 121000, match="1")
invoice(1, 5, d(2023, 5, 12), "ACH", 2, "F002", "612000", 20000, 21, [("ADMIN", "", 20000)], match="5")
payment(1, 6, d(2023, 6, 5), 3, "F001", 60500, match="2")
doc(1, 6, d(2023, 6, 30), "OD", 1, "Salaires premier semestre", [
    ("620000", "", 300000, dict(ana=[("ADMIN", "", 100000), ("PROD", "", 200000)])), ("550000", "", -300000, {})])
doc(1, 7, d(2023, 7, 14), "OD", 2, "Écriture annulée", [("612000", "", 99900, {}), ("550000", "", -99900, {})], deleted=True)
invoice(1, 9, d(2023, 9, 15), "VEN", 3, "C001", "700000", 300000, 21, [("VENTE", "P02", -300000)], match="3")
invoice(1, 10, d(2023, 10, 2), "NCV", 1, "C002", "700000", 20000, 21, [("VENTE", "P01", 20000)], match="4")
doc(1, 12, d(2023, 12, 29), "OD", 3, "Salaires second semestre", [
    ("620000", "", 300000, dict(ana=[("ADMIN", "", 100000), ("PROD", "", 200000)])), ("550000", "", -300000, {})])
doc(1, 99, d(2023, 12, 31), "OD", 4, "Charges à imputer", [
    ("612000", "", 8000, dict(ana=[("ADMIN", "", 8000)])), ("492000", "", -8000, {})])
# ---- book year 2 (2024)
doc(2, 1, d(2024, 1, 2), "OD", 1, "Extourne charges à imputer", [
    ("492000", "", 8000, {}), ("612000", "", -8000, dict(ana=[("ADMIN", "", -8000)]))])
invoice(2, 1, d(2024, 1, 20), "VEN", 1, "C003", "700000", 50000, 21, [("VENTE", "P02", -50000)])
payment(2, 2, d(2024, 2, 5), 1, "C001", 363000, match="3")
invoice(2, 2, d(2024, 2, 15), "ACH", 1, "F001", "604000", 100000, 21, [("PROD", "P02", 100000)])
payment(2, 3, d(2024, 3, 8), 2, "C002", 217800, match="4")
doc(2, 3, d(2024, 3, 29), "OD", 2, "Salaires premier trimestre", [
    ("620000", "", 320000, dict(ana=[("ADMIN", "", 120000), ("PROD", "", 200000)])), ("550000", "", -320000, {})])
invoice(2, 4, d(2024, 4, 11), "ACH", 2, "F002", "612000", 10000, 21, [("ADMIN", "", 10000)], match="5")
invoice(2, 6, d(2024, 6, 18), "VEN", 2, "C001", "700000", 400000, 21, [("VENTE", "P01", -250000), ("VENTE", "P02", -150000)])
payment(2, 6, d(2024, 6, 28), 3, "F002", 36300, match="5")


# ---------------------------------------------------------------- derived rows
def act_rows():
    rows = []
    for e in ENTRIES:
        for i, (gl, rp, cents, x) in enumerate(e["lines"], 1):
            doctype = "1" if gl == "400000" else "2" if gl == "440000" else "3"
            rows.append(dict(DOCTYPE=doctype, DBKCODE=e["jnl"], DBKTYPE=DBKTYPE[e["jnl"]], DOCNUMBER="%08d" % e["no"],
                             DOCORDER="%03d" % i, ACCOUNTGL=gl, ACCOUNTRP=rp, BOOKYEAR=str(e["year"]),
                             PERIOD="%02d" % e["period"], DATE=e["date"], DATEDOC=e["date"], DUEDATE=x.get("DUEDATE"),
                             COMMENT=e["comment"], AMOUNT=cents, AMOUNTEUR=cents, VATBASE=x.get("VATBASE", 0),
                             VATCODE=x.get("VATCODE", ""), VATTAX=x.get("VATTAX", 0), MATCHNO=x.get("MATCHNO", ""),
                             ISMATCHED=bool(x.get("MATCHNO")), ISPOSITIVE=cents > 0, _deleted=e["deleted"]))
    return rows


def ant_rows():
    rows = []
    for e in ENTRIES:
        for gl, rp, cents, x in e["lines"]:
            for n, (z1, z2, part) in enumerate(x.get("ana", []), 1):
                rows.append(dict(DBKCODE=e["jnl"], DBKTYPE=DBKTYPE[e["jnl"]], DOCNUMBER="%08d" % e["no"],
                                 BOOKYEAR=str(e["year"]), PERIOD="%02d" % e["period"], ACCOUNTGL=gl, DATE=e["date"],
                                 COMMENT=e["comment"][:10], AMOUNT=part, AMOUNTEUR=part, ISPOSITIVE=part > 0,
                                 LINEORDER=n, AMOUNTGL=cents, ZONANA1=z1, ZONANA2=z2, _deleted=e["deleted"]))
    return rows


def totals(rows, key):
    """{(key value, year): [debit cents, credit cents]} over the rows that are not deleted."""
    t = {}
    for r in rows:
        if not r.get("_deleted") and key(r):
            dc = t.setdefault((key(r), r["BOOKYEAR"]), [0, 0])
            dc[0 if r["AMOUNTEUR"] > 0 else 1] += abs(r["AMOUNTEUR"])
    return t


def with_totals(row, t, k):
    for y in "12":
        row["TOTDEB" + y], row["TOTCRE" + y] = t.get((k, y), [0, 0])
    return row


def perlib(year):
    cal = YEARS[year]
    names = ["Rép", "Jan", "Fév", "Mar", "Avr", "Mai", "Jun", "Jul", "Aoû", "Sep", "Oct", "Nov", "Déc", "Clô"]
    return "".join("%s %d" % (n, cal) for n in names)          # 14 slots of 8 characters


def perdate(year):
    cal = YEARS[year]
    return "".join(["%d0101" % cal] + ["%d%02d01" % (cal, m) for m in range(1, 13)] + ["%d1231" % cal])


def params():
    p = [("BOOKYEARCOUNT", "2")]
    for y, cal in YEARS.items():
        p += [("BOOKYEAR%d.SHORTLABEL" % y, str(cal)), ("BOOKYEAR%d.LONGLABEL" % y, "Exercice %d" % cal),
              ("BOOKYEAR%d.STATUS" % y, "OPEN"), ("BOOKYEAR%d.PERLIB" % y, perlib(y)),
              ("BOOKYEAR%d.PERDATE" % y, perdate(y)), ("BOOKYEAR%d.CURRENCY" % y, "EUR")]
    p += [("SIGGLPARAMZONECOUNT", "2"),
          ("SIGGLPARAMZONE1.PARAMS", "NAME=ZONANA1,TIT1=Centre de coût,TIT2=Kostenplaats,LEN=6,USRTYP=AT,USERTYP=C"),
          ("SIGGLPARAMZONE2.PARAMS", "NAME=ZONANA2,TIT1=Projet,TIT2=Project,LEN=4,USRTYP=AT,USERTYP=C"),
          ("SIGCSPARAMZONECOUNT", "1"),
          ("SIGCSPARAMZONE1.PARAMS", "NAME=REFEXT,TIT1=Référence externe,TIT2=Externe referentie,LEN=15,SIGTYP=11,USERTYP=C"),
          ("ISANA", "1"), ("ISASSET", "0"), ("ISINVOICE", "0"),
          ("SOCNAME", "Démo Comptabilité SPRL"), ("SOCADR1", "Rue de la Loi 16"), ("SOCZIP", "1000"),
          ("SOCCITY", "Bruxelles"), ("SOCCOUNTRY", "BE"), ("SOCVATNO", "BE0999888777")]
    rows = []
    for ident, value in p:          # VALUE holds up to 100 characters and must not end on a blank
        cut = min(len(value), 100)
        while value[cut - 1] == " ":
            cut -= 1
        rows.append(dict(ID=ident, VALUE=value[:cut], VALUEEXT=value[cut:]))
    return rows


# ---------------------------------------------------------------- main
def main(target):
    target = os.path.abspath(target)
    folder = os.path.join(target, "data", CODE)
    os.makedirs(folder, exist_ok=True)

    with open(os.path.join(target, "ObdaLin.ini"), "w", encoding="cp1252", newline="\r\n") as fh:
        fh.write("[Install]\nSerial=50000001\n\n[OfficeApi]\nWBSQL_Path=%s\n\n[Connection]\nTS=OFF\n" % target)

    users = [dict(NAME="SYSTEM", CODESOC=CODE, PASSWORD="", PATH=folder, LANGUAGE="F")]
    users += [dict(NAME=n, CODESOC=c, PASSWORD=p, PATH=r, LANGUAGE=lg) for n, c, p, lg, r in USERS]
    dbf(os.path.join(target, "users.dbf"), [C("NAME", 15), C("CODESOC", 15), C("PASSWORD", 15), C("PATH", 254),
                                           C("LANGUAGE", 1)], users)

    table(folder, "PARAM", [C("ID", 30), C("VALUE", 100), C("VALUEEXT", 254)], params(), [("ID", "UPPER(ID)")])

    act = act_rows()
    ant = ant_rows()
    gl_tot = totals(act, lambda r: r["ACCOUNTGL"])
    rp_tot = totals(act, lambda r: r["DOCTYPE"] + r["ACCOUNTRP"] if r["DOCTYPE"] in "12" else None)

    acf = [with_totals(dict(TYPE="3", NUMBER=n, NAME11=fr, NAME21=nl, NAME12=x.get("NAME12", fr), NAME22=nl,
                            ISINBY1=True, ISINBY2=True, CATEGORY=cat, DEBCREDFLT=dc, CURRENCY="EUR",
                            **{k: v for k, v in x.items() if k != "NAME12"}), gl_tot, n)
           for n, fr, nl, cat, dc, x in ACCOUNTS]
    tot_fields = [N(f + y) for y in "12" for f in ("TOTDEB", "TOTCRE", "TOTDEBTMP", "TOTCRETMP")]
    table(folder, "ACF", [C("TYPE", 1), C("NUMBER", 8), C("NAME11", 40), C("NAME21", 40), C("NAME12", 40),
                          C("NAME22", 40), L("ISINBY1"), L("ISINBY2"), C("CATEGORY", 5), C("DEBCREDFLT", 1),
                          L("ISTOMATCH"), C("CENTRALID", 7), L("ISLOCKED"), L("ISPRINTSUM"), C("VATCODE", 10),
                          C("CURRENCY", 3), L("CNCYONLY")] + tot_fields +
          [N("TOTCUR1"), N("TOTCUR2"), C("MEMOTYPE", 1), L("ISDOC"), L("SECRET"), L("INVISIBLE"),
           C("ZONANA1", 6), C("ZONANA2", 4)], acf,
          [("GLNUMBER1", "TYPE+NUMBER"), ("GLNUMBER2", "TYPE+NUMBER"),
           ("GLCENTRAL1", "CENTRALID+NUMBER"), ("GLCENTRAL2", "CENTRALID+NUMBER")])

    csf = [with_totals(dict(TYPE=p[0], NUMBER=p[1], NAME1=p[2], CIVNAME1=p[3], ADRESS1=p[4], ZIPCODE=p[5],
                            CITY=p[6], COUNTRY=p[7], LANG=p[8], CATEGORY=p[9], PAYCODE=p[10], VATNUMBER=p[11],
                            VATCAT="1", CENTRAL=PARTY_ACCOUNT[p[0]], CURRENCY="EUR", REFEXT="EXT-" + p[1],
                            _deleted=len(p) > 12), rp_tot, p[0] + p[1]) for p in PARTIES]
    table(folder, "CSF", [C("NUMBER", 10), C("TYPE", 1), C("NAME1", 40), C("NAME2", 40), C("CIVNAME1", 6),
                          C("CIVNAME2", 6), C("ADRESS1", 40), C("ADRESS2", 40), C("VATCAT", 1), C("COUNTRY", 2),
                          C("VATNUMBER", 17), C("PAYCODE", 4), C("TELNUMBER", 17), C("FAXNUMBER", 17),
                          C("BNKACCNT", 14), C("ZIPCODE", 10), C("CITY", 30), C("DEFLTPOST", 10), C("LANG", 1),
                          C("CATEGORY", 5), C("CENTRAL", 8), C("VATCODE", 10), C("CURRENCY", 3),
                          C("LASTREMLEV", 1), D("LASTREMDAT")] + tot_fields +
          [L("ISLOCKED"), C("MEMOTYPE", 1), L("ISDOC"), L("INVISIBLE"), C("REFEXT", 15)], csf,
          [("NUMBER", "TYPE+NUMBER")])

    table(folder, "ACT", [C("DOCTYPE", 1), C("DBKCODE", 6), C("DBKTYPE", 1), C("DOCNUMBER", 8), C("DOCORDER", 3),
                          C("OPCODE", 5), C("ACCOUNTGL", 8), C("ACCOUNTRP", 10), C("BOOKYEAR", 1), C("PERIOD", 2),
                          D("DATE"), D("DATEDOC"), D("DUEDATE"), C("COMMENT", 40), C("COMMENTEXT", 35),
                          N("AMOUNT"), N("AMOUNTEUR"), N("VATBASE"), C("VATCODE", 6), N("CURRAMOUNT"),
                          C("CURRCODE", 3), N("CUREURBASE"), N("VATTAX"), C("VATIMPUT", 6), N("CURRATE", 8, 5),
                          N("REMINDLEV", 1, 0), C("MATCHNO", 8), D("OLDDATE"), L("ISMATCHED"), L("ISLOCKED"),
                          L("ISIMPORTED"), L("ISPOSITIVE"), L("ISTEMP"), C("MEMOTYPE", 1), L("ISDOC"),
                          C("DOCSTATUS", 1)], act,
          [("GL", "ACCOUNTGL+BOOKYEAR+PERIOD"), ("GLCUSTSUPP", "DOCTYPE+ACCOUNTRP+BOOKYEAR+PERIOD"),
           ("JNL", "DBKCODE+BOOKYEAR")])

    table(folder, "DBK", [C("DBKID", 6), C("DBKDESC", 40), C("DBKTYPE", 1), C("DBKTYPE2", 1), C("DBKEXT", 1),
                          C("DBKOPT", 100), C("DBKBEGEXP", 2), C("DBKENDEXP", 10), L("DBKLOCKED")],
          [dict(DBKID=i, DBKDESC=t, DBKTYPE=k, DBKTYPE2=k2) for i, t, k, k2 in JOURNALS],
          [("ID", "DBKTYPE+DBKID"), ("JNL", "DBKID")])

    table(folder, "TABLE", [C("TTYPE", 10), C("TID", 5), C("TDESC", 35)],
          [dict(TTYPE=a, TID=b, TDESC=c) for a, b, c in TABLE_ROWS], [("IDCAT", "TTYPE+TID")])

    ana_tot = {}
    for plan in "12":
        ana_tot.update({(plan + k, y): v for (k, y), v in totals(ant, lambda r: r["ZONANA" + plan].strip()).items()})
    table(folder, "ANF", [C("TYPE", 1), C("NUMBER", 10), C("NAME1", 40), C("NAME2", 40), C("CATEGORY", 5),
                          L("ISLOCKED"), C("MEMOTYPE", 1), C("EXPRESSION", 100), N("TOTDEBREP"), N("TOTCREREP"),
                          N("TOTDEB1"), N("TOTCRE1"), N("TOTDEB2"), N("TOTCRE2")],
          [with_totals(dict(TYPE=t, NUMBER=n, NAME1=a, NAME2=b, CATEGORY=c), ana_tot, t + n)
           for t, n, a, b, c in ANA_SECTIONS], [("NUMBER", "TYPE+NUMBER")])

    table(folder, "ANT", [C("DBKCODE", 6), C("DBKTYPE", 1), C("DOCNUMBER", 8), C("BOOKYEAR", 1), C("PERIOD", 2),
                          C("ACCOUNTGL", 8), D("DATE"), C("COMMENT", 10), N("AMOUNT"), N("AMOUNTEUR"),
                          C("MATCHNO", 8), D("OLDDATE"), L("ISMATCHED"), L("ISLOCKED"), L("ISIMPORTED"),
                          L("ISPOSITIVE"), L("ISTEMP"), C("MEMOTYPE", 1), L("ISDOC"), N("LINEORDER", 3, 0),
                          N("AMOUNTGL"), C("ZONANA1", 6), C("ZONANA2", 4)], ant,
          [("GLANA1", "ZONANA1+BOOKYEAR+PERIOD"), ("GLANA2", "ZONANA2+BOOKYEAR+PERIOD")])

    table(folder, "ZIPCODE", [C("ZIPCODEID", 10), C("CITY", 30), C("LANGUAGE", 1)],
          [dict(ZIPCODEID=z, CITY=c, LANGUAGE=lg) for z, c, lg in ZIPCODES], [("ID", "ZIPCODEID+CITY")])
    table(folder, "COUNTRY", [C("COUNTRYID", 3), C("COUNTRYISO", 3), C("NAME", 35), C("CATEGORY", 9),
                              C("INTRACODE", 9), C("CURRENCYID", 3)],
          [dict(zip(("COUNTRYID", "COUNTRYISO", "NAME", "CATEGORY", "INTRACODE", "CURRENCYID"), c)) for c in COUNTRIES],
          [("ID", "COUNTRYID")])
    table(folder, "CURRENCY", [C("CURRENCYID", 3), C("NAME", 40), N("DECNUM", 2, 0), D("RATE_DATE"),
                               N("RATE", 18, 9), L("CURRINS")],
          [dict(CURRENCYID=c, NAME=n, DECNUM=dn, RATE_DATE=d(2024, 1, 1), RATE=r, CURRINS=c == "EUR")
           for c, n, dn, r in CURRENCIES], [("ID", "CURRENCYID")])
    table(folder, "CODEVAT", [C("CODE", 6), C("USRCODE1", 5), C("USRCODE2", 5), N("RATE", 6, 2), C("TREELEVEL", 10),
                              D("DATE_BEG"), D("DATE_END"), C("TREELIB1", 60), C("TREELIB2", 60), C("DESC1", 40),
                              C("DESC2", 40), C("TAX", 1), L("TOVER"), C("ICOM", 1), L("ISTAT"), C("BASE_INV", 12),
                              C("TAX_INV", 12), C("BASE_CN", 12), C("TAX_CN", 12), C("ACCINV", 8), C("ACCINV2", 8),
                              C("ACCCN1", 8), C("ACCCN2", 8), C("DEFCLASS", 40), L("DED"), C("BASEFORM", 50),
                              C("TAXFORM", 50), C("RESUME1", 250), C("RESUME2", 250)],
          [dict(CODE=c, DESC1=a, DESC2=b, RATE=r, TAX=t, ACCINV=acc, ACCCN1=acc, DATE_BEG=d(2000, 1, 1), DED=t == "P")
           for c, a, b, r, t, acc in VATCODES], [("ID", "CODE")])
    print("sample install written to " + target)


if __name__ == "__main__":
    main(sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "install"))
