/*
 * Checks DbClass query behaviour on the sample dossier's DBF tables: scope against filter, deleted
 * records, prefix seeks within a scope, and an inner loop on a second alias inside an outer one.
 * Each test opens its tables through OpenDemo, which builds a fresh install. Queries are added by
 * name and can be reactivated later. Each selection is walked with MoveTop, SelectionEof and
 * MoveNext.
 */
using System;
using SolnoMex.Tools;
using Xunit;

namespace SolnoMex.Tests
{
    /// <summary>The DbClass rules the jobs rest on, on the sample dossier's tables.</summary>
    public class DbClassTests
    {
        /// <summary>
        /// Builds a new install on each call and opens each alias from DEMO_&lt;alias&gt;.DBF with
        /// its .CDX index in SHARED mode; the test stops at the first table that fails to open.
        /// </summary>
        private static DbClass OpenDemo(params string[] aliases)
        {
            string folder = new Install().Dir + "/data/DEMO/DEMO_";
            var db = new DbClass();
            foreach (string alias in aliases)
                Assert.True(db.FileOpenExternal(alias, folder + alias + ".DBF", "SHARED", folder + alias + ".CDX", false));
            return db;
        }

        private static int Count(DbClass db)
        {
            int n = 0;
            // Walks the whole active selection and asserts that the walked count equals
            // SelectionRecCount, so each count checks navigation and the reported total together.
            for (db.MoveTop(); !db.SelectionEof(); db.MoveNext()) n++;
            Assert.Equal(n, db.SelectionRecCount);
            return n;
        }

        [Fact]
        public void ScopeFilterAndDeletedRecords()
        {
            DbClass db = OpenDemo("ACT");
            // Scope from 550000 to 550000 on the GL tag; its count is the reference that the
            // filter and prefix queries below must match.
            db.AddQuery("ACT", "BYSCOPE", "GL", "", 0, "550000", "550000", "");
            int scoped = Count(db);
            db.AddQuery("ACT", "BYFILTER", "", "ACCOUNTGL = '550000'", 0, "", "", "");
            Assert.Equal(scoped, Count(db));
            // In xBase, = on strings compares as a prefix while == is exact, so this keeps
            // accounts starting with 55 other than exactly 55; matching the scoped count shows
            // 550000 is the only such account in ACT.
            db.AddQuery("ACT", "PREFIX", "", "ACCOUNTGL = '55' .AND. .NOT. ACCOUNTGL == '55'", 0, "", "", "");
            Assert.Equal(scoped, Count(db));
            // With ShowDeleted set to 1, the reactivated scope also yields deleted records, and
            // the sample holds exactly one deleted 550000 line.
            db.ShowDeleted = 1;
            db.ActivateQuery("BYSCOPE");
            Assert.Equal(scoped + 1, Count(db));
        }

        [Fact]
        public void SeekIsAPrefixSeekWithinScope()
        {
            DbClass db = OpenDemo("ACT");
            // Keys on this tag are the account padded to eight characters followed by the book
            // year, as the field read after the seek shows.
            db.AddQuery("ACT", "GL", "GL", "", 0, "", "", "");
            Assert.True(db.SeekKey("550000  2"));
            Assert.Equal("550000  ", db.sx_GetString("ACT->ACCOUNTGL"));
            Assert.Equal("2", db.GetFieldValue("BOOKYEAR"));
            // A failed seek leaves the selection at EOF, where a field read gives a blank value.
            Assert.False(db.SeekKey("550000  3"));
            Assert.True(db.SelectionEof());
            Assert.Equal("", db.GetFieldValue("ACCOUNTGL").ToString().Trim());
            // With the scope between '4' and '550000  1', book year 2 falls outside, so that seek
            // fails, while the shorter key 55 still finds a record inside.
            db.AddQuery("ACT", "Y1", "GL", "", 0, "4", "550000  1", "");
            Assert.False(db.SeekKey("550000  2"));
            Assert.True(db.SeekKey("55"));
        }

        [Fact]
        public void InnerLoopOnAnotherAliasKeepsTheOuterOne()
        {
            // Both loops share one DbClass; after the inner ACT query, ActivateAlias returns to
            // ACF with its record kept, so the outer MoveNext continues the account list.
            DbClass db = OpenDemo("ACF", "ACT");
            db.AddQuery("ACF", "ACCOUNTS", "GLNUMBER1", "", 0, "3", "3", "");
            int accounts = 0;
            for (db.MoveTop(); !db.SelectionEof(); db.MoveNext())
            {
                string number = db.sx_GetString("ACF->NUMBER");
                // Selects this account's lines in book year 1; the key is the eight-character
                // account number followed by 1.
                db.AddQuery("ACT", "LINES", "GL", "", 0, number + "1", number + "1", "");
                double debit = 0, credit = 0;
                for (db.MoveTop(); !db.SelectionEof(); db.MoveNext())
                {
                    double amount = db.GetDoubleValue("AMOUNTEUR");
                    // Positive amounts add to debit and negative ones to credit as positive sums,
                    // to match TOTDEB1 and TOTCRE1 to two decimals.
                    if (amount > 0) debit += amount; else credit -= amount;
                }
                db.ActivateAlias("ACF");
                Assert.Equal(number, db.sx_GetString("NUMBER"));
                Assert.Equal((double)db.sx_GetDouble("TOTDEB1"), debit, 2);
                Assert.Equal(db.GetDoubleValue("ACF->TOTCRE1"), credit, 2);
                accounts++;
            }
            // Scope '3' on the GLNUMBER1 tag holds 13 accounts in the sample.
            Assert.Equal(13, accounts);
        }
    }
}
