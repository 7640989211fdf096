/*
 * Moves all stock held at one rack location to another by writing offsetting quantity rows into
 * r_rackni. Get_DataList trims and upper-cases the source entry, then reads its per-product sums
 * into the shared DT_Read table and the on-screen list. Check_DLocation requires the destination's
 * quantities to total zero. Update_Location then books each DT_Read row as a positive row at the
 * destination and a negative row at its source, so Get_DataList must run before it for the rows to
 * match the current source. Any database error replaces the app's main page with an error page.
 */
using LanvoTo.ModelCS;
using System;
using System.Collections.Generic;
using System.Data;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanvoTo
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Move_Rack : ContentPage
    {
        /// <summary>
        /// Holds one row per product with a non-zero sum at the last searched source, with the
        /// columns named by the Get_DataList query. Being static, it is shared by every instance of
        /// this page and keeps its rows after the page is left.
        /// </summary>
        public static DataTable DT_Read = new DataTable();
        public static int RNq = 0;

        //==========================================================================================
        public List<Model_Str> SearchList = new List<Model_Str>();
        //──────────────────────────────────────────────────────────────────────────────────────────── 
        public Move_Rack()
        {
            InitializeComponent();
        }
        //───────────────────────────────────────────────────────────────────────────────        
        protected override bool OnBackButtonPressed()
        {
            // The pop is not awaited. Returning true marks the back press as handled, so the
            // platform does not also run its default back navigation.
            Navigation.PopAsync();

            return true;
        }
        //───────────────────────────────────────────────────────────────────────────────
        // 조회 버튼 클릭시
        private async void Search_Clicked(object sender, EventArgs e)
        {       
            // Two buttons share this handler and are told apart by their caption text, so changing
            // a caption in the XAML changes which branch runs.
            Button btn = (Button)sender;

            if (btn.Text.Equals("검색"))
            {
                // The returned count decides the next field. With no stock found, focus goes back
                // to the source entry. Otherwise it moves on to the destination entry.
                if (Get_DataList().Equals(0))
                {
                    E_Location.Focus();
                }
                else
                {
                    E_DLocation.Focus();
                }
            }
            else if (btn.Text.Equals("변경 실행"))
            {                
                // This is an ordinal, case-sensitive compare of the raw entry texts. The unfocus
                // handlers trim and upper-case them, so "a-01 " and "A-01" are only caught as the
                // same address once both entries have lost focus.
                if (!string.Equals(E_Location.Text, E_DLocation.Text))
                {
                    // The source may have been typed after the last search, so its stock is read
                    // again before it is moved.
                    Get_DataList();
                    // The destination check runs first, and the move runs only when it passes.
                    // With an empty source, Get_DataList leaves DT_Read as it was, but
                    // Update_Location returns false on the empty address and the failure alert is
                    // shown.
                    if (Check_DLocation() && Update_Location(E_Location.Text, E_DLocation.Text))
                    {                        
                        await DisplayAlert("완료", E_Location.Text + " 주소 =>> " + E_DLocation.Text + " 주소에 이동을 완료 했습니다.", "확인");
                        // After a move the destination becomes the new source and is searched
                        // again, so the list shows the stock now standing there.
                        E_Location.Text = E_DLocation.Text;
                        E_DLocation.Text = string.Empty;

                        Get_DataList();
                        E_Location.Focus();
                    }
                    else
                    {
                        await DisplayAlert("실패", E_Location.Text + " 주소 =>> " + E_DLocation.Text + " 주소에 이동에 실패 했습니다. 확인하시기 바랍니다.", "확인");
                    }                    
                }
                else
                {
                    await DisplayAlert("경고", "같은 주소에는 이동 할 수 없습니다.", "확인");
                    E_DLocation.Focus();
                }
            }
        }

        //───────────────────────────────────────────────────────────────────────────────
        // 위치 스캔 버튼 클릭시
        private async void LScan_Clicked(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            
            // The popup is awaited, and the scanned text is then read back from
            // Common_Datas.Search_Location. An empty value leaves both entries unchanged.
            await Xamarin.CommunityToolkit.Extensions.NavigationExtensions.ShowPopupAsync(Navigation, new Pop_Scan("Location"));

            if (!string.IsNullOrEmpty(Common_Datas.Search_Location))
            {
                if (btn.Text.Equals("위치 스캔"))
                {
                    E_Location.Text = Common_Datas.Search_Location;
                    Get_DataList();
                }
                else if (btn.Text.Equals("변경 스캔"))
                {
                    // The scanned destination goes straight into the entry without trimming or
                    // upper-casing, and Check_DLocation queries with this exact text.
                    E_DLocation.Text = Common_Datas.Search_Location;

                    if (!string.Equals(E_Location.Text, E_DLocation.Text))
                    {
                        // The same sequence as the execute button: re-read the source, check the
                        // destination, move, then make the destination the new source.
                        Get_DataList();
                        if (Check_DLocation() && Update_Location(E_Location.Text, E_DLocation.Text))
                        {
                            await DisplayAlert("완료", E_Location.Text + " 주소 =>> " + E_DLocation.Text + " 주소에 이동을 완료 했습니다.", "확인");
                            E_Location.Text = E_DLocation.Text;
                            E_DLocation.Text = string.Empty;
                            Get_DataList();
                            E_Location.Focus();
                        }
                        else
                        {
                            await DisplayAlert("실패", E_Location.Text + " 주소 =>> " + E_DLocation.Text + " 주소에 이동에 실패 했습니다. 확인하시기 바랍니다.", "확인");
                        }
                    }
                    else
                    {
                        await DisplayAlert("경고", "같은 주소에는 이동 할 수 없습니다.", "확인");
                        E_DLocation.Focus();
                    }
                }                          
            }

            
        }
        //──────────────────────────────────────────────────────────────────────────────────────────── 
        /// <summary>
        /// 수량을 이동 하는 함수
        /// </summary>
        /// <param name="l_sloc">Source Location (source)</param>
        /// <param name="l_dloc">Destination Location (destination)</param>
        public bool Update_Location(string l_sloc, string l_dloc)
        {
            // Result becomes true once any single insert affects a row. Both phases run in one
            // transaction, so a failure in either books nothing.
            bool Result        = false;
            string Query_Text  = string.Empty;

            // An empty address on either side skips all database work and returns false.
            if ((!string.IsNullOrEmpty(l_sloc)) && (!string.IsNullOrEmpty(l_dloc)))
            {
                try
                {
                    Query_Text = "INSERT INTO r_rackni(location, prodcode, barcode, quantity, worker,sgb, memo) VALUES (@location, @prodcode, @barcode, @q, @worker, @sgb, @memo)";
                    using (MySqlConnector.MySqlConnection Mysql = new MySqlConnector.MySqlConnection(Common_Datas.connStr))
                    {
                        Mysql.Open();
                        // Every insert from both loops is bound to this one transaction, and
                        // nothing is kept until the Commit below.
                        MySqlConnector.MySqlTransaction Trans = Mysql.BeginTransaction();

                        using (var cmd = new MySqlConnector.MySqlCommand(Query_Text, Mysql, Trans))
                        {   //==============================================
                            //  목적지에 수량 등록
                            cmd.Parameters.Add("@location", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@prodcode", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@barcode", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@q", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@worker", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@sgb", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@memo", MySqlConnector.MySqlDbType.VarChar, 255);

                            // Each product row read by the last Get_DataList becomes one insert at
                            // the destination. If that search found nothing, DT_Read has no rows,
                            // Result stays false and the caller shows the failure alert.
                            foreach (DataRow row in DT_Read.Rows)
                            {
                                cmd.Parameters["@location"].Value = l_dloc;
                                cmd.Parameters["@prodcode"].Value = row["prodcode"];
                                cmd.Parameters["@barcode"].Value = row["barcode"];
                                // The value is the summed quantity as text from DT_Read. For
                                // example, a source sum of "12" is inserted at the destination as
                                // 12.
                                cmd.Parameters["@q"].Value = row["q"];
                                cmd.Parameters["@worker"].Value = row["worker"];
                                cmd.Parameters["@sgb"].Value = row["sgb"];
                                // The original memo gets a move tag in front of it. A null memo
                                // leaves just the tag.
                                cmd.Parameters["@memo"].Value = "[이동]" + row["memo"]?.ToString();
                                if (cmd.ExecuteNonQuery() > 0)
                                {
                                    Result = true;
                                }
                            }
                        }

                        // This command uses the same INSERT as the first phase. The source is
                        // emptied by adding a negating row rather than by deleting the existing
                        // rows.
                        using (var cmd = new MySqlConnector.MySqlCommand(Query_Text, Mysql, Trans))
                        {
                            //  기존 자료 삭제 (-수량 처리)
                            cmd.Parameters.Add("@location", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@prodcode", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@barcode", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@q", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@worker", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@sgb", MySqlConnector.MySqlDbType.VarChar, 255);
                            cmd.Parameters.Add("@memo", MySqlConnector.MySqlDbType.VarChar, 255);

                            foreach (DataRow row in DT_Read.Rows)
                            {
                                // The source location comes from the row's own location column,
                                // not from l_sloc. That column was filled with the trimmed,
                                // upper-cased entry text.
                                cmd.Parameters["@location"].Value = row["location"];
                                cmd.Parameters["@prodcode"].Value = row["prodcode"];
                                cmd.Parameters["@barcode"].Value = row["barcode"];
                                // The string "12" becomes -12, so the source's per-product sum
                                // drops to 0 and the HAVING clause in Get_DataList no longer lists
                                // it.
                                cmd.Parameters["@q"].Value = Convert.ToInt32(row["q"]) * -1;
                                cmd.Parameters["@worker"].Value = row["worker"];
                                cmd.Parameters["@sgb"].Value = row["sgb"];
                                cmd.Parameters["@memo"].Value = "[이동삭제]" + row["memo"]?.ToString();

                                if (cmd.ExecuteNonQuery() > 0)
                                {
                                    Result = true;
                                }
                            }
                        }

                        Trans.Commit();
                        Mysql.Close();
                    }

                }
                catch (Exception ex)
                {
                    Result = false;
                    bool check = Common_Datas.Network_Check();

                    // The whole navigation stack is replaced by an error page. It is given the
                    // network check result, this method's full name and the exception text with
                    // single quotes turned into spaces.
                    App.Current.MainPage = new NavigationPage(new ErrorPage(check, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'"," "), null, null));
                }
            }

            return Result;
        }
        //────────────────────────────────────────────────────────────────────────────────────────────
        public bool Check_DLocation()
        {
            bool Result       = false;
            string Query_Text = string.Empty;
            int Totq          = 0;
            string temp       = string.Empty;

            // Any error makes this return false, and the finally block closes the connection on
            // every path.
            MySqlConnector.MySqlConnection Mysql = new MySqlConnector.MySqlConnection(Common_Datas.connStr);
            try
            {
                Mysql.Open();
                // The quantities are summed per product at the destination, and those sums are
                // then added together below.
                Query_Text = "SELECT *, SUM(quantity) as q FROM r_rackni WHERE location = @location GROUP BY prodcode";

                MySqlConnector.MySqlCommand cmd = new MySqlConnector.MySqlCommand(Query_Text, Mysql);
                // The destination entry text is used exactly as it stands. Only E_DLoc_Unfocused
                // trims and upper-cases it.
                cmd.Parameters.AddWithValue("@location", E_DLocation.Text);
                MySqlConnector.MySqlDataReader rd = cmd.ExecuteReader();

                if (rd.HasRows)
                {
                    while (rd.Read())
                    {
                        temp = rd["q"]?.ToString() ?? "0";
                        
                        // For example, a destination with product X at 10 and -10 sums to 0 and
                        // passes. Any remaining non-zero total makes the result false, so the move
                        // is refused.
                        Totq += Convert.ToInt32(temp);
                    }

                    if (Totq.Equals(0))
                    {
                        Result = true;
                    }
                }
                else
                {
                    // A destination with no rows at all has never held stock and counts as free.
                    Result = true;
                }
            }
            catch (Exception ex)
            {
                Result = false;
                bool check = Common_Datas.Network_Check();

                App.Current.MainPage = new NavigationPage(new ErrorPage(check, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
            }
            finally
            {
                Mysql.Close();
            }

            return Result;
        }
        //───────────────────────────────────────────────────────────────────────────────
        //   재고 내역 가져 오기
        public int Get_DataList()
        {
            string Query_Text = string.Empty;
            int Result = 0;

            int Totq = 0;

            if (!string.IsNullOrEmpty(E_Location.Text))
            {
                // The normalized text is written back into the entry. It is this value that lands
                // in each row's location column and that Update_Location later negates against.
                E_Location.Text = E_Location.Text.Trim();
                E_Location.Text = E_Location.Text.ToUpper();

                MySqlConnector.MySqlConnection Mysql = new MySqlConnector.MySqlConnection(Common_Datas.connStr);
                try
                {
                    Mysql.Open();
                    // Worker is the current user id, not the worker stored on the rows, so the
                    // move rows are booked under the person doing the move. MAX picks one sgb and
                    // one memo per product, and HAVING drops products whose quantities already
                    // cancel out.
                    Query_Text = "SELECT a.barcode, SUM(a.quantity) AS q, MAX(a.sgb) as sgb, MAX(a.memo) as memo, b.maincategory, b.prodname, b.speccode, b.shape , b.prodcode, @uid as worker, a.location FROM r_rackni a LEFT JOIN c_product b ON a.prodcode = b.prodcode WHERE a.location = @location GROUP BY a.prodcode HAVING q != 0 ORDER BY a.wdate desc ";

                    MySqlConnector.MySqlCommand cmd = new MySqlConnector.MySqlCommand(Query_Text, Mysql);
                    cmd.Parameters.AddWithValue("@uid", Common_Datas.Uid);
                    cmd.Parameters.AddWithValue("@location", E_Location.Text);
                    MySqlConnector.MySqlDataReader rd = cmd.ExecuteReader();

                    // The list is detached before it is rebuilt. If the query returns no rows, it
                    // stays empty.
                    CV_Selected_Product.ItemsSource = null;

                    

                    SearchList.Clear();
                    // A fresh table replaces the shared one, so a later Update_Location sees only
                    // this search's rows.
                    DT_Read = new DataTable();

                    if (rd.HasRows)
                    {
                        for (int i = 0; i < rd.FieldCount; i++)
                        {
                            string colname = rd.GetName(i);
                            // The columns are created from the reader's field names, with no type
                            // given. Every value is therefore stored in DT_Read as text, which is
                            // why the quantity is parsed wherever it is used.
                            DT_Read.Columns.Add(colname);
                        }

                        while (rd.Read())
                        {
                            DataRow dr = DT_Read.NewRow();
                            for (int i = 0; i < rd.FieldCount; i++)
                            {
                                dr[i] = rd[i];
                            }
                            DT_Read.Rows.Add(dr);

                            // The count of distinct products found is this method's return value.
                            Result++;
                            Totq += int.Parse(rd["q"].ToString());
                        }
                        
                        SearchList = new List<Model_Str>();
                        foreach (DataRow row in DT_Read.Rows)
                        {                            
                            // Each list item shows only the product name and its summed quantity.
                            // The other constructor arguments are empty strings.
                            SearchList.Add(new Model_Str(row["prodname"].ToString(), row["q"].ToString(), "", "", "", "", "", "", "", ""));
                        }
                        
                        CV_Selected_Product.ItemsSource = SearchList;

                        L_sumA.Text = "검색된 품목수 : ";
                        L_sumB.Text = "검색된 품목합 : ";
                        L_sumA.Text += Result.ToString();
                        // The total is shown with thousands separators, so 1234 appears as
                        // "1,234".
                        L_sumB.Text += Totq.ToString("#,###");

                        Mysql.Close();
                    }
                    else
                    {
                        // When there are no rows, the item list is already cleared above and the
                        // sum labels go back to their captions.
                        L_sumA.Text = "검색된 품목수 : ";
                        L_sumB.Text = "검색된 품목합 : ";
                        DependencyService.Get<IMessage>().ShortAlert("작업가능한 대상이 없습니다.");
                    }
                }
                catch (Exception ex)
                {
                    bool check = Common_Datas.Network_Check();

                    // As in the other methods, an error swaps the main page for the error page.
                    // The count returned is whatever was reached before the failure.
                    App.Current.MainPage = new NavigationPage(new ErrorPage(check, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " "), null, null));
                }

                Mysql.Close();
            }

            return Result;
        }
        //───────────────────────────────────────────────────────────────────────────────
        private void E_Loc_Unfocused(object sender, FocusEventArgs e)
        {
            // When the source entry loses focus it is normalized the same way as in Get_DataList,
            // so comparisons with the destination see the cleaned text.
            if (!string.IsNullOrEmpty(E_Location.Text))
            {
                E_Location.Text = E_Location.Text.Trim();
                E_Location.Text = E_Location.Text.ToUpper();
            }
        }
        //───────────────────────────────────────────────────────────────────────────────
        private void E_DLoc_Unfocused(object sender, FocusEventArgs e)
        {
            if (!string.IsNullOrEmpty(E_DLocation.Text))
            {
                // The destination entry is normalized the same way. Check_DLocation relies on
                // this, because it reads the entry text directly.
                E_DLocation.Text = E_DLocation.Text.Trim();
                E_DLocation.Text = E_DLocation.Text.ToUpper();
            }
        }
        //───────────────────────────────────────────────────────────────────────────────
    }
}
