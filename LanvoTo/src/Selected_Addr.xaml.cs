/*
 * Shows the products stored at one rack location and the details of whichever one is selected. The
 * constructor's query loads that location's rows into the static DT_Read table and sums their
 * quantities into RNq. It then builds SearchList, with one name/quantity item per row in the same
 * order, and binds it to the collection view. A selection change maps the chosen item back to its
 * DT_Read row index and calls Update_ProdVals. That method re-queries the barcode's total
 * quantity, fills the detail labels and loads the shape image. Tapping the frame opens the product
 * page for Common_Datas.Search_Barcode.
 */
using LanvoTo.ModelCS;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Selected_Addr : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance of this page; each load replaces it with a
        /// fresh table.
        /// </summary>
        public static DataTable DT_Read = new DataTable();
        public static int RNq = 0;
        public List<Model_Str> SearchList = new List<Model_Str>();
        /// <summary>
        /// The location text becomes the page title and the key for the query.
        /// </summary>
        public Selected_Addr(string l_addr = "")
        {
            InitializeComponent();
            L_DName.Text = l_addr + " 상세 조회";
            Get_Rackni_Cal(l_addr);
        }
        public void Get_Rackni_Cal(string l_addr = "")
        {
            string SqlText = string.Empty;
            MySqlConnection Myconn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                Myconn.Open();
                if (!string.IsNullOrEmpty(l_addr))
                {
                    // Rows are grouped per product, and products whose summed quantity is zero are
                    // dropped by the HAVING clause. The column order fixes the positional indexes
                    // Update_ProdVals reads: 0 barcode, 1 q, 2 sgb, 3 memo, 4 maincategory, 5
                    // prodname, 6 speccode, 7 shape, 8 main_q.
                    SqlText = "SELECT a.barcode, SUM(a.quantity) AS q, MAX(a.sgb), MAX(a.memo), " +
                                "b.maincategory, b.prodname, b.speccode, b.shape ,c.main_q " +
                                "FROM r_rackni a " +
                                "LEFT JOIN c_product b " +
                                "ON a.prodcode = b.prodcode " +
                                "LEFT JOIN vs_wh_q c " +
                                "ON c.prodcode = b.prodcode " +
                                "WHERE a.location = @location " +
                                "GROUP BY a.prodcode " +
                                "HAVING q != 0 " +
                                "ORDER BY a.wdate desc "
                                ;
                }
                MySqlCommand cmd = new(SqlText, Myconn);
                cmd.Parameters.AddWithValue("@location", l_addr);
                MySqlDataReader MyReader = cmd.ExecuteReader();
                string Sval = string.Empty;
                CV_Selected_Product.ItemsSource = null;
                SearchList.Clear();
                // Reset before reading, so a reload never mixes in rows or totals from an earlier
                // location.
                DT_Read = new DataTable();
                RNq = 0;

                if (MyReader.HasRows)
                {
                    int fieldcount_i = MyReader.FieldCount;
                    // 컬럼명 구하기
                    for (int fc = 0; fc < fieldcount_i; fc++)
                    {
                        string fieldname = MyReader.GetName(fc);
                        // Columns take the reader's own names, so the aggregate columns other than
                        // q are easier to reach by position than by name.
                        DT_Read.Columns.Add(fieldname);
                    }
                    // 이제 데이터 읽기
                    while (MyReader.Read())
                    {
                        DataRow dr = DT_Read.NewRow();
                        for (int i = 0; i < MyReader.FieldCount; i++)
                        {
                            if (i.Equals(0))
                            {
                                // Overwritten on every row, so after the loop it holds the last
                                // row's barcode until Update_ProdVals sets it from the selected
                                // row.
                                Common_Datas.Search_Barcode = MyReader["barcode"].ToString();
                            }
                            dr[i] = MyReader[i];
                        }
                        DT_Read.Rows.Add(dr);
                        Sval = MyReader["q"]?.ToString() ?? "0";
                        // Running total for the location; rows with q 3 and 5 give RNq 8.
                        RNq += Convert.ToInt32(Sval);
                    }
                    SearchList = new List<Model_Str>();
                    foreach (DataRow row in DT_Read.Rows)
                    {
                        // Built in DT_Read row order, so an item's index in SearchList is also its
                        // row index in DT_Read.
                        SearchList.Add(new Model_Str(row["prodname"].ToString(),
                            row["q"].ToString(), "", "", "", "", "", "", "", ""));
                    }
                    CV_Selected_Product.ItemsSource = SearchList;
                    Myconn.Close();
                    // Selecting the first item loads its details through the selection-changed
                    // handler when the view raises that event.
                    CV_Selected_Product.SelectedItem = SearchList[0];
                }
            }
            catch (Exception ex)
            {
                bool IsConnected = Common_Datas.Network_Check();
                // The error page becomes the app's main page inside a new NavigationPage,
                // replacing the current navigation stack.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(IsConnected, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
            }
            Myconn.Close();
        }
        public async void Get_Image(string p_shape)
        {
            using HttpClient client = new();
            // Only a "Not Found" reason swaps in the placeholder picture; any other failure, an
            // unreachable server too, keeps the original address.
            try
            {
                if ((await client.GetAsync(p_shape)).ReasonPhrase.Equals("Not Found"))
                {
                    p_shape = "http://images.example/ShapeImage/noimage.jpg";
                }
            }
            catch (Exception)
            {
            }
            I_Img.Source = p_shape;
        }
        public void Update_ProdVals(int l_selnum)
        {
            int diffq = 0;
            int qty = 0;
            string qtyStr = string.Empty;
            Common_Datas.SGBString sGBString;
            MySqlConnection Myconn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                Myconn.Open();
                string SqlText = "SELECT prodcode, barcode, SUM(quantity) AS q FROM r_rackni a " +
                                    "WHERE barcode = @barcode " +
                                    "GROUP BY prodcode ";

                MySqlCommand cmd = new(SqlText, Myconn);
                // The barcode comes from column 0 of the selected row. The query is not limited to
                // this location, so rows for the barcode at all racks are summed per product.
                cmd.Parameters.AddWithValue("@barcode", DT_Read.Rows[l_selnum][0].ToString());
                MySqlDataReader MyReader = cmd.ExecuteReader();

                if (MyReader.HasRows)
                {
                    // 이제 데이터 읽기
                    while (MyReader.Read())
                    {
                        // If more than one product group comes back, only the last group's sum is
                        // kept.
                        qtyStr = MyReader["q"]?.ToString() ?? "0";
                    }
                    qty = Convert.ToInt32(qtyStr);
                }
                //품명 담기
                L_Maincategory.Text = DT_Read.Rows[l_selnum][4].ToString();
                L_Prodname.Text = DT_Read.Rows[l_selnum][5].ToString();
                L_Barcode.Text = DT_Read.Rows[l_selnum][0].ToString();
                L_Speccode.Text = DT_Read.Rows[l_selnum][6].ToString();
                L_Whq.Text = DT_Read.Rows[l_selnum][8].ToString();
                L_Sgb.Text = DT_Read.Rows[l_selnum][2].ToString();
                L_Shape.Text = DT_Read.Rows[l_selnum][7].ToString();
                L_Memo.Text = DT_Read.Rows[l_selnum][3].ToString();
                // Head-office stock minus rack stock; with main_q 10 and qty 6 the display value
                // is 4. An empty main_q from the left join (no head-office row) counts as 0.
                diffq = Convert.ToInt32(string.IsNullOrEmpty(L_Whq.Text) ? "0" : L_Whq.Text) - qty;
                // Shows the barcode's total from the query above, not the per-location q shown in
                // the list.
                L_RNq.Text = qty.ToString();
                L_DIFq.Text = diffq.ToString();
                // Get_Image is async void and not awaited, so the image may appear after this
                // method has returned.
                Get_Image("http://images.example/ShapeImage/" + DT_Read.Rows[l_selnum][7].ToString() + ".jpg");
                // The sgb label's background colour comes from the struct returned for its text.
                sGBString = Common_Datas.Get_SGB_Val(L_Sgb.Text);
                L_Sgb.BackgroundColor = sGBString.sgb_Color;
                // Keeps the frame tap pointed at the product currently shown.
                Common_Datas.Search_Barcode = L_Barcode.Text;
            }
            catch (Exception ex)
            {
                bool IsConnected = Common_Datas.Network_Check();
                Application.Current.MainPage = new NavigationPage(new ErrorPage(IsConnected, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
            }
            Myconn.Close();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the default back handling after this page has been popped.
            Navigation.PopAsync();
            return true;
        }

        void OnCViewSelectionChanged(System.Object sender, Xamarin.Forms.SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count > 0)
            {
                // The selected item's index doubles as its DT_Read row index, because both lists
                // share one order.
                int selectedIndex = SearchList.IndexOf((Model_Str)e.CurrentSelection[0]);
                Update_ProdVals(selectedIndex);
            }
        }
        async void Tapped_Frame(System.Object sender, System.EventArgs e)
        {
            // When the main page's stack already holds more than five pages, a warning is shown
            // and no page is pushed.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 5)
            {
                await DisplayAlert("경고", "탐색 화면 최대치에 도달하여 이동 할 수 없습니다.", "확인");
                return;
            }
            await Navigation.PushAsync(new Selected_Product(Common_Datas.Search_Barcode));
        }
    }
}
