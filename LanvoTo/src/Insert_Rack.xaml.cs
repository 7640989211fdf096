/*
 * Lets a worker record stock placed at a rack location. The worker enters or scans a location and
 * a product, and the quantity is built from box count, units per box and loose units; the result
 * is inserted as a row in r_rackni. Scanned and typed values pass through the shared
 * Common_Datas.Search_Location and Search_Barcode, which Check_Data validates before Get_Product
 * fills the product list. Complete_Clicked checks the form with ValidityCheck, inserts the row and
 * then clears the form. A database exception in either query replaces the application's main page
 * with ErrorPage.
 */
using LanvoTo.CommonCS;
using LanvoTo.ModelCS;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Client.Result;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Insert_Rack : ContentPage
    {
        /// <summary>
        /// Holds the rows shown in CV_SearchProduct. Get_Product clears and refills this same
        /// instance rather than creating a new list.
        /// </summary>
        public List<Model_Str> SearchList = new List<Model_Str>();
        public Insert_Rack()
        {
            InitializeComponent();

            // The picker offers the sgb_Name of each Common_Datas.SGB_Val entry. Complete_Clicked
            // reassigns this same list after a save, which also drops the current selection.
            P_Sgb.ItemsSource = Common_Datas.SGB_Val.Select(s => s.sgb_Name).ToList();
            Ed_Memo.Text = string.Empty;
        }

        private void E_Location_Unfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(E_Location.Text))
            {
                // The location is trimmed and upper-cased before it is stored, so " a-01 " becomes
                // "A-01". Check_Data then removes any inner spaces as well.
                E_Location.Text = E_Location.Text.Trim();
                E_Location.Text = E_Location.Text.ToUpper();
                Common_Datas.Search_Location = E_Location.Text;
                Check_Data("Location");
            }
        }

        private async void LScan_Clicked(object sender, EventArgs e)
        {
            await Navigation.ShowPopupAsync(new Pop_Scan("Location"));
            // The popup is expected to leave its result in Common_Datas.Search_Location. The field
            // is filled from there after the popup closes and then checked like a typed value.
            E_Location.Text = Common_Datas.Search_Location;
            Check_Data("Location");
        }

        private async void BScan_Clicked(object sender, EventArgs e)
        {
            await Navigation.ShowPopupAsync(new Pop_Scan("Barcode"));
            E_SearchStr.Text = Common_Datas.Search_Barcode;
            Check_Data("Barcode");
        }

        /// <summary>
        /// p_gb is "Location" or "Barcode" and is passed to Check_rData. On acceptance, the shared
        /// location loses all spaces, the typed search text becomes the shared barcode, and the
        /// product list is reloaded. On rejection, only the field of that kind is cleared, with an
        /// alert.
        /// </summary>
        public void Check_Data(string p_gb)
        {
            if (DataCheckActivity.Check_rData(p_gb))
            {
                if (!string.IsNullOrEmpty(Common_Datas.Search_Location))
                {
                    Common_Datas.Search_Location = Common_Datas.Search_Location.Replace(" ", string.Empty);
                    E_Location.Text = Common_Datas.Search_Location;
                }
                Common_Datas.Search_Barcode = E_SearchStr.Text;
                Get_Product();
            }
            else
            {
                if (p_gb.Equals("Location"))
                {
                    Common_Datas.Search_Location = string.Empty;
                    E_Location.Text = null;
                    DependencyService.Get<IMessage>().ShortAlert("올바른 위치바코드가 아닙니다.");
                }
                else
                {
                    Common_Datas.Search_Barcode = string.Empty;
                    E_SearchStr.Text = null;
                    DependencyService.Get<IMessage>().ShortAlert("올바른 품목바코드가 아닙니다.");
                }
            }
        }

        private void Search_Clicked(object sender, EventArgs e)
        {
            // Search text is trimmed only when present. The search runs even when the box is
            // empty, and it bypasses Check_Data, so Common_Datas.Search_Barcode is not updated
            // here.
            if (!string.IsNullOrEmpty(E_SearchStr.Text))
            {
                E_SearchStr.Text = E_SearchStr.Text.Trim();
            }
            Get_Product();
        }

        public void Get_Product()
        {
            string wquery = string.Empty;
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

            try
            {
                conn.Open();
                // With no search text but a location, the stock already at that location is
                // listed. Quantities are summed per product, and products whose total is 0 are
                // dropped. In every other case, including both fields empty, the else query
                // searches products instead.
                if (string.IsNullOrEmpty(E_SearchStr.Text) && !string.IsNullOrEmpty(E_Location.Text))
                {
                    wquery = "SELECT b.barcode, b.prodname, b.maincategory, b.speccode, b.prodcode, sum(a.quantity) AS q FROM r_rackni a LEFT JOIN c_product b ON a.prodcode = b.prodcode WHERE b.gb = 'YES' AND a.location = @location GROUP BY b.prodcode HAVING q <> 0 ";
                }
                else
                {
                    // IFNULL keeps one null column from making the whole CONCAT null. The search
                    // text is matched anywhere in the joined columns. Empty search text gives LIKE
                    // '%%', which lists every product with gb = 'YES'.
                    wquery = "SELECT barcode, prodname, maincategory, speccode, prodcode, 0 as q FROM c_product WHERE gb = 'YES' AND CONCAT(IFNULL(barcode,''), IFNULL(prodname,''), IFNULL(koreaname, ''), IFNULL(maincategory,''), IFNULL(speccode,''), IFNULL(shape, '')) LIKE CONCAT('%', @search, '%') ";
                }

                MySqlCommand cmd = new MySqlCommand(wquery, conn);
                // Both parameters are added whichever query was chosen. Null text is bound as an
                // empty string.
                cmd.Parameters.AddWithValue("@location", E_Location.Text ?? string.Empty);
                cmd.Parameters.AddWithValue("@search", E_SearchStr.Text ?? string.Empty);
                MySqlDataReader rdr = cmd.ExecuteReader();
                // List<T> raises no change notifications, so the view is detached before the list
                // is cleared and reattached after it is refilled, which forces it to rebind. If
                // there are no rows, ItemsSource stays null and the list shows empty.
                CV_SearchProduct.ItemsSource = null;
                SearchList.Clear();


                if (rdr.HasRows)
                {
                    while (rdr.Read())
                    {
                        SearchList.Add(new Model_Str(rdr["barcode"].ToString(), rdr["speccode"].ToString(), rdr["maincategory"].ToString(), rdr["prodname"].ToString(), rdr["prodcode"].ToString(), rdr["q"].ToString(), "", "", "", ""));
                    }

                    CV_SearchProduct.ItemsSource = SearchList;
                }
                conn.Close();
            }
            catch (Exception ex)
            {
                bool wnetgb = Common_Datas.Network_Check();
                // The method name and the exception text are passed to ErrorPage. Single quotes in
                // the text are replaced with spaces.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(wnetgb, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
            }
            conn.Close();
        }
        private void E_Box_Completed(object sender, EventArgs e)
        {
            // Completing an entry moves the focus box → units per box → loose units, so each field
            // is unfocused in turn and the total is recomputed.
            E_BoxBulk.Focus();
        }

        private void E_BoxBulk_Completed(object sender, EventArgs e)
        {
            E_Bulk.Focus();
        }

        /// <summary>
        /// Recomputes L_Checkq as box * units per box + loose units, where empty fields count as 0.
        /// For example, 3 boxes of 12 plus 5 loose gives 41, and loose 7 alone gives 0*0+7 = 7. If
        /// the field just left is not a number, it is cleared and refocused, all three values stay
        /// 0, and the total shows 0.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            bool entryq = true;

            int box = 0;
            int boxbulk = 0;
            int bulk = 0;
            int sum = 0;

            if (!string.IsNullOrEmpty(((Entry)sender).Text))
            {
                if (!int.TryParse(((Entry)sender).Text, out _))
                {
                    DependencyService.Get<IMessage>().ShortAlert(((Entry)sender).Text + " 은 숫자가 아닙니다. 올바른 숫자를 입력해주세요.");
                    ((Entry)sender).Text = string.Empty;
                    ((Entry)sender).Focus();
                    entryq = false;
                }
            }

            if (entryq)
            {

                if (!string.IsNullOrEmpty(E_Box.Text))
                {
                    box = int.Parse(E_Box.Text);
                }
                if (!string.IsNullOrEmpty(E_BoxBulk.Text))
                {
                    boxbulk = int.Parse(E_BoxBulk.Text);
                }
                if (!string.IsNullOrEmpty(E_Bulk.Text))
                {
                    bulk = int.Parse(E_Bulk.Text);
                }
            }
            sum = box * boxbulk + bulk;

            L_Checkq.Text = sum.ToString();
        }


        /// <summary>
        /// The first rule that fails shows its alert and returns false. Box count and units per box
        /// must be given together, since one without the other would add nothing to the total. A
        /// total of "0", such as 0 boxes of 5, is refused.
        /// </summary>
        public bool ValidityCheck()
        {

            bool checkBool = false;

            if (string.IsNullOrEmpty(E_Location.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("위치를 선택해주세요.");
            }
            else if (CV_SearchProduct.SelectedItem == null)
            {
                DependencyService.Get<IMessage>().ShortAlert("품목을 선택해주세요.");
            }
            else if (string.IsNullOrEmpty(E_Box.Text) && string.IsNullOrEmpty(E_BoxBulk.Text) && string.IsNullOrEmpty(E_Bulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량을 입력해주세요.");
                E_Box.Focus();
            }
            else if (!string.IsNullOrEmpty(E_Box.Text) && string.IsNullOrEmpty(E_BoxBulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스 입수량을 입력해주세요.");
                E_BoxBulk.Focus();
            }
            else if (string.IsNullOrEmpty(E_Box.Text) && !string.IsNullOrEmpty(E_BoxBulk.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("박스 수량을 입력해주세요.");
                E_Box.Focus();
            }
            else if (L_Checkq.Text.Equals("0"))
            {
                DependencyService.Get<IMessage>().ShortAlert("수량이 0입니다. (수량 0 입력불가)");
            }
            else
            {
                checkBool = true;
            }


            return checkBool;
        }

        //추가/완료
        private void Complete_Clicked(object sender, EventArgs e)
        {
            string query = string.Empty;

            // The button's own text chooses the mode. "추가" (add) keeps the location and the
            // product list so the next item can be added at the same location; any other text
            // completes and clears them.
            string gb = ((Button)sender).Text;
            // A quantity field that still has the focus has not updated L_Checkq yet; taking the
            // focus from it brings the total up to date before it is checked and saved.
            E_Box.Unfocus();
            E_BoxBulk.Unfocus();
            E_Bulk.Unfocus();
            if (ValidityCheck())
            {
                MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);

                try
                {
                    conn.Open();

                    // When no category is picked, "구분없음" is saved in its place.
                    string psgb = P_Sgb.SelectedItem?.ToString() ?? "구분없음";

                    query = "INSERT INTO r_rackni(location, prodcode, barcode, quantity, worker,sgb, memo) VALUES(@location, @prodcode, @barcode, @quantity, @worker, @sgb, @memo) ";

                    MySqlCommand cmd = new MySqlCommand(query, conn);
                    // The location comes from the shared Common_Datas value, not from E_Location.
                    // The quantity saved is the displayed total text from L_Checkq.
                    cmd.Parameters.AddWithValue("@location", Common_Datas.Search_Location ?? string.Empty);
                    cmd.Parameters.AddWithValue("@prodcode", ((Model_Str)CV_SearchProduct.SelectedItem).Str5);
                    cmd.Parameters.AddWithValue("@barcode", ((Model_Str)CV_SearchProduct.SelectedItem).Str1);
                    cmd.Parameters.AddWithValue("@quantity", L_Checkq.Text);
                    cmd.Parameters.AddWithValue("@worker", Common_Datas.Uid ?? string.Empty);
                    cmd.Parameters.AddWithValue("@sgb", psgb);
                    cmd.Parameters.AddWithValue("@memo", Ed_Memo.Text ?? string.Empty);
                    MySqlDataReader rdr = cmd.ExecuteReader();

                    if (gb.Equals("추가"))
                    {
                        DependencyService.Get<IMessage>().ShortAlert("추가했습니다.");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().ShortAlert("완료했습니다.");
                        Common_Datas.Search_Location = string.Empty;
                        E_Location.Text = string.Empty;
                        CV_SearchProduct.SelectedItem = null;
                        CV_SearchProduct.ItemsSource = null;
                    }

                    Common_Datas.Search_Barcode = string.Empty;
                    E_SearchStr.Text = string.Empty;

                    E_Box.Text = string.Empty;
                    E_BoxBulk.Text = string.Empty;
                    E_Bulk.Text = string.Empty;
                    L_Checkq.Text = string.Empty;
                    // Reassigning the picker's items clears its selection for the next entry. The
                    // search text and quantity fields are cleared in both modes.
                    P_Sgb.ItemsSource = Common_Datas.SGB_Val.Select(s => s.sgb_Name).ToList();
                    Ed_Memo.Text = string.Empty;


                }
                catch (Exception ex)
                {
                    bool wnetgb = Common_Datas.Network_Check();
                    Application.Current.MainPage = new NavigationPage(new ErrorPage(wnetgb, System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
                }
                conn.Close();
            }
        }

        protected override bool OnBackButtonPressed()
        {

            // Pops this page itself and returns true, so the platform's default back handling does
            // not also run.
            Navigation.PopAsync();

            return true;
        }
    }
}
