/*
 * Provides an admin grid over the Trans table. Startup binds all rows ordered by pri descending.
 * Edit and cancel set EditItemIndex and rebind. Update reads the edited row's text boxes, saves
 * them through the sp_Trans procedure, and then regenerates /xml/trans.xml and /js/trans.js from
 * the whole table so both files match the database. Delete always stops with a permission message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using WebUti;
namespace PrilaRio._SA.MgmtTrans {
    public class Default:WebPageBaseClass {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DataGrid dataGrid1;
        protected override void Page_Load(Object sender,EventArgs e) { base.Page_Load(sender,e); }
        internal override void Initialize() {}
        /// <summary>
        /// The grid is rebound on every request, including postbacks, before any command handler
        /// runs.
        /// </summary>
        internal override void Startup() { BindGrid1(); }    
#region Events
//操作代码
        protected virtual void BindGrid1() {
            DataSet ds=SqlDatabase.GetDataSet("SELECT * FROM [Trans] ORDER BY pri DESC");
            dataGrid1.DataSource=ds;
            dataGrid1.DataBind();
        }
        protected virtual void OnEditCommand_Event(Object sender,DataGridCommandEventArgs e) {
            // Rebinding after setting the index makes the chosen row render in edit mode.
            this.dataGrid1.EditItemIndex=e.Item.ItemIndex;              
            BindGrid1();
        }
        protected virtual void OnCancelCommand_Event(Object sender,DataGridCommandEventArgs e) {
            dataGrid1.EditItemIndex = -1;
            BindGrid1();
        }
        protected virtual void OnUpdateCommand_Event(Object sender,DataGridCommandEventArgs e) {
            // Cell 0 holds the id as text. Cells 1–5 hold a TextBox at Controls[1]. Int32.Parse
            // and Byte.Parse throw on bad text, e.g. "300" overflows a Byte, whose range is 0–255.
            Int32 id=Int32.Parse(e.Item.Cells[0].Text.Trim());
            Int32 aid=Int32.Parse(((TextBox)e.Item.Cells[1].Controls[1]).Text.Trim());
            Byte trans=Byte.Parse(((TextBox)e.Item.Cells[2].Controls[1]).Text.Trim());
            String tit=((TextBox)e.Item.Cells[3].Controls[1]).Text.Trim();
            String spell=((TextBox)e.Item.Cells[4].Controls[1]).Text.Trim();
            Byte pri=Byte.Parse(((TextBox)e.Item.Cells[5].Controls[1]).Text.Trim());
            this.PrimaryKey=Update(aid,trans,tit,spell,id,pri);
            // A result below 1 ends the request with "failed". Otherwise the files are rewritten
            // from the saved data and the row leaves edit mode.
            if(this.PrimaryKey<1)WebUti.MessageUtil.Terminator("failed");
            RewriteXml_Trans();
            dataGrid1.EditItemIndex = -1;
            BindGrid1();
        }
        protected virtual void OnDeleteCommand_Event(Object sender,DataGridCommandEventArgs e) {
            // No row is ever removed; every delete request is answered with the permission
            // message.
            WebUti.MessageUtil.Terminator("权限不够！");
            dataGrid1.EditItemIndex=-1;
            BindGrid1();
        }
        protected virtual void OnItemCreated_Event(Object sender,DataGridItemEventArgs e) {
            if(e.Item.ItemType==ListItemType.Item||e.Item.ItemType==ListItemType.AlternatingItem||e.Item.ItemType==ListItemType.EditItem) { }
            // Header and footer items have ItemIndex -1, so only data rows get the onmouseover
            // call to `ms(this)`.
            if(e.Item.ItemIndex>=0) {
                e.Item.Attributes.Add("onmouseover","ms(this);");
            }
        }

        //数据库更新
        private Int32 Update(Int32 aid,Byte trans,String tit,String spell,Int32 id,Byte pri) {
            // The four arrays are matched by index, so they must keep the same length and order.
            // Sizes 4 and 1 are the byte widths of Int and TinyInt; 20 and 30 are the string
            // lengths. The integer is returned under the name "identity".
            String procName="sp_Trans";
            String returnName="identity";
            //【列，值，类型】为参数的长度应该相等否则报错
            String[] cols={"aid","trans","tit","spell","id","pri"};
            Object[] vals={aid,trans,tit,spell,id,pri};
            Int32[] size={4,1,20,30,4,1};
            SqlDbType[] typs={SqlDbType.Int,SqlDbType.TinyInt,SqlDbType.NVarChar,SqlDbType.VarChar,SqlDbType.Int,SqlDbType.TinyInt};
            //执行一个带返回值得存储过程
            return WebUti.SqlDatabase.UpdateReturnInteger(procName,returnName,cols,vals,size,typs);
        }
        protected virtual void BtnSubmit_Click() { }

        protected virtual void RewriteXml_Trans() {
            //XML声明
            String xmlDec="<?xml version=\"1.0\" encoding=\"utf-8\" ?>"+"<!--c=aid; d=trans; e=tit; f=spell-->"+"<a>{0}</a>";
            StringBuilder xmlV=new StringBuilder();
            StringBuilder jsObj=new StringBuilder();
            String aids=null;String transs=null;String tits=null;String spells=null;
            String aid,trans,tit,spell;

            //从数据库取出记录并生成XML文档                
            DataTable dat=SqlDatabase.GetDataSet("SELECT aid,trans,tit,spell FROM [Trans] ORDER BY pri DESC").Tables[0];
            Int32 rowsCounts=dat.Rows.Count;
            for(Int32 i=0;i<rowsCounts;i++) {
                aid=dat.Rows[i][0].ToString();
                trans=dat.Rows[i][1].ToString();
                tit=FilterUtil.QuotationMarks(dat.Rows[i][2].ToString());
                spell=FilterUtil.QuotationMarks(dat.Rows[i][3].ToString());
                xmlV.Append("<b>");
                xmlV.Append("<c>" + aid + "</c>");
                xmlV.Append("<d>" + trans + "</d>");
                xmlV.Append("<e>" + tit + "</e>");
                xmlV.Append("<f>" + spell + "</f>");
                xmlV.Append("</b>");
                // Strings are single-quoted for the script arrays; ids and trans values stay bare
                // numbers.
                aids+=aid+",";transs+=trans+",";tits+="'"+tit+"',";spells+="'"+spell+"',";
            }
            //输出XML文档
            FileUtil.CreateFile(xmlDec.Replace("{0}",xmlV.ToString()),"/xml/trans.xml",Encoding.UTF8);

            //输出JS脚本
            if(aids!=null && aids.IndexOf(",")>-1) {
                aids=aids.Substring(0,aids.Length-1);
                transs=transs.Substring(0,transs.Length-1);
                tits=tits.Substring(0,tits.Length-1);
                spells=spells.Substring(0,spells.Length-1);
                // For example, rows (1,2,X,x) and (1,3,Y,y) give `var
                // T=[[1,1],[2,3],['X','Y'],['x','y']];`.
                jsObj.Append("var T=[["+aids+"],["+transs+"],["+tits+"],["+spells+"]];");
            }
            // getRootDirectory returns the spell of the first row whose aid matches, also
            // requiring trans to match when tarns is truthy. getTransTitle works the same way but
            // returns the title. combobox_trans adds one option per row with the given aid and
            // selects the one whose trans matches.
            jsObj.Append(@"function getRootDirectory(aid,tarns){for(var i=0;i<T[0].length;i++){if(aid==T[0][i]){if(tarns){if(T[1][i]==tarns)return T[3][i];}else{return T[3][i];}}}return'';};");
            jsObj.Append(@"function getTransTitle(aid,tarns){for(var i=0;i<T[0].length;i++){if(aid==T[0][i]){if(tarns){if(T[1][i]==tarns)return T[2][i];}else{return T[2][i];}}}return'';};");
            jsObj.Append(@"function combobox_trans(obj,aid,trans){var o,f=document.createDocumentFragment();for(var i=0;i<T[1].length;i++){if(aid!=T[0][i])continue;o=createOptions(T[1][i],T[2][i]);if(trans==T[1][i])o.selected=true;f.appendChild(o)};obj.appendChild(f);};function createOptions(value,text){var o=document.createElement('OPTION');o.setAttribute('value',value);o.appendChild(document.createTextNode(text));return o;}");
            // Both files are written as UTF-8, matching the encoding declared in the XML header.
            FileUtil.CreateFile(jsObj.ToString(),"/js/trans.js",Encoding.UTF8);
       }        
#endregion
    }
}
