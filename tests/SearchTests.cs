using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xunit;

namespace LanvoTo.Tests
{
    public class SearchTests : AppTest
    {
        const string CupBarcode = "8809990002011";

        public SearchTests()
        {
            Exec("DELETE FROM r_rackni WHERE location LIKE 'T-S-%'");
            Exec("REPLACE INTO c_product (prodcode, barcode, prodname, maincategory, speccode, shape, gb) VALUES " +
                 "('T-SR-A', '8809990002011', 'Search Test Cup', 'Cups', 'ST-1', 'BOX', 'YES'), ('T-SR-B', '8809990002028', 'Search Test Lid', 'Lids', 'ST-2', 'NOSHAPE', 'YES'), " +
                 "('T-SR-C', '8809990002035', 'Broken Item', 'Misc', 'ST-3', 'BOX', 'YES')");
            Exec("REPLACE INTO vs_wh_q (prodcode, main_q) VALUES ('T-SR-A', 50), ('T-SR-B', 20)");
            Exec("DELETE FROM vs_wh_q WHERE prodcode = 'T-SR-C'");
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo, wdate) VALUES " +
                 "('T-S-01', 'T-SR-A', '8809990002011', 12, 'x', '코스트코', 'm1', '2026-01-02'), ('T-S-01', 'T-SR-B', '8809990002028', 3, 'x', '구분없음', '', '2026-01-01'), " +
                 "('T-S-02', 'T-SR-A', '8809990002011', 4, 'x', '', '', '2026-01-01'), ('T-S-02', 'T-SR-B', '8809990002028', 8, 'x', '구분없음', '', '2026-01-03'), " +
                 "('T-S-03', 'T-SR-C', '8809990002035', 1, 'x', '', '', '2026-01-01')");
            Open<Search_Rack>("F_Search");
        }

        // Location, count and quantity of each row.
        string[] Counts() => Rows().Select(r => string.Join(" | ", r.Split(" | ").Take(3))).ToArray();

        void Search(string text)
        {
            Screen.Type("E_SearchStr", text);
            Screen.Unfocus();
            Screen.Click("검색");
        }

        void OpenRow(int row)
        {
            Screen.Select("CV_Search", row);
            Screen.WaitFor(() => Screen.Page is Selected_Addr || Screen.Page is Selected_Product);
        }

        void TapStock() => Screen.Tap(Screen.Run(() => (View)Screen.Find<Label>("L_Whq").Parent.Parent.Parent));

        string Image() => Screen.Run(() => (Screen.Find<Image>("I_Img").Source as UriImageSource)?.Uri.ToString());

        [Fact]
        public void SearchByLocation_OpensLocationDetails_ThenProductDetails()
        {
            Search("t-s-0");

            Assert.Equal("T-S-0", Text("E_SearchStr"));
            Assert.Equal(new[] { "| T-S-01 | 2 | 15", "| T-S-02 | 2 | 12", "| T-S-03 | 1 | 1" }, Counts());
            Assert.Equal("검색된 위치수 : 3", Text("L_sumA"));
            Assert.Equal("검색된 품목합 : 28", Text("L_sumB"));

            OpenRow(0);
            Assert.Equal("T-S-01 상세 조회", Text("L_DName"));
            Assert.Equal(new[] { "| Search Test Cup | 12", "| Search Test Lid | 3" }, Rows());
            string[] labels = { "L_Maincategory", "L_Prodname", "L_Barcode", "L_Speccode", "L_Sgb", "L_Shape", "L_Memo", "L_Whq", "L_RNq", "L_DIFq" };
            Assert.Equal(new[] { "Cups", "Search Test Cup", CupBarcode, "ST-1", "코스트코", "BOX", "m1", "50", "16", "34" }, labels.Select(Text));
            Assert.Equal(Color.LightYellow, Screen.Run(() => Screen.Find<Label>("L_Sgb").BackgroundColor));
            Screen.WaitFor(() => Image() == "http://images.example/ShapeImage/BOX.jpg");

            TapStock();
            WaitForPage<Selected_Product>();
            Assert.Equal(CupBarcode + " 상세 조회", Text("L_DName"));
            Assert.Equal(new[] { "| T-S-01 | 12", "| T-S-02 | 4" }, Rows());
            Assert.Equal(new[] { "Cups", "Search Test Cup", CupBarcode, "코스트코", "50", "16", "34" },
                new[] { "L_Maincategory", "L_Prodname", "L_Barcode", "L_Sgb", "L_Whq", "L_RNq", "L_DIFq" }.Select(Text));
            Screen.WaitFor(() => Image() == "http://imageserver.example/ShapeImage/BOX.jpg");

            Screen.Back();
            WaitForPage<Selected_Addr>();
            Screen.Back();
            WaitForPage<Search_Rack>();
            Assert.Null(Screen.Run(() => Screen.Find<CollectionView>("CV_Search").SelectedItem));
        }

        [Fact]
        public void SearchByProduct_ListsEachLocationAndProduct_AndOpensProductDetails()
        {
            Screen.Run(() => Screen.Find<RadioButton>("RB_Product").IsChecked = true);
            Assert.Equal("바코드, 품목명, 한글명, 대분류, 제조사코드, 형태코드", Screen.Run(() => Screen.Find<Entry>("E_SearchStr").Placeholder));

            Search("Search Test");
            Assert.Equal(new[] { "| T-S-01 | 1 | 12", "| T-S-01 | 1 | 3", "| T-S-02 | 1 | 4", "| T-S-02 | 1 | 8" }, Counts().OrderBy(r => r));
            Assert.Equal("검색된 품목수 : 4", Text("L_sumA"));
            Assert.Equal("검색된 품목합 : 27", Text("L_sumB"));

            Search("");
            Assert.Equal(Exec("SELECT COUNT(*) FROM (SELECT 1 FROM r_rackni WHERE quantity <> 0 GROUP BY location, prodcode HAVING SUM(quantity) <> 0) s").ToString(),
                Text("L_sumA").Split(": ")[1]);

            Search("Search Test Lid");
            OpenRow(0);
            Assert.IsType<Selected_Product>(Screen.Page);
            Assert.Equal("8809990002028 상세 조회", Text("L_DName"));
        }

        [Fact]
        public void Search_NeedsALocation_AndANewSearchWithoutRowsShowsNoOldSums()
        {
            Screen.Click("검색");
            WaitForToast("위치바코드를 입력해주세요.");

            Search("T-S-01");
            Assert.Equal("검색된 위치수 : 1", Text("L_sumA"));
            Search("T-S-99");
            Assert.Equal(new[] { "| 해당 데이터가 없습니다." }, Rows());
            Assert.Equal("검색된 위치수 : ", Text("L_sumA"));
            Assert.Equal("검색된 품목합 : ", Text("L_sumB"));
        }

        [Fact]
        public void Details_ShowNoImageWhereTheServerHasNone_AndStopPastFivePages()
        {
            Search("T-S-02");
            OpenRow(0);
            Assert.Equal("Search Test Lid", Text("L_Prodname"));
            Assert.Equal(Color.White, Screen.Run(() => Screen.Find<Label>("L_Sgb").BackgroundColor));
            Screen.WaitFor(() => Image() == "http://images.example/ShapeImage/noimage.jpg");

            for (int pages = 4; pages <= 6; pages++)
            {
                TapStock();
                Screen.WaitFor(() => Screen.Run(() => Application.Current.MainPage.Navigation.NavigationStack.Count) == pages);
            }
            TapStock();
            Screen.WaitFor(() => Screen.Alert?.Message == "탐색 화면 최대치에 도달하여 이동 할 수 없습니다.");
        }

        [Fact]
        public void Details_KeepTheImageAddress_WhenTheImageServerIsUnreachable()
        {
            var proxy = HttpClient.DefaultProxy;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                Search("T-S-01");
                OpenRow(0);
                Screen.WaitFor(() => Image() == "http://images.example/ShapeImage/BOX.jpg");
                TapStock();
                WaitForPage<Selected_Product>();
                Screen.WaitFor(() => Image() == "http://imageserver.example/ShapeImage/BOX.jpg");
            }
            finally
            {
                HttpClient.DefaultProxy = proxy;
            }
        }

        [Fact]
        public void Details_WithoutHeadOfficeStock_ShowTheRackStockShort()
        {
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker) VALUES ('T-S-04', 'T-SR-C', '8809990002035', 2, 'x')");
            Search("T-S-03");
            OpenRow(0);
            Assert.Equal("", Text("L_Whq"));
            Assert.Equal("3", Text("L_RNq"));
            Assert.Equal("-3", Text("L_DIFq"));

            TapStock();
            WaitForPage<Selected_Product>();
            Assert.Equal("-3", Text("L_DIFq"));
            Screen.Select("CV_Selected_Product", 1);
            Assert.Equal("-3", Text("L_DIFq"));
            Assert.IsType<Selected_Product>(Screen.Page);
        }
    }
}
