using System.Linq;
using System.Threading.Tasks;
using LanvoTo.Services;
using Xamarin.Forms;
using Xunit;

namespace LanvoTo.Tests
{
    public class HistoryAndScanTests : AppTest
    {
        const string Cup = "8809990003011";

        public HistoryAndScanTests()
        {
            Exec("DELETE FROM r_rackni WHERE location LIKE 'T-H-%'");
            Exec("REPLACE INTO c_product (prodcode, barcode, prodname, maincategory, speccode, shape, gb) VALUES " +
                 "('T-HI-A', '8809990003011', 'History Cup', 'Cups', 'HT-1', 'BOX', 'YES'), ('T-HI-B', '8809990003028', 'History Lid', 'Lids', 'HT-2', 'BOX', 'YES')");
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo, wdate) VALUES " +
                 "('T-H-01', 'T-HI-A', '8809990003011', 7, 'kim', '코스트코', 'first', '2026-02-01 08:00'), ('T-H-01', 'T-HI-B', '8809990003028', 4, 'lee', '구분없음', 'lid', '2026-02-02 09:30'), " +
                 "('T-H-02', 'T-HI-A', '8809990003011', -2, 'kim', '구분없음', 'out', '2026-02-03 10:15')");
        }

        [Fact]
        public void History_ListsNewestFirst_FilteredByLocationAndProduct()
        {
            Open<Search_History>("F_History");

            Screen.Type("E_SearchL", " t-h-0");
            Screen.Unfocus();
            Assert.Equal("T-H-0", Text("E_SearchL"));
            Screen.Click("검색");
            Assert.Equal(new[]
            {
                "| 2026-02-03 10:15 | T-H-02 | -2 | Cups | History Cup | HT-1 | kim | 구분없음 | out",
                "| 2026-02-02 09:30 | T-H-01 | 4 | Lids | History Lid | HT-2 | lee | 구분없음 | lid",
                "| 2026-02-01 08:00 | T-H-01 | 7 | Cups | History Cup | HT-1 | kim | 코스트코 | first",
            }, Rows());

            Screen.Type("E_SearchP", Cup);
            Screen.Unfocus();
            Assert.Equal(new[] { "T-H-02", "T-H-01" }, Rows().Select(r => r.Split(" | ")[1]));
            Assert.Null(Screen.Popup);
        }

        [Fact]
        public void History_ShowsTheLast100Bookings()
        {
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo, wdate) " +
                 "SELECT 'T-H-09', 'T-HI-A', '8809990003011', seq, 'kim', '', '', TIMESTAMP('2026-03-01') + INTERVAL seq MINUTE FROM seq_1_to_105");
            Open<Search_History>("F_History");

            Screen.Type("E_SearchL", "T-H-09");
            Screen.Click("검색");

            string[] quantities = Rows().Select(r => r.Split(" | ")[2]).ToArray();
            Assert.Equal(100, quantities.Length);
            Assert.Equal("105", quantities[0]);
            Assert.Equal("6", quantities[99]);
        }

        [Fact]
        public void History_OtherProductText_OpensThePicker_WhoseChoiceFillsTheField()
        {
            Open<Search_History>("F_History");

            Screen.Type("E_SearchP", "History");
            Screen.Unfocus();
            Screen.WaitFor(() => Screen.Popup is Pop_Search);
            Assert.Equal(new[] { "| Cups | History Cup | 8809990003011 | HT-1", "| Lids | History Lid | 8809990003028 | HT-2" }, Rows().Where(r => r.Contains("History")));

            Screen.Select("CV_SearchP", 1);
            Screen.WaitFor(() => Screen.Popup == null);
            Assert.Equal("8809990003028", Text("E_SearchP"));
            Screen.Click("검색");
            Assert.Equal(new[] { "T-H-01" }, Rows().Select(r => r.Split(" | ")[1]));
        }

        [Fact]
        public void Scanning_FillsTheFieldsFromTheCamera_OnlyForABarcode()
        {
            Open<Search_History>("F_History");

            Screen.Click("위치 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            Screen.TapOutside();
            Screen.WaitFor(() => Screen.Popup == null);
            Assert.Equal("", Common_Datas.Search_Location);
            Assert.True(string.IsNullOrEmpty(Text("E_SearchL")));

            Screen.Click("위치 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            Assert.False(ShowCamera(null));
            Assert.True(ShowCamera("T-H-01"));
            Screen.WaitFor(() => Screen.Popup == null && Text("E_SearchL") == "T-H-01");

            Screen.Click("품목 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            ShowCamera(Cup);
            Screen.WaitFor(() => Screen.Popup == null && Text("E_SearchP") == Cup);
        }

        [Fact]
        public async Task BarCodeScanService_ReturnsTheScannedText_OrNullWhenCancelled()
        {
            WaitForLoginPage();
            var scanner = Screen.Run(() => DependencyService.Get<ScanService>());

            var scan = scanner.ScanAsync();
            Assert.True(ShowCamera(Cup));
            Assert.Equal(Cup, await scan);

            scan = scanner.ScanAsync();
            ZXing.Mobile.Camera.Cancel();
            Assert.Null(await scan);
        }
    }
}
