/*
 * Lets a worker look up rack history records by location barcode and product barcode, typed in or
 * scanned, and lists up to 100 matches. The scan popups and the product picker pass values back
 * through the shared Common_Datas.Search_Location and Search_Barcode fields, which the page reads
 * once each popup closes. Pressing Enter in an entry or leaving it runs the location or barcode
 * check, and a barcode that passes its check runs Get_DataList directly. Get_DataList queries
 * MySQL with both entry texts and then clears both shared fields.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search_History : ContentPage
    {
        /// <summary>
        /// One list instance serves the whole life of the page; each search clears it and refills
        /// it before binding it to CV_Search again.
        /// </summary>
        public List<ModelCS.Model_Str> SearchList = new List<ModelCS.Model_Str>();
        public Search_History()
        {
            InitializeComponent();
        }

        // 위치/품목 스캔 버튼
        async void Scan_Clicked(object sender, EventArgs e)
        {
            string type = ((Button)sender).Text;
            if (type.Equals("위치 스캔"))
            {
                type = "Location";
                // The matching shared field is emptied before the popup opens, so a value found in
                // it afterwards can be taken as this scan's result.
                Common_Datas.Search_Location = string.Empty;
            }
            else
            {
                type = "Barcode";
                Common_Datas.Search_Barcode = string.Empty;
            }

            // Execution waits here until the popup closes, and the scanned value is then read from
            // the shared fields.
            await Navigation.ShowPopupAsync(new Pop_Scan(type));

            if (!string.IsNullOrEmpty(Common_Datas.Search_Location) || !string.IsNullOrEmpty(Common_Datas.Search_Barcode))
            {
                if (!string.IsNullOrEmpty(Common_Datas.Search_Location))
                {
                    E_SearchL.Text = Common_Datas.Search_Location;
                    // After a location is filled in, focus moves to the product entry for the next
                    // scan.
                    E_SearchP.Focus();
                }

                if (!string.IsNullOrEmpty(Common_Datas.Search_Barcode))
                {
                    E_SearchP.Text = Common_Datas.Search_Barcode;
                    // This runs the location check on E_SearchL; the barcode now in E_SearchP is
                    // neither checked nor searched at this point.
                    Check_E_SearchL();
                }
            }
        }

        // Keyboard Enter
        private void E_SearchL_Completed(object sender, EventArgs e)
        {
            Check_E_SearchL();
        }

        // 포커스 잃었을 때, (Unfocused 지정)
        private void E_SearchL_Unfocused(object sender, FocusEventArgs e)
        {
            Check_E_SearchL();
        }

        // 위치바코드 체크
        public void Check_E_SearchL()
        {
            if (!string.IsNullOrEmpty(E_SearchL.Text))
            {
                // Input is normalised before validation, so " a-01 " becomes "A-01", and that
                // value is stored in Search_Location before Check_rData("Location") runs.
                E_SearchL.Text = E_SearchL.Text.Trim();
                E_SearchL.Text = E_SearchL.Text.ToUpper();
                Common_Datas.Search_Location = E_SearchL.Text;
                if (!CommonCS.DataCheckActivity.Check_rData("Location"))
                {
                    // A rejected location is wiped from the entry, so Get_DataList cannot use it
                    // as a filter later.
                    E_SearchL.Text = String.Empty;
                    DependencyService.Get<IMessage>().ShortAlert("올바른 위치바코드가 아닙니다.");
                }   // 값이 있을 때만 메시지 줌
            }
        }

        // Keyboard Enter
        private void E_SearchP_Completed(object sender, EventArgs e)
        {
            Check_E_SearchP();
        }

        // 포커스 잃었을 때, (Unfocused 지정)
        private void E_SearchP_Unfocused(object sender, FocusEventArgs e)
        {
            Check_E_SearchP();
        }

        // 바코드 체크
        public async void Check_E_SearchP()
        {
            if (!string.IsNullOrEmpty(E_SearchP.Text))
            {
                Common_Datas.Search_Barcode = E_SearchP.Text;
                // Only a text that is exactly one product's barcode searches directly. Any other
                // text opens the picker, which leaves its choice in Search_Barcode.
                if (CommonCS.DataCheckActivity.Check_rData("Barcode").Equals(true))
                {
                    Get_DataList();
                }
                else
                {
                    await Navigation.ShowPopupAsync(new Pop_Search());
                    // Whatever the picker left in Search_Barcode replaces the typed text, but no
                    // search runs here, so the list loads on Search_Clicked or on a later check.
                    E_SearchP.Text = Common_Datas.Search_Barcode;
                }
            }
        }

        // 검색버튼
        void Search_Clicked(object sender, EventArgs e)
        {
            Get_DataList();
        }

        // 검색결과 리스트
        public void Get_DataList()
        {
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                // Both filters are substring matches, so an empty entry matches every non-null
                // value, and the WHERE test on b.barcode also drops history rows that have no
                // joined product. Results come newest first, capped at 100.
                MySqlCommand cmd = new MySqlCommand("SELECT DATE_FORMAT(a.wdate,'%Y-%m-%d %H:%i') as wdate, a.location, b.maincategory, b.prodname, a.quantity, a.worker, b.speccode, a.sgb, a.memo FROM r_rackni a LEFT JOIN c_product b ON a.prodcode = b.prodcode WHERE a.location LIKE CONCAT('%', @location, '%') AND b.barcode LIKE CONCAT('%', @barcode, '%') ORDER BY a.wdate DESC LIMIT 100 ", conn);
                cmd.Parameters.AddWithValue("@location", E_SearchL.Text ?? string.Empty);
                cmd.Parameters.AddWithValue("@barcode", E_SearchP.Text ?? string.Empty);

                MySqlDataReader rdr = cmd.ExecuteReader();

                // ItemsSource is detached before the list is cleared and set again after
                // refilling; when no rows come back it stays null and the view shows nothing.
                CV_Search.ItemsSource = null;
                SearchList.Clear();

                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        SearchList.Add(new ModelCS.Model_Str(rdr["wdate"].ToString(), rdr["location"].ToString(), rdr["quantity"].ToString()
                                                              , rdr["maincategory"].ToString(), rdr["prodname"].ToString(), rdr["worker"].ToString()
                                                              , rdr["speccode"].ToString(), rdr["sgb"].ToString(), rdr["memo"].ToString(), ""));
                    }

                    CV_Search.ItemsSource = SearchList;
                    conn.Close();
                }
                // The shared fields are cleared after each completed query so that the next scan
                // or picker starts out empty.
                Common_Datas.Search_Location = string.Empty;
                Common_Datas.Search_Barcode = string.Empty;
            }
            catch (Exception ex)
            {
                bool CheckN = Common_Datas.Network_Check();
                // On any failure the whole navigation stack is replaced by an error page, which
                // gets the network state, this method's full name and the exception text with
                // single quotes turned into spaces.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(CheckN, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name,
                          ex.ToString().Replace("'", " "), null, null));
            }
            // This line is reached on every path, including after an error, so the connection is
            // closed whether or not rows were read.
            conn.Close();
        }
        protected override bool OnBackButtonPressed()
        {
            // PopAsync is not awaited, so the handler returns at once.
            Navigation.PopAsync();
            return true; // true를 리턴시 기본 BackButton 동작 제거
        }
    }
}
