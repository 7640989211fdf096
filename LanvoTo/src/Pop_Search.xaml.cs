/*
 * Runs a product search popup: a free-text term is matched against a MySQL product table, the
 * matches fill CV_SearchP, and the barcode of the tapped row is written to
 * Common_Datas.Search_Barcode before the popup closes. The search runs once on open with the
 * stored barcode, then again each time the entry is completed or unfocused.
 */
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanvoTo.ModelCS;
using System.Reflection;
using MySqlConnector;

namespace LanvoTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Pop_Search : Popup
    {
        /// <summary>
        /// Reused across searches; cleared and refilled on each run.
        /// </summary>
        public List<Model_Str> SearchList = new List<Model_Str>();
        public Pop_Search()
        {
            InitializeComponent();
            E_SearchP.Text = Common_Datas.Search_Barcode;
            Get_SearchList();
        }

        private void E_SearchP_Completed(object sender, EventArgs e)
        {
            Get_SearchList();
        }

        private void E_SearchP_Unfocused(object sender, FocusEventArgs e)
        {
            Get_SearchList();
        }

        public void Get_SearchList()
        {
            MySqlConnection conSql = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conSql.Open();
                // The term may appear anywhere in the joined six columns; IFNULL stops one null
                // column from nulling the whole CONCAT, and an empty term matches every row.
                MySqlCommand cmd = new MySqlCommand(@"SELECT maincategory, prodname, barcode, speccode, prodcode FROM c_product WHERE CONCAT(IFNULL(barcode,''), IFNULL(prodname,''), IFNULL(koreaname, ''), IFNULL(maincategory,''), IFNULL(speccode,''), IFNULL(shape, '')) LIKE CONCAT('%', @search, '%')", conSql);
                cmd.Parameters.AddWithValue("@search", E_SearchP.Text ?? "");
                MySqlDataReader dr = cmd.ExecuteReader();

                // Detaching first makes the view reload the plain List when it is reassigned; with
                // no rows it stays null, so the view shows nothing.
                CV_SearchP.ItemsSource = null;
                SearchList.Clear();
                
                if (dr.HasRows)
                {
                    while(dr.Read())
                    {
                        SearchList.Add(new Model_Str(dr["maincategory"].ToString(), dr["prodname"].ToString(), dr["barcode"].ToString(), dr["speccode"].ToString(), "", "", "", "", "", ""));
                    }

                    CV_SearchP.ItemsSource = SearchList;
                    conSql.Close();
                }
            }
            catch (System.Exception ex)
            {
                bool bNetWork = Common_Datas.Network_Check();
                // Any failure replaces the whole main page with an error page.
                Application.Current.MainPage = new NavigationPage(new ErrorPage(bNetWork, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
            }
            conSql.Close();
        }

        private void CV_SearchP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Str3 holds the barcode set when the row was built.
            Common_Datas.Search_Barcode = ((Model_Str)(CV_SearchP.SelectedItem)).Str3;

            Dismiss("");
        }
    }

}
