namespace LanvoTo.ModelCS
{
    // One list row: the pages fill Str1 to Str10 with query columns and the XAML binds them.
    public class Model_Str
    {
        public string Str1 { get; set; }
        public string Str2 { get; set; }
        public string Str3 { get; set; }
        public string Str4 { get; set; }
        public string Str5 { get; set; }
        public string Str6 { get; set; }
        public string Str7 { get; set; }
        public string Str8 { get; set; }
        public string Str9 { get; set; }
        public string Str10 { get; set; }

        public Model_Str(string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, string str9, string str10)
        {
            Str1 = str1;
            Str2 = str2;
            Str3 = str3;
            Str4 = str4;
            Str5 = str5;
            Str6 = str6;
            Str7 = str7;
            Str8 = str8;
            Str9 = str9;
            Str10 = str10;
        }
    }
}
