/*
 * Serves rows of last update time, average traded price and total quantity traded as one delimited
 * plain-text string. On a first, non-postback request with no "param" query value, FetchVWAPData
 * reads database settings from appSettings and filter values from the query string, and runs
 * stp_FetchDataForVWAP. It copies the columns named in colSeq into dtNew, and ProcessDataTable
 * flattens that table into the text written to the response. Any exception in that path is logged
 * and answered with HTTP status 500.
 */
using System;

public class FrontEnd_FetchVWAPData : FT.BasePageUI, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected ASP.global_asax ApplicationInstance {
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    private string DBIP = "";
    
    private string DBName = "";
    
    private string DBUID = "";
    
    private string DBPWD = "";
    
    /// <summary>
    /// These query-string values stay strings until Convert.ToInt32 in FetchVWAPData, so an absent
    /// (still empty) or non-numeric value throws there and ends in the 500 path.
    /// </summary>
    private string nMarketSegmentId = "";
    
    private string nToken = "";
    
    private string nDBPosition = "";
    
    private string nTimeInSec = "";
    
    private string DBDSNBit = "";
    
    /// <summary>
    /// Default separators, which a request can override through the colsep and rowsep query values;
    /// those values are trimmed, so a whitespace-only separator becomes empty.
    /// </summary>
    private string colsep = "~";
    
    private string rowsep = "|";
    
    private string strRes = string.Empty;
    
    private System.Data.DataTable dtNew = new System.Data.DataTable();
    
    /// <summary>
    /// Sets both the output column order and the source column names read from the procedure
    /// result, so each name must exist in that result or the copy loop throws.
    /// </summary>
    private string colSeq = "nLastUpdateTime|nAvgTradedPrice|nTotalQuantityTraded";

    protected void Page_Load(object sender, System.EventArgs e) {
        // Postbacks skip the fetch and write no data.
        if ((this.Page.IsPostBack == false)) {
            FetchVWAPData();
        }
    }

    public bool FetchVWAPData() {

            // A request carrying any "param" value skips all work and returns true with no body
            // written.
            if((Request.QueryString["param"] == null))
            {
                try
                {
                    if(System.Configuration.ConfigurationManager.AppSettings["DBIP"] != null)
                        DBIP = System.Configuration.ConfigurationManager.AppSettings["DBIP"].Trim();
                    if(System.Configuration.ConfigurationManager.AppSettings["DBName"] != null)
                        DBName = System.Configuration.ConfigurationManager.AppSettings["DBName"].Trim();
                    if(System.Configuration.ConfigurationManager.AppSettings["DBUID"] != null)
                        DBUID = System.Configuration.ConfigurationManager.AppSettings["DBUID"].Trim();
                    if(System.Configuration.ConfigurationManager.AppSettings["DBPWD"] != null)
                        DBPWD = System.Configuration.ConfigurationManager.AppSettings["DBPWD"].Trim();
                    if(Request.QueryString["nMarketSegmentId"] != null)
                        nMarketSegmentId = Request.QueryString["nMarketSegmentId"].Trim();
                    if(Request.QueryString["nToken"] != null)
                        nToken = Request.QueryString["nToken"].Trim();
                    if(Request.QueryString["nDBPosition"] != null)
                        nDBPosition = Request.QueryString["nDBPosition"].Trim();
                    if(Request.QueryString["nTimeInSec"] != null)
                        nTimeInSec = Request.QueryString["nTimeInSec"].Trim();
                    if(Request.QueryString["colsep"] != null)
                        colsep = Request.QueryString["colsep"].Trim();
                    if(Request.QueryString["rowsep"] != null)
                        rowsep = Request.QueryString["rowsep"].Trim();

                    string[] allColumns = colSeq.Trim().Split('|');

                    // Columns are created only when colSeq names more than one; with the current
                    // three names, all three are added in order.
                    if (allColumns.Length > 1)
                    {
                        for (int i = 0; i < allColumns.Length;i++ )
                        {
                            dtNew.Columns.Add(allColumns[i].Trim());
                        }
                    }
     
                    string SqlConString = string.Empty;

                    System.Data.SqlClient.SqlConnectionStringBuilder conBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    conBuilder.DataSource = DBIP;
                    conBuilder.InitialCatalog = DBName;
                    conBuilder.UserID = DBUID;
                    conBuilder.Password = DBPWD;
                    SqlConString = conBuilder.ConnectionString;
                    Microsoft.Practices.EnterpriseLibrary.Data.Database db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(SqlConString, true);
                    // The four arguments are passed positionally in the order market segment,
                    // token, position, time in seconds.
                    System.Data.DataSet ds = db.ExecuteDataSet("stp_FetchDataForVWAP", Convert.ToInt32(nMarketSegmentId), Convert.ToInt32(nToken), Convert.ToInt32(nDBPosition), Convert.ToInt32(nTimeInSec));

                    // When the first table has no rows, strRes is set but never written, so the
                    // body stays empty and the method falls through to return true.
                    if (ds != null && ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            System.Data.DataRow rw = dtNew.NewRow();

                            // The row is added before it is filled so that dtNew.Rows[i] addresses
                            // it; dtNew starts empty for each page instance, so index i lines up
                            // with the source row i.
                            dtNew.Rows.Add(rw);

                            for (int j = 0; j < allColumns.Length; j++)
                            {
                                dtNew.Rows[i][allColumns[j].Trim()] = ds.Tables[0].Rows[i][allColumns[j].Trim()];
                            }
                        }

                        strRes = ProcessDataTable(dtNew, colsep, rowsep);
                        System.Web.UI.Page objPage = this.Page;
                        objPage.Response.ContentType = "text/plain";
                        objPage.Response.Write(strRes);
                        return true;
                    }
                    else
                    {
                        strRes = "No record found";
                    }
                }
                catch (Exception ex)
                {
                    // The full exception text goes to the log, while the client sees only the 500
                    // status.
                    FT.LogWriter.WriteLog("FetchVWAPData.aspx", "Page_Load", ex.ToString(), "FE");
                    Response.StatusCode = 500;
                    return false;
                }
            }
            return true;

    }

    public static string ProcessDataTable(System.Data.DataTable dt, string colsep, string rowsep)
    {
        string returnValue = string.Empty;
        try
        {
            // Columns are read by position, so output order follows the order in which the columns
            // were added to the table.
            int intColSpan = dt.Columns.Count;

            System.Text.StringBuilder stbPriceRow = new System.Text.StringBuilder();

            for (int intRowCount = 0; intRowCount < dt.Rows.Count; intRowCount++)
            {
                if (stbPriceRow.Length != 0)
                {
                    // A row separator is added only once something has been written, so none leads
                    // the string.
                    stbPriceRow.Append(rowsep);
                }
                for (int intColCount = 0; intColCount < intColSpan; intColCount++)
                {
                    // Every value, including a row's last, is followed by colsep; rows (10:00,
                    // 101.5, 200) and (10:01, 101.7, 50) with the defaults give
                    // "10:00~101.5~200~|10:01~101.7~50~".
                    stbPriceRow.Append(dt.Rows[intRowCount][intColCount].ToString()).Append(colsep);
                }
            }
            returnValue = stbPriceRow.ToString(0, stbPriceRow.Length);
        }
        catch (Exception)
        {
        }
        // Any exception while building is swallowed, so the caller then receives an empty string
        // rather than an error.
        return returnValue;
    }
}
