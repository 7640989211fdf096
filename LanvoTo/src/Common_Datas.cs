using MySqlConnector;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;


namespace LanvoTo
{
    public class Common_Datas
    {
        // 로그인 관련
        public static MySqlConnectionStringBuilder Mconn = new MySqlConnectionStringBuilder()
        {
            Server = "db-server.example",
            UserID = "<db_user>",
            Password = "<db_password>",
            Database = "TeldalorWeb",
            Port = 3308,
            ConnectionTimeout = 15
        };
        public static MySqlConnectionStringBuilder Tconn = new MySqlConnectionStringBuilder()
        {
            Server = "db-server.example",
            UserID = "<db_user>",
            Password = "<db_password>",
            Database = "t_web",
            Port = 3308
        };
        public static string connStr = Mconn.ToString();
        public static string INI_ServerName = string.Empty;                                 // 현재 연결된 서버기기명
        public static string INI_Version = string.Empty;                                    // ini 버전
        public static string INI_OTAURL = string.Empty;                                     // ini - OTA URL
        public static string INI_ExtStr = string.Empty;
        public static string Uid = string.Empty;                                            // 로그인 User ID
        public static string Uphone = string.Empty;                                         // Uphone
        public static string Upw = string.Empty;                                            // 로그인 User PW
        public static string Uchange = string.Empty;                                        // 로그인 User PW 변경

        // 권한 값
        public static string Ugroup = string.Empty;                                         // 로그인 User 그룹
        public static string Udept = string.Empty;

        public static string Ugb = string.Empty;                                            // 구분

        // 앱 속성
        public static string GetAppName = string.Empty;                                     // 실행되고 있는 앱 명
        public static string GetAppRev = string.Empty;                                      // 앱 버전

        // 선택된 창고/바코드 변수
        public static string Selected_WH = string.Empty;
        public static string Selected_Barcode = string.Empty;
        public static string Selected_Price = string.Empty;

        // 검색(변수)
        public static string Search_WH = string.Empty;
        public static string Search_SDate = DateTime.Today.AddDays(-30).ToString();         // 검색 시작일.
        public static string Search_EDate = DateTime.Today.AddDays(-1).ToString();          // 검색 종료일.
        public static string Search_Brand = string.Empty;
        public static string Search_MainCategory = string.Empty;
        public static string Search_Category = string.Empty;
        public static string Search_Sname = string.Empty;
        public static string Img_Name = string.Empty;                                       // 이미지 검색 바코드(상품)

        public static int Delay_msec = 100;                                                 // Delay(밀리초)

        // 팝업 작동
        public static bool Pop_Network = false;                                             // 네크워크 팝업 작동
        public static string Pop_Page = string.Empty;
        public static string Pop_Err = string.Empty;


        // 버튼 클릭 시, 전달 되는 항목
        public static string Search_Location = string.Empty;                                // 로케이션
        public static string Search_Barcode = string.Empty;                                 // 바코드

        // 구분자와 색상
        public static SGBString[] SGB_Val = new SGBString[] {
            new SGBString() { sgb_index = 0, sgb_Name = "구분없음", sgb_Color = Color.White },
            new SGBString() { sgb_index = 1, sgb_Name = "트레이더스", sgb_Color = Color.LightCyan },
            new SGBString() { sgb_index = 2, sgb_Name = "코스트코", sgb_Color = Color.LightYellow },
            new SGBString() { sgb_index = 3, sgb_Name = "롯데마트(빅마켓)", sgb_Color = Color.LightPink },
            new SGBString() { sgb_index = 4, sgb_Name = "3자물류", sgb_Color = Color.LightBlue },
            new SGBString() { sgb_index = 5, sgb_Name = "홈쇼핑(온라인)", sgb_Color = Color.LightGray },
            new SGBString() { sgb_index = 6, sgb_Name = "기타", sgb_Color = Color.LightSalmon }
        };

        //권한 플래그
        [Flags]
        public enum Common_Authority
        {
            [Description("퇴직 - 권한없음")]
            None = 0,

            [Description("일반")]
            Normal = 1,

            [Description("물류")]
            Logistics = 2,

            [Description("매니저")]
            Manager = 4,

            [Description("원가조회")]
            Wonga = 8,

            [Description("지게차")]
            Fork = 16,

            [Description("품목 요청")]
            ReqProduct = 32,

            [Description("품목 업로드")]
            UpProduct = 64,

            [Description("개발자")]
            Developer = 16383,
        }

        public struct SGBString
        {
            public int sgb_index;
            public string sgb_Name;
            public Color sgb_Color;
        }


        // 보낸 창고 목록 중에 알맞은 값인지 검색
        public static bool Check_Warehouse(string in_str)
        {
            foreach (var str in LoginPage.G_Snames)
            {
                if (str == in_str)
                {
                    return true;
                }
            }
            return false;
        }


        // 권한 체크로직
        public static bool Check_Auth(string in_auth, Common_Authority check_a)
        {
            bool gb = false;

            Common_Authority read_au = (Common_Authority)int.Parse(in_auth);

            if (read_au.HasFlag(check_a))
            {
                gb = true;
            }

            return gb;
        }

        // pShape 이미지 전달 및 없으면 noimage로 표시
        public static async Task<string> Get_Image(string p_shape)
        {
            using (var client = new HttpClient())
            {
                var result = await client.GetAsync(p_shape);

                if (result.ReasonPhrase.Equals("Not Found"))
                {
                    p_shape = "http://images.example/ShapeImage/noimage.jpg";
                }
            }
            Img_Name = p_shape;
            return p_shape;
        }


        // 네트워크 체크
        public static bool Network_Check()
        {
            bool bresult = false;
            try
            {
                bool isNetwork = NetworkInterface.GetIsNetworkAvailable();
                if (isNetwork.Equals(true))
                {
                    WebClient webclient = new WebClient();
                    if (webclient.DownloadString("http://www.msftncsi.com/ncsi.txt") != "Microsoft NCSI" && isNetwork)
                    {
                        bresult = false; //네트워크 연결 장애
                    }
                    else
                    {
                        bresult = true; //네트워크 연결 완료..
                    }
                }
            }
            catch (WebException)
            {
                bresult = false; //네트워크 연결 장애
            }
            return bresult;
        }

        // 구분자 이름으로 값 반환.
        public static SGBString Get_SGB_Val(string l_name)
        {
            SGBString tempStr;

            tempStr.sgb_index = Common_Datas.SGB_Val[0].sgb_index;
            tempStr.sgb_Name = Common_Datas.SGB_Val[0].sgb_Name;
            tempStr.sgb_Color = Common_Datas.SGB_Val[0].sgb_Color;

            for (int i = 0; i < Common_Datas.SGB_Val.Length; i++) {
                if (Common_Datas.SGB_Val[i].sgb_Name.Equals(l_name))
                {
                    tempStr.sgb_index = Common_Datas.SGB_Val[i].sgb_index;
                    tempStr.sgb_Name = Common_Datas.SGB_Val[i].sgb_Name;
                    tempStr.sgb_Color = Common_Datas.SGB_Val[i].sgb_Color;
                    break;
                }

            }
            return tempStr;
        }
    }


}
