using MySqlConnector;
using System;
using Xamarin.Forms;

namespace LanvoTo
{
    public class LogActivity
    {
        public static void Insert_Log(string p_page, string p_err = null, string p_uid = null, string p_depart = null)
        {
            int count = 0;
            bool loggb = false;

            if (string.IsNullOrEmpty(p_uid)) { p_uid = Common_Datas.Uid; }
            if (string.IsNullOrEmpty(p_depart)) { p_depart = Common_Datas.Udept; }

            MySqlConnection conn = new MySqlConnection(Common_Datas.connStr);
            conn.Close();
            do
            {
                count++;

                try
                {
                    string insertQuery = "INSERT INTO c_damsouser_log(user, program, department, action, detail_action) VALUES(@user, @program, @department, @action, @detail_action)";
                    conn.Open(); // MySqlConnection클래스을 이용하여 MYSQL 데이터에 Open()

                    // 명령전달 - MYSQL에 질의시작.(Insert문)
                    MySqlCommand cmd = new MySqlCommand(insertQuery, conn);
                    cmd.Parameters.AddWithValue("@user", p_uid ?? string.Empty);
                    cmd.Parameters.AddWithValue("@program", Common_Datas.GetAppName ?? string.Empty);
                    cmd.Parameters.AddWithValue("@department", p_depart ?? string.Empty);
                    cmd.Parameters.AddWithValue("@action", p_page ?? string.Empty);
                    cmd.Parameters.AddWithValue("@detail_action", p_err ?? string.Empty);
                    cmd.ExecuteReader(); // MYSQL 마지막 행 입력
                    conn.Close();

                    loggb = true;
                    break;
                }
                catch (Exception t)
                {
                    Console.WriteLine(t.ToString());
                    conn.Close();
                }

            } while (count < 3);

            // 로그남기는데 3회이상 시도했지만 실패되었으면.
            if (loggb == false)
            {
                DependencyService.Get<IMessage>().LongAlert("로그를 남기지 못했습니다. \n 네트워크를 확인해주세요.");
            }
            conn.Close();
        }
    }
}
