using MySqlConnector;
using System;
using System.Reflection;
using Xamarin.Forms;

namespace LanvoTo.CommonCS
{
    public class DataCheckActivity
    {
        // Checks the shared value its caller has just set: "Location" wants a non-blank
        // Common_Datas.Search_Location; anything else wants exactly one c_product row whose barcode
        // is Common_Datas.Search_Barcode.
        public static bool Check_rData(string p_gb)
        {
            if (p_gb.Equals("Location"))
            {
                return !string.IsNullOrEmpty(Common_Datas.Search_Location?.Trim());
            }

            bool rslt = false;
            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            try
            {
                conn.Open();
                MySqlCommand cmd = new MySqlCommand("SELECT COUNT(*) FROM c_product WHERE barcode = @barcode", conn);
                cmd.Parameters.AddWithValue("@barcode", Common_Datas.Search_Barcode ?? string.Empty);
                rslt = Convert.ToInt32(cmd.ExecuteScalar()).Equals(1);
            }
            catch (Exception ex)
            {
                bool N_check = Common_Datas.Network_Check();
                Application.Current.MainPage = new NavigationPage(new ErrorPage(N_check, MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + MethodBase.GetCurrentMethod().Name, ex.ToString().Replace("'", " ")));
            }
            conn.Close();
            return rslt;
        }
    }
}
