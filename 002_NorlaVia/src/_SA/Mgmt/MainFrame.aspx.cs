/*
 * Writes the current host name, taken from the Kernel instance's URI, followed by a line built
 * from /xml/cfgs.xml and fixed credit and contact lines.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using WebUti;
namespace NorlaVia._Sa.Mgmt
{
    public class MainFrame : System.Web.UI.Page
    {
        Kernel _kernel = new Kernel();
        protected string HostName;

        protected void Page_Load(object sender, EventArgs e)
        {
            HostName = _kernel.URI.Host;
            Response.Write(HostName + "<br />");
            Information();
        }

        protected void Information()
        {
            System.Data.DataSet ds;

            ds = XmlUtil.GetDataSet("/xml/cfgs.xml");

            // Reads row 2, column 1 of the first table loaded from cfgs.xml, so that file must
            // yield at least three rows of two columns or the indexing throws.
            Response.Write(ds.Tables[0].Rows[2][1] + " WEB 管理系统，版本1.0.0.0<br />");
            Response.Write("程序开发：<a href=\"http://www.devstudio.example/\" target=\"_blank\" style=\"color:white;font-size:14px;\">王明</a><br />");
            Response.Write("联系电话：13800000000 联系QQ：10000000<br />");
        }
    }
}
