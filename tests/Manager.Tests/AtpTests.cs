/*
 * Checks Main's Atp list and the repository's reads of carrier data against the CRM database. Each
 * test first truncates and refills, through Db.Crm, the tables it reads. The first two tests go
 * through Main: paging set by PageSizeAtp, then a search on tab 4. The third calls DataRepository
 * directly for requisites, steps, the client's phone and a stored scan.
 */
using System.Linq;
using System.Threading.Tasks;
using Manager.Model;
using Manager.VewModel;
using Xunit;

namespace Manager.Tests
{
    public class AtpTests
    {
        private static void ThreeCarriers()
        {
            Db.Crm("TRUNCATE clients; TRUNCATE client_requisites;" +
                   "INSERT INTO clients (id, phone) VALUES (1, '9001112233'), (2, '9004445566'), (3, '9007778899');" +
                   "INSERT INTO client_requisites (client_id, full_name, inn) VALUES " +
                   "(1, 'ООО Первый', '2301000001'), (2, 'ООО Второй', '2301000002'), (3, 'ООО Третий', '2301000003')");
        }

        [Fact]
        public async Task AtpPageShowsNewestCarriersAndTheCount()
        {
            ThreeCarriers();
            var main = new Main { PageSizeAtp = 2 };

            await main.LoadAtp(false);

            // With page size 2 and client ids 1 to 3, the first page holds ids 3 and 2, newest
            // first. InfoText still counts all three rows.
            Assert.Equal(new[] { 3, 2 }, main.AtpTableData.Select(x => x.Index));
            // The stored ten digits 9007778899 come back with an 8 in front, under the full name
            // from client_requisites.
            Assert.Equal("ООО Третий\nтелефон: 89007778899", main.AtpTableData[0].Column2);
            Assert.Equal("Показано 1–2 из 3", main.InfoText);
        }

        [Fact]
        public async Task AtpSearchFindsByPhoneInAnyFormAndByInn()
        {
            ThreeCarriers();
            var main = new Main();

            // The text carries +7, brackets and dashes, yet it finds client 2, whose phone is
            // stored as the bare 9004445566.
            await main.Search(new SearchConditions { Tab = 4, Text = "+7 (900) 444-55-66" });
            Assert.Equal(new[] { 2 }, main.AtpTableData.Select(x => x.Index));

            await main.Search(new SearchConditions { Tab = 4, Text = "2301000003" });
            Assert.Equal(new[] { 3 }, main.AtpTableData.Select(x => x.Index));
        }

        [Fact]
        public async Task PassportDataAndScansOfACarrier()
        {
            Db.Crm("TRUNCATE clients; TRUNCATE client_requisites; TRUNCATE image_storage; TRUNCATE client_steps;" +
                   "INSERT INTO clients (id, phone) VALUES (5, '9001112233');" +
                   "INSERT INTO client_requisites (client_id, short_name, bank_bik, scans) VALUES (5, 'Первый', '040349602', 4);" +
                   "INSERT INTO client_steps (client_id, steps) VALUES (5, 1)");
            // A 3 by 4 PNG stored as type 2 for client 5 lets GetScan(5, 2) return it and leaves
            // GetScan(5, 1) with null.
            Db.Crm("INSERT INTO image_storage (client_id, type, content) VALUES (5, 2, @p0)", Db.Png(3, 4));
            var repository = new DataRepository();

            var requisites = await repository.GetQuaratraClientRequisites(5);
            Assert.Equal("Первый", requisites.ShortName);
            Assert.Equal("040349602", requisites.BankBik);
            // The test expects a scans value of 4 to report document 2 as present, and a steps
            // value of 1 to report step 0.
            Assert.True(requisites.GetStatusDoc(2));
            Assert.True((await repository.GetClientsSteps(5)).GetStep(0));
            Assert.Equal("9001112233", (await repository.GetQuaratraClient(5)).Phone);

            var scan = await repository.GetScan(5, 2);
            Assert.Equal(3, scan.Width);
            Assert.Equal(4, scan.Height);
            Assert.Null(await repository.GetScan(5, 1));
        }
    }
}
