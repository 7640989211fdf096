/*
 * Searches rack stock in a MySQL database, either by location barcode or by product text, and
 * lists the matches with a count and quantity total. A radio button sets RB_Gb, which selects the
 * placeholder, the query, the captions and the page opened for a chosen row. Text comes from
 * typing or from the Pop_Scan popup, which hands its result back through
 * Common_Datas.Search_Location or Search_Barcode. Get_DataList fills SearchList and binds it to
 * CV_Search. Selecting a row stores its location and barcode in Common_Datas before pushing the
 * detail page.
 */
using LanvoTo.ModelCS;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search_Rack : ContentPage
    {
        /// <summary>
        /// Every handler reads this flag. It starts true, so location mode is the default until the
        /// other radio button is checked.
        /// </summary>
        public bool RB_Gb = true;  //True : 위치, False : 품목
        public List<Model_Str> SearchList = new List<Model_Str>();

        public Search_Rack()
        {
            InitializeComponent();
        }

        //라디오버튼(위치/품목)에따라 바코드 placeHolder 변경
        void RB_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Any radio button whose content is not the location caption switches to product mode.
            if (((RadioButton)sender).Content.Equals("위치"))
            {
                E_SearchStr.Placeholder = "위치 바코드";
                RB_Gb = true;
            }
            else
            {
                E_SearchStr.Placeholder = "바코드, 품목명, 한글명, 대분류, 제조사코드, 형태코드";
                RB_Gb = false;
            }
        }

        //Entry LostFocus & 위치이면, 대문자 변경
        private void E_SearchStr_Unfocused(object sender, FocusEventArgs e)
        {
            if (!String.IsNullOrEmpty(E_SearchStr.Text))
            {
                if (RB_Gb == true)
                {
                    // Location codes are trimmed and upper-cased when focus leaves, so "a-1 "
                    // becomes "A-1" before it is shared through Search_Location.
                    E_SearchStr.Text = E_SearchStr.Text.Trim();
                    E_SearchStr.Text = E_SearchStr.Text.ToUpper();
                    Common_Datas.Search_Location = E_SearchStr.Text;
                }
            }
        }

        //스캔버튼 클릭
        private async void Scan_Clicked(object sender, EventArgs e)
        {
            string strChk = string.Empty;

            // Both shared values are cleared before the popup opens, so a non-empty value
            // afterwards can only come from this scan.
            E_SearchStr.Text = "";
            Common_Datas.Search_Location = string.Empty;
            Common_Datas.Search_Barcode = string.Empty;

            if (RB_Gb == true)
            {
                strChk = "Location";
            }
            else
            {
                strChk = "Barcode";
            }

            // The scan kind tells Pop_Scan whether a location or a product barcode is expected;
            // the code continues only after the popup closes.
            await Navigation.ShowPopupAsync(new Pop_Scan(strChk));
            if (!String.IsNullOrEmpty(Common_Datas.Search_Location) || !String.IsNullOrEmpty(Common_Datas.Search_Barcode))
            {
                // If both values are set, the location wins.
                if (!String.IsNullOrEmpty(Common_Datas.Search_Location))
                {
                    E_SearchStr.Text = Common_Datas.Search_Location;
                }
                else if (!String.IsNullOrEmpty(Common_Datas.Search_Barcode))
                {
                    E_SearchStr.Text = Common_Datas.Search_Barcode;
                }
                Get_DataList();
            }
        }

        //검색버튼 클릭
        private void Search_Clicked(object sender, EventArgs e)
        {
            //위치구분 확인
            if (RB_Gb == true)
            {
                // In location mode, an empty box shows a short alert and no query runs. Product
                // mode searches even with empty text, and an empty pattern matches every row.
                if (String.IsNullOrEmpty(E_SearchStr.Text))
                {
                    Common_Datas.Search_Location = "";
                    DependencyService.Get<IMessage>().ShortAlert("위치바코드를 입력해주세요.");
                }
                else
                {
                    E_SearchStr.Text = E_SearchStr.Text.Trim();
                    Common_Datas.Search_Location = E_SearchStr.Text;
                    Get_DataList();
                }
            }
            else
            {
                Get_DataList();
            }
        }

        //DB조회
        public void Get_DataList()
        {
            //검색창 내용
            string sStr = string.Empty;
            //쿼리 내용
            string query = string.Empty;
            //검색조건 ( 대문자 변경 )
            if (!String.IsNullOrEmpty(E_SearchStr.Text))
            {
                E_SearchStr.Text = E_SearchStr.Text.Trim();
                sStr = E_SearchStr.Text;
                if (RB_Gb == true)
                {
                    // Only location searches are upper-cased; product text keeps its case.
                    sStr = sStr.ToUpper();
                }
            }

            MySqlConnection MyConn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                int iSumA = 0; 
                int iSumB = 0;

                MyConn.Open();
                if (RB_Gb == true)
                {
                    // The inner query nets quantities per product and location and drops pairs
                    // that net to zero. The outer query groups by location, so sumpro is the
                    // number of products still held there and q is their total. The search text
                    // may appear anywhere in the location code.
                    query = "SELECT a.location, COUNT(a.prodcode) AS sumpro, SUM(a.qq) AS q, b.maincategory,  b.prodname, b.barcode,  b.prodcode, b.speccode, MAX(a.sgb) as sgb, MAX(a.memo) as memo " +
                                "FROM(SELECT location, SUM(quantity) as qq, prodcode, barcode, worker, max(sgb) as sgb, max(memo) as memo FROM r_rackni " +
                                "WHERE quantity<> 0 AND location LIKE CONCAT('%', @sStr, '%') " +
                                "GROUP BY prodcode, location HAVING qq != 0 ORDER BY location)a " +
                                "LEFT JOIN c_product b " +
                                "ON a.prodcode = b.prodcode " +
                                "GROUP BY a.location HAVING sumpro <> 0 ";
                }
                else
                {
                    // Here each location and product pair is its own row, with sumpro fixed at 1.
                    // The filter matches the text against the product's barcode, names, category,
                    // spec code and shape joined together, with nulls treated as empty.
                    query = "SELECT a.location, 1 AS sumpro, a.qq AS q, b.maincategory,  b.prodname, b.barcode,  b.prodcode, b.speccode, a.sgb as sgb, a.memo as memo " +
                                "FROM(SELECT location, SUM(quantity) as qq, prodcode, barcode, worker, max(sgb) as sgb, max(memo) as memo FROM r_rackni " +
                                "WHERE quantity<> 0 GROUP BY location,prodcode HAVING qq != 0 ORDER BY location)a " +
                                "LEFT JOIN c_product b " +
                                "ON a.prodcode = b.prodcode " +
                                "WHERE CONCAT(IFNULL(b.barcode,''), IFNULL(b.prodname, ''), IFNULL(b.koreaname, ''), IFNULL(b.maincategory, ''), IFNULL(b.speccode, ''), IFNULL(b.shape, '')) LIKE CONCAT('%', @sStr, '%') ";
                }

                MySqlCommand Cmd = new MySqlCommand(query, MyConn);
                // The text is passed as a parameter rather than joined into the SQL, and the
                // wildcards are added inside CONCAT.
                Cmd.Parameters.AddWithValue("@sStr", sStr);
                MySqlDataReader Reader = Cmd.ExecuteReader();

                // The old list is detached before it is cleared, so the view never shows a list
                // that is being refilled.
                CV_Search.ItemsSource = null;
                SearchList.Clear();
                // The sums start from their captions, so a search that finds nothing shows no
                // figures from the previous one.
                if (RB_Gb == true)
                {
                    L_sumA.Text = "검색된 위치수 : ";
                    L_sumB.Text = "검색된 품목합 : ";
                }
                else
                {
                    L_sumA.Text = "검색된 품목수 : ";
                    L_sumB.Text = "검색된 품목합 : ";
                }

                if (Reader.HasRows)
                {
                    while (Reader.Read())
                    {
                        // iSumA counts rows: locations in location mode, location and product
                        // pairs in product mode. iSumB adds up the q values of those rows.
                        iSumA += 1;
                        iSumB += int.Parse(Reader["q"].ToString());

                        SearchList.Add(new Model_Str(Reader["location"].ToString(), Reader["sumpro"].ToString(), Reader["q"].ToString(), Reader["sgb"].ToString(),
                                                     Reader["prodname"].ToString(), Reader["maincategory"].ToString(), Reader["barcode"].ToString(), Reader["speccode"].ToString(), Reader["memo"].ToString(),
                                                     Reader["prodcode"].ToString()));
                    }

                    // The same list instance is bound again after it is filled; the view gets its
                    // rows through this assignment.
                    CV_Search.ItemsSource = SearchList;
                    L_sumA.Text += iSumA.ToString();
                    // The total is grouped in thousands, so 12345 shows as "12,345".
                    L_sumB.Text += iSumB.ToString("#,###");

                    MyConn.Close();
                }
            }
            catch (Exception exm)
            {
                bool bNetChk = Common_Datas.Network_Check();
                // On any failure, the app's main page is replaced by ErrorPage, which receives the
                // network check result, the full name of this method and the exception text with
                // single quotes turned into spaces.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(bNetChk, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, exm.ToString().Replace("'", " ")));
            }

            MyConn.Close();
        }

        //리스트뷰 선택 시,
        private async void CV_Search_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection in OnAppearing raises this event again, and this null check
            // ignores that case.
            if (CV_Search.SelectedItem != null)
            {
                activityIndicator.IsRunning = true;
                // The busy indicator gets half a second to show before navigation starts.
                await System.Threading.Tasks.Task.Delay(500);
                // Str1 and Str7 of the selected item are used as its location and barcode. These
                // are the first and seventh values passed when the item was built.
                Common_Datas.Search_Barcode = ((Model_Str)CV_Search.SelectedItem).Str7;
                Common_Datas.Search_Location = ((Model_Str)CV_Search.SelectedItem).Str1;

                if (RB_Gb == true)
                {
                    // Location mode opens the location detail page, and product mode opens the
                    // product page keyed by barcode.
                    await Navigation.PushAsync(new Selected_Addr(Common_Datas.Search_Location));
                }
                else
                {
                    await Navigation.PushAsync(new Selected_Product(Common_Datas.Search_Barcode));
                }

                activityIndicator.IsRunning = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection on return lets the user pick the same row again and still
            // raise SelectionChanged.
            CV_Search.SelectedItem = null;
        }

        //백버튼 처리
        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the platform's own back handling, so the page is popped from
            // the navigation stack here instead.
            Navigation.PopAsync();
            return true;
        }

    }
}
