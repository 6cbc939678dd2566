/*
 * Writes two pie-chart XML files on each page load: one with visit counts for up to twelve search
 * engines, and one with the twelve most frequent referrer URLs that carry a query, each reduced to
 * its search keyword. Page_Load calls SaveContentData once per chart. That method picks a query by
 * sType, turns each result row into a slice element coloured by its row position, wraps the slices
 * in a pie root and writes the text to the mapped file path. The two calls share no state, so
 * their order does not matter.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using elvidex;

namespace elvidex.admin
{
    public partial class Content_Analysis : System.Web.UI.Page
    {
        //页面载入时发生的事件。
        protected void Page_Load(object sender, EventArgs e)
        {
            SaveContentData("chart/search_analysis.xml", "seanalysis");
            SaveContentData("chart/keywords_analysis.xml", "kwanalysis");
        }

        //生成图表数据.xml
        public void SaveContentData(string sFileName, string sType)
        {
            // Twelve colours, one per row of the Top 12 queries below; slice j uses sColor[j], so
            // a larger Top would index past the end.
            string[] sColor = { "0x54F034", "0x04D215", "0xB0DE09", "0xF8FF01", "0xFF9E01", "0xFF6600", "0xFF1F11", "0x814EE6", "0x008800", "0x880000", "0xF234B0", "0x0D8ECF" };
            string sSlice, sContent;

            // Starting empty means an unknown sType or an empty result still writes a pie element
            // with no slices.
            sSlice = "";
            DataSet ds = new DataSet();

            switch (sType.ToLower())
            {
                case "seanalysis":
                    ds = new obnoro.Connection().GetDataSet("Select Top 12 S_Name,S_Url From Stat_Search_Engine", "SearchEngine");
                    int lSeCount = ds.Tables["SearchEngine"].Rows.Count;
                    string[,] sSearchEngine = new string[lSeCount, 2];
                    int[] iTemp = new int[lSeCount];
                    for (int i = 0; i < lSeCount; i++)
                    {
                        sSearchEngine[i, 0] = ds.Tables["SearchEngine"].Rows[i][0].ToString();
                        // Counts detail rows whose source URL contains this engine's URL; doubling
                        // single quotes keeps the value inside the LIKE literal, e.g. a'b becomes
                        // a''b.
                        int ibNum = new obnoro.Connection().GetiScalar("Select Count(S_SourceUrl) As Counts From Stat_Details Where S_SourceUrl like '%" + ds.Tables["SearchEngine"].Rows[i][1].ToString().Replace("'", "''") + "%'");
                        if (ibNum != 0)
                        {
                            sSearchEngine[i, 1] = Convert.ToString(ibNum);
                            iTemp[i] = ibNum;
                        }
                        else
                        {
                            sSearchEngine[i, 1] = "0";
                            iTemp[i] = 0;
                        }
                    }
                    // Sorting this copy ascending leaves the largest count last, while
                    // sSearchEngine keeps query order for the slices.
                    Array.Sort(iTemp);
                    for (int j = 0; j < lSeCount; j++)
                    {
                        // Compares the count as a string with the maximum, so every engine tied at
                        // the top is pulled out: counts 5, 9, 9 pull out the second and third
                        // slices.
                        if (sSearchEngine[j, 1] == iTemp[iTemp.Length - 1].ToString())
                            sSlice = sSlice + "<slice title=\"" + sSearchEngine[j, 0] + "\" color=\"" + sColor[j] + "\" pull_out=\"true\">" + sSearchEngine[j, 1] + "</slice>\r\n";
                        else
                            sSlice = sSlice + "<slice title=\"" + sSearchEngine[j, 0] + "\" color=\"" + sColor[j] + "\">" + sSearchEngine[j, 1] + "</slice>\r\n";
                    }
                    break;
                case "kwanalysis":
                    // Query-string prefixes whose value is taken as the keyword; they are tried in
                    // list order and the first one found in the URL wins.
                    string[] s1 = {"query=", "q=", "w=", "wd=", "word=", "p=", "search:"};
                    // Referrers containing one of these names are decoded as UTF-8, unless they
                    // contain cn.yahoo, which goes to the other decoder.
                    string[] s2 = {"google", "live", "youdao", "yisou", "yahoo"};
                    ds = new obnoro.Connection().GetDataSet("Select S_SourceUrl,Count(S_SourceUrl) As Counts into #tempTable From Stat_Details Group By S_SourceUrl Having Patindex('%/%', Replace(S_SourceUrl, 'http://', '')) > 0 And (Patindex('%?%', Replace(S_SourceUrl, 'http://', '')) > 0 Or Patindex('%:%', Replace(S_SourceUrl, 'http://', '')) > 0) Select Top 12 S_SourceUrl,Counts From #tempTable Order By Counts Desc Drop Table #tempTable", "KeyWords");
                    for (int m = 0; m < ds.Tables["KeyWords"].Rows.Count; m++)
                    {
                        bool b1 = false;
                        bool b2 = false;
                        string sKeyWords = ds.Tables["KeyWords"].Rows[m][0].ToString();
                        for (int i = 0; i < s2.Length; i++)
                        {
                            if (sKeyWords.Contains(s2[i]) && !sKeyWords.Contains("cn.yahoo"))
                                b2 = true;
                        }
                        for (int j = 0; j < s1.Length; j++)
                        {
                            if (sKeyWords.Contains(s1[j]))
                            {
                                sKeyWords = sKeyWords.Substring(sKeyWords.IndexOf(s1[j]) + s1[j].Length);
                                if (sKeyWords.Contains("&")) sKeyWords = sKeyWords.Substring(0, sKeyWords.IndexOf("&"));
                                b1 = true;
                                break;
                            }
                        }
                        // Rows without a prefix or with an empty value make no slice, yet m still
                        // advances, so colours follow row position rather than slice position.
                        if (b1 && sKeyWords != "")
                        {
                            if (b2) 
                                sKeyWords = HttpUtility.UrlDecode(sKeyWords, Encoding.UTF8);
                            else
                                sKeyWords = soldatia.Fetch.UrlDecode(sKeyWords);
                            // Encoding after decoding keeps quotes and angle brackets in the
                            // keyword from breaking the title attribute.
                            sKeyWords = HttpUtility.HtmlEncode(sKeyWords);
                            // Row 0 is the most frequent referrer, so it is pulled out, but only
                            // when its keyword was extracted.
                            if (m == 0)
                                sSlice = sSlice + "<slice title=\"" + sKeyWords + "\" color=\"" + sColor[m] + "\" pull_out=\"true\">" + ds.Tables["KeyWords"].Rows[m][1].ToString() + "</slice>\r\n";
                            else
                                sSlice = sSlice + "<slice title=\"" + sKeyWords + "\" color=\"" + sColor[m] + "\">" + ds.Tables["KeyWords"].Rows[m][1].ToString() + "</slice>\r\n";
                        }
                    }
                    break;
                default:
                    break;
            }

            sContent = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" + "<pie>\r\n" + sSlice + "</pie>\r\n";

            soldatia.Operation.WriteFile(soldatia.Fetch.MapPath(sFileName), sContent);
        }
        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Page_Load runs through the Load event that InitializeComponent attaches here.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            base.OnInit(e);
        }
		
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
