/*
 * Shows rack stock for one barcode. The constructor queries MySQL for quantities per location,
 * loads them into the static table DT_Read and into the list bound to the collection view, then
 * selects the first row. That selection raises OnCViewSelectionChanged, which calls
 * Update_ProdVals to fill the detail labels from the matching table row, work out the stock
 * difference and start the image load. Update_ProdVals also stores the location in
 * Common_Datas.Search_Location, which Tapped_Frame later passes to Selected_Addr. A database error
 * replaces the whole main page with an error page.
 */
using LanvoTo.ModelCS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Selected_Product : ContentPage
    {
        /// <summary>
        /// Static, so every Selected_Product instance shares one table. Each Get_Rackni_Cal call
        /// replaces it, and Update_ProdVals reads its columns by position.
        /// </summary>
        public static DataTable DT_Read = new DataTable();
        /// <summary>
        /// Total of the per-location quantities across all returned rows, reset to 0 at the start
        /// of each query.
        /// </summary>
        public static int RNq = 0;

        /// <summary>
        /// Filled in the same order as DT_Read.Rows, so an item's index in this list is its row
        /// index in the table.
        /// </summary>
        public List<Model_Str> SearchList = new List<Model_Str>();

        public Selected_Product(string l_barcode = "")
        {
            InitializeComponent();

            L_DName.Text = l_barcode + " 상세 조회";

            Get_Rackni_Cal(l_barcode);
        }

        public void Get_Rackni_Cal(string l_barcode = "")
        {
            string query = string.Empty;

            MySqlConnector.MySqlConnection newConnection = new MySqlConnector.MySqlConnection(Common_Datas.connStr);

            try
            {
                newConnection.Open();

                if (!string.IsNullOrEmpty(l_barcode))
                {
                    // Rows are grouped per location, and locations whose total is zero are
                    // dropped. The column order here fixes the positions Update_ProdVals uses: 0
                    // location, 1 q, 2 sgb, 3 memo, 4 maincategory, 5 prodname, 6 speccode, 7
                    // shape, 8 main_q.
                    query = "SELECT a.location, SUM(a.quantity) AS q, a.sgb, a.memo, b.maincategory, b.prodname, b.speccode, b.shape ,c.main_q " +
                            "FROM r_rackni a " +
                            "LEFT JOIN c_product b " +
                            "ON a.prodcode = b.prodcode " +
                            "LEFT JOIN vs_wh_q c ON c.prodcode = b.prodcode " +
                            "WHERE a.barcode = @barcode " +
                            "GROUP BY a.location " +
                            "HAVING q != 0 " +
                            "ORDER BY a.wdate desc ";
                }

                MySqlConnector.MySqlCommand selectCommand = new MySqlConnector.MySqlCommand(query, newConnection);
                selectCommand.Parameters.AddWithValue("@barcode", l_barcode);
                MySqlConnector.MySqlDataReader SDR = selectCommand.ExecuteReader();

                string recQTYStr = string.Empty;

                CV_Selected_Product.ItemsSource = null;
                SearchList.Clear();

                DT_Read = new DataTable();

                RNq = 0;

                if (SDR.HasRows)
                {
                    int count = SDR.FieldCount;

                    for (int idx = 0; idx < count; idx++)
                    {
                        string cname = SDR.GetName(idx);
                        DT_Read.Columns.Add(cname);
                    }

                    while (SDR.Read())
                    {
                        DataRow DR = DT_Read.NewRow();

                        for (int idx2 = 0; idx2 < SDR.FieldCount; idx2++)
                        {
                            DR[idx2] = SDR[idx2];
                        }

                        DT_Read.Rows.Add(DR);

                        recQTYStr = SDR["q"]?.ToString() ?? "0";

                        RNq += Convert.ToInt32(recQTYStr);
                    }

                    SearchList = new List<Model_Str>();

                    foreach (DataRow DR in DT_Read.Rows)
                    {
                        SearchList.Add(new Model_Str(DR["location"].ToString(), DR["q"].ToString(), "", "", "", "", "", "", "", ""));
                    }

                    CV_Selected_Product.ItemsSource = SearchList;

                    newConnection.Close();

                    // Selecting the first item raises OnCViewSelectionChanged, which fills the
                    // details for row 0. With no rows nothing is selected and the detail labels
                    // are left unset.
                    CV_Selected_Product.SelectedItem = SearchList[0];
                }
            }
            catch (Exception ex)
            {
                bool hasInternet = Common_Datas.Network_Check();

                // The error page receives the network state, this method's full name and the
                // exception text, with apostrophes turned into spaces.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(hasInternet, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
            }

            // This close also runs on the no-rows and exception paths, which skip the close inside
            // the block.
            newConnection.Close();
        }

        public async void Get_Image(string p_shape)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var response = await client.GetAsync(p_shape);

                    // Only a "Not Found" reason phrase switches to the placeholder image; other
                    // failure statuses, and an unreachable server, still assign the original address.
                    if (response.ReasonPhrase.Equals("Not Found"))
                    {
                        p_shape = "http://imageserver.example/ShapeImage/noimage.jpg";
                    }
                }
                catch (Exception)
                {
                }

                // This runs once the request finishes or fails, since exceptions are swallowed.
                // Because the method is async void, Update_ProdVals does not wait for it.
                I_Img.Source = p_shape;
            }
        }

        public void Update_ProdVals(int l_selnum)
        {
            Common_Datas.SGBString g_sgbstr;

            int diffq = 0;

            L_Maincategory.Text = DT_Read.Rows[l_selnum][4].ToString();
            L_Prodname.Text = DT_Read.Rows[l_selnum][5].ToString();
            // The barcode label comes from Common_Datas.Search_Barcode rather than from the query
            // row.
            L_Barcode.Text = Common_Datas.Search_Barcode;
            L_Speccode.Text = DT_Read.Rows[l_selnum][6].ToString();
            L_Whq.Text = DT_Read.Rows[l_selnum][8].ToString();
            L_Shape.Text = DT_Read.Rows[l_selnum][7].ToString();
            L_Sgb.Text = DT_Read.Rows[l_selnum][2].ToString();
            L_Memo.Text = DT_Read.Rows[l_selnum][3].ToString();

            // Head-office stock minus the total across all rack locations, not just the selected
            // one; for example main_q 50 and rack rows of 12 and 8 give RNq 20 and a difference of
            // 30. An empty main_q from the left join (no head-office row) counts as 0.
            diffq = Convert.ToInt32(string.IsNullOrEmpty(L_Whq.Text) ? "0" : L_Whq.Text) - RNq;

            L_RNq.Text = RNq.ToString();
            L_DIFq.Text = diffq.ToString();

            Get_Image("http://imageserver.example/ShapeImage/" + DT_Read.Rows[l_selnum][7].ToString() + ".jpg");

            g_sgbstr = Common_Datas.Get_SGB_Val(L_Sgb.Text);
            // The label's background color comes from the struct that Get_SGB_Val returns for the
            // sgb text.
            L_Sgb.BackgroundColor = g_sgbstr.sgb_Color;

            Common_Datas.Search_Location = DT_Read.Rows[l_selnum][0].ToString();
        }

        protected override bool OnBackButtonPressed()
        {
            // Pops this page itself and returns true, so the platform does not also handle the
            // back press.
            Navigation.PopAsync();

            return true;
        }

        private void OnCViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection.Count > 0) 
            {
                // An empty selection is skipped above; the item's position in SearchList is used
                // directly as the DT_Read row index.
                int selectedIndex = SearchList.IndexOf((Model_Str)e.CurrentSelection[0]);

                Update_ProdVals(selectedIndex);
            }
        }

        private async void Tapped_Frame(object sender, EventArgs e)
        {
            // Once the main page's navigation stack holds more than five pages, a warning is shown
            // instead of pushing another page.
            if (Application.Current.MainPage.Navigation.NavigationStack.Count > 5)
                {
                await DisplayAlert("경고", "탐색 화면 최대치에 도달하여 이동 할 수 없습니다.", "확인");
            }
            else
            {
                // Opens the address page for the location stored by the most recent
                // Update_ProdVals call.
                await Navigation.PushAsync(new Selected_Addr(Common_Datas.Search_Location));
            }
        }
    }
}
