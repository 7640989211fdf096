using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace LanvoTo.Tests
{
    public class MenuAndInsertTests : AppTest
    {
        public MenuAndInsertTests()
        {
            Exec("DELETE FROM r_rackni WHERE location LIKE 'T-I-%'");
            Exec("REPLACE INTO c_product (prodcode, barcode, prodname, maincategory, speccode, shape, gb) VALUES " +
                 "('T-INS-A', '8809990000011', 'Insert Test Cup', 'Cups', 'IT-1', 'BOX', 'YES'), ('T-INS-B', '8809990000028', 'Insert Test Old', 'Cups', 'IT-2', 'BOX', 'NO')");
        }

        [Fact]
        public void MainMenu_TilesOpenTheirPages_AndHeaderLeadsBack()
        {
            Login();
            WaitForPage<MainPage>();
            Assert.Equal("tester", Text("L_Id"));

            foreach (var (tile, page) in new[] { ("F_Input", typeof(Insert_Rack)), ("F_Move", typeof(Move_Rack)), ("F_Search", typeof(Search_Rack)), ("F_History", typeof(Search_History)) })
            {
                var frame = Screen.Find<Frame>(tile);
                Screen.Tap(frame);
                Screen.WaitFor(() => Screen.Page.GetType() == page);
                Assert.False(Screen.Run(() => frame.IsEnabled));

                Screen.Tap("I_BackImg");
                WaitForPage<MainPage>();
                Assert.True(Screen.Run(() => frame.IsEnabled));
            }

            Screen.Tap("I_BackImg");
            WaitForLoginPage();
        }

        [Fact]
        public void MainMenu_InsertAndMoveNeedForkOrWonga()
        {
            Exec("UPDATE c_damsouser SET gb = 1 WHERE user = 'tester'");
            Login();
            WaitForPage<MainPage>();

            Screen.Tap("F_Input");
            WaitForToast("입력 권한이 없습니다.\r\n 지게차 권한을 획득하세요!");
            Screen.Tap("F_Move");
            WaitForToast("이동 권한이 없습니다.\r\n 지게차 권한을 획득하세요!");
            Assert.IsType<MainPage>(Screen.Page);

            Exec("UPDATE c_damsouser SET gb = 8 WHERE user = 'tester'");
            Screen.Tap("I_Logout");
            Login();
            WaitForPage<MainPage>();
            Screen.Tap("F_Move");
            WaitForPage<Move_Rack>();
        }

        [Fact]
        public void Insert_BooksStock_AddKeepsTheLocation_DoneClearsIt()
        {
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo) VALUES ('T-I-01', 'T-INS-A', '8809990000011', 10, 'x', '', ''), ('T-I-01', 'T-INS-A', '8809990000011', 5, 'x', '', '')");
            Open<Insert_Rack>("F_Input");

            Screen.Type("E_Location", " t-i-01 ");
            Screen.Unfocus();
            Assert.Equal("T-I-01", Text("E_Location"));
            Assert.Equal(new[] { "| 8809990000011 | IT-1 | Insert Test Cup | Cups | 15" }, Rows());

            Screen.Type("E_SearchStr", "Insert Test");
            Screen.Complete("E_SearchStr");
            Assert.Equal(new[] { "| 8809990000011 | IT-1 | Insert Test Cup | Cups | 0" }, Rows());
            Screen.Select("CV_SearchProduct", 0);
            Screen.Type("E_Box", "3");
            Screen.Type("E_BoxBulk", "12");
            Screen.Type("E_Bulk", "5");
            Screen.Unfocus();
            Assert.Equal("41", Text("L_Checkq"));
            Screen.Run(() => Screen.Find<Picker>("P_Sgb").SelectedIndex = 2);
            Screen.Type("Ed_Memo", "top shelf");
            Screen.Click("추가");

            WaitForToast("추가했습니다.");
            Assert.Equal("T-I-01", Text("E_Location"));
            Assert.Single(Rows());
            Assert.Equal("T-I-01|T-INS-A|8809990000011|41|tester|코스트코|top shelf",
                Exec("SELECT CONCAT_WS('|', location, prodcode, barcode, quantity, worker, sgb, memo) FROM r_rackni WHERE location = 'T-I-01' AND quantity = 41"));

            Screen.Type("E_Bulk", "2");
            Screen.Click("완료");
            WaitForToast("완료했습니다.");
            Assert.Equal("", Text("E_Location"));
            Assert.DoesNotContain(Rows(), r => r.Contains("8809990000011"));
            Assert.Equal("구분없음", Exec("SELECT sgb FROM r_rackni WHERE location = 'T-I-01' AND quantity = 2"));
        }

        [Fact]
        public void Insert_ValidatesInOrder_AndRefusesNonNumbers()
        {
            Open<Insert_Rack>("F_Input");
            string[] expected =
            {
                "위치를 선택해주세요.", "품목을 선택해주세요.", "수량을 입력해주세요.", "박스 입수량을 입력해주세요.",
                "박스 수량을 입력해주세요.", "수량이 0입니다. (수량 0 입력불가)",
            };
            void Expect(int step)
            {
                int toasts = ToastCount;
                Screen.Click("추가");
                WaitForToast(expected[step], toasts);
            }

            Expect(0);
            Screen.Type("E_Location", "T-I-02");
            Screen.Unfocus();
            Expect(1);
            Screen.Type("E_SearchStr", "Insert Test");
            Screen.Complete("E_SearchStr");
            Screen.Select("CV_SearchProduct", 0);
            Expect(2);
            Screen.Type("E_Box", "2");
            Screen.Unfocus();
            Expect(3);
            Screen.Type("E_Box", "");
            Screen.Type("E_BoxBulk", "6");
            Screen.Unfocus();
            Expect(4);
            Screen.Type("E_BoxBulk", "");
            Screen.Type("E_Bulk", "abc");
            Screen.Unfocus();
            WaitForToast("abc 은 숫자가 아닙니다. 올바른 숫자를 입력해주세요.");
            Assert.Equal("", Text("E_Bulk"));
            Screen.Type("E_Bulk", "0");
            Screen.Unfocus();
            Expect(5);
            Assert.Equal(0L, Exec("SELECT COUNT(*) FROM r_rackni WHERE location = 'T-I-02'"));
        }

        [Fact]
        public void Insert_RefusesUnknownScannedBarcode_AndCancelledLocationScan()
        {
            Open<Insert_Rack>("F_Input");

            Screen.Click("품목 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            Assert.True(ShowCamera("0000000000000"));
            WaitForToast("올바른 품목바코드가 아닙니다.");
            Assert.Null(Screen.Popup);

            Screen.Click("위치 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            Screen.TapOutside();
            WaitForToast("올바른 위치바코드가 아닙니다.");
        }
    }
}
