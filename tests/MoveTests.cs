using System.Linq;
using Xunit;

namespace LanvoTo.Tests
{
    public class MoveTests : AppTest
    {
        public MoveTests()
        {
            Exec("DELETE FROM r_rackni WHERE location LIKE 'T-M-%'");
            Exec("REPLACE INTO c_product (prodcode, barcode, prodname, maincategory, speccode, shape, gb) VALUES " +
                 "('T-MOV-A', '8809990001011', 'Move Test Cup', 'Cups', 'MT-1', 'BOX', 'YES'), ('T-MOV-B', '8809990001028', 'Move Test Lid', 'Lids', 'MT-2', 'BOX', 'YES')");
            Exec("INSERT INTO r_rackni (location, prodcode, barcode, quantity, worker, sgb, memo) VALUES " +
                 "('T-M-01', 'T-MOV-A', '8809990001011', 10, 'x', '코스트코', 'a'), ('T-M-01', 'T-MOV-A', '8809990001011', 2, 'x', '코스트코', 'a'), " +
                 "('T-M-01', 'T-MOV-B', '8809990001028', 5, 'x', '구분없음', 'b'), ('T-M-03', 'T-MOV-A', '8809990001011', 3, 'x', '', '')");
            Open<Move_Rack>("F_Move");
        }

        static object Sum(string location, string prodcode) =>
            Exec("SELECT SUM(quantity) FROM r_rackni WHERE location = @p0 AND prodcode = @p1", location, prodcode);

        void Search(string location)
        {
            Screen.Type("E_Location", location);
            Screen.Click("검색");
        }

        [Fact]
        public void Move_BooksEverythingOutOfTheSourceIntoAnEmptyTarget()
        {
            Search("t-m-01");
            Assert.Equal("T-M-01", Text("E_Location"));
            Assert.Equal(new[] { "| Move Test Cup | 12", "| Move Test Lid | 5" }, Rows().OrderBy(r => r));
            Assert.Equal("검색된 품목수 : 2", Text("L_sumA"));
            Assert.Equal("검색된 품목합 : 17", Text("L_sumB"));

            Screen.Type("E_DLocation", "T-M-02");
            Screen.Click("변경 실행");
            Screen.WaitFor(() => Screen.Alert?.Title == "완료");
            Screen.Answer(true);

            Screen.WaitFor(() => Text("E_Location") == "T-M-02");
            Assert.Equal("", Text("E_DLocation"));
            Assert.Equal(new[] { "| Move Test Cup | 12", "| Move Test Lid | 5" }, Rows().OrderBy(r => r));
            Assert.Equal(0m, Sum("T-M-01", "T-MOV-A"));
            Assert.Equal(0m, Sum("T-M-01", "T-MOV-B"));
            Assert.Equal(12m, Sum("T-M-02", "T-MOV-A"));
            Assert.Equal(5m, Sum("T-M-02", "T-MOV-B"));
            Assert.Equal("[이동]a|tester|코스트코", Exec("SELECT CONCAT_WS('|', memo, worker, sgb) FROM r_rackni WHERE location = 'T-M-02' AND prodcode = 'T-MOV-A'"));
            Assert.Equal("[이동삭제]a|tester", Exec("SELECT CONCAT_WS('|', memo, worker) FROM r_rackni WHERE location = 'T-M-01' AND quantity = -12"));
        }

        [Fact]
        public void Move_RefusesAnOccupiedOrTheSameLocation_AndAnEmptySearchResetsTheSums()
        {
            Search("T-M-01");
            Screen.Type("E_DLocation", "T-M-03");
            Screen.Click("변경 실행");
            Screen.WaitFor(() => Screen.Alert?.Title == "실패");
            Screen.Answer(true);
            Assert.Equal(3m, Sum("T-M-03", "T-MOV-A"));
            Assert.Equal(12m, Sum("T-M-01", "T-MOV-A"));

            Screen.Type("E_DLocation", "T-M-01");
            Screen.Click("변경 실행");
            Screen.WaitFor(() => Screen.Alert?.Message == "같은 주소에는 이동 할 수 없습니다.");
            Screen.Answer(true);

            Search("T-M-09");
            WaitForToast("작업가능한 대상이 없습니다.");
            Assert.Equal("검색된 품목수 : ", Text("L_sumA"));
            Assert.Equal("검색된 품목합 : ", Text("L_sumB"));
        }

        [Fact]
        public void MoveByScan_MovesAtOnceOnlyIntoAnEmptyTarget()
        {
            Search("T-M-01");
            Screen.Click("변경 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            ShowCamera("T-M-03");
            Screen.WaitFor(() => Screen.Alert?.Title == "실패");
            Screen.Answer(true);
            Assert.Equal(3m, Sum("T-M-03", "T-MOV-A"));

            Screen.Click("변경 스캔");
            Screen.WaitFor(() => Screen.Popup is Pop_Scan);
            ShowCamera("T-M-04");
            Screen.WaitFor(() => Screen.Alert?.Title == "완료");
            Screen.Answer(true);
            Screen.WaitFor(() => Text("E_Location") == "T-M-04");
            Assert.Equal(12m, Sum("T-M-04", "T-MOV-A"));
            Assert.Equal(0m, Sum("T-M-01", "T-MOV-B"));
        }

        [Fact]
        public void Move_TakesTheSourceInTheField_ThoughAnotherWasSearched()
        {
            Search("T-M-01");
            Screen.Type("E_Location", "T-M-03");
            Screen.Type("E_DLocation", "T-M-05");
            Screen.Click("변경 실행");
            Screen.WaitFor(() => Screen.Alert?.Title == "완료");
            Screen.Answer(true);

            Assert.Equal(3m, Sum("T-M-05", "T-MOV-A"));
            Assert.Equal(0m, Sum("T-M-03", "T-MOV-A"));
            Assert.Equal(12m, Sum("T-M-01", "T-MOV-A"));
        }

        [Fact]
        public void Move_ThatFailsHalfway_BooksNothing()
        {
            Exec("UPDATE r_rackni SET memo = REPEAT('m', 250) WHERE location = 'T-M-01' AND prodcode = 'T-MOV-B'");
            Search("T-M-01");
            Screen.Type("E_DLocation", "T-M-06");
            Screen.Click("변경 실행");

            WaitForPage<ErrorPage>();
            Assert.Equal(0L, Exec("SELECT COUNT(*) FROM r_rackni WHERE location = 'T-M-06'"));
            Assert.Equal(12m, Sum("T-M-01", "T-MOV-A"));
        }
    }
}
