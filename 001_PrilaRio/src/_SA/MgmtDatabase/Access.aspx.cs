/*
 * Backs up, restores or compacts the Access file at AccDatabase.ABSOLUTE_MDB_PATH, chosen by the
 * act query value on a request that is not a postback. The backup sits beside the file with ".bak"
 * appended. Each operation reports through MessageUtil.Terminator, passing "1" or "0" from a
 * File.Exists check, or the exception text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.IO;
using WebUti;

namespace PrilaRio._SA.MgmtDatabase
{
	public class Access : System.Web.UI.Page
	{
		private Kernel o;
		private static readonly string SourceFileName = AccDatabase.ABSOLUTE_MDB_PATH;
		/// <summary>
		/// Example: a path ending in dat.mdb gives a backup path ending in dat.mdb.bak.
		/// </summary>
		private static readonly string DestFileName = SourceFileName+".bak";
		
		protected void Page_Load(object sender, EventArgs e)
		{
			o = new Kernel();
			if(!this.Page.IsPostBack)
			{
				BtnSubmit_Click();
			}
		}

		private void BtnSubmit_Click()
		{
			string act = Request.QueryString["act"];
			if (String.IsNullOrEmpty(act)) return;
			// act is trimmed and lowercased, so "BACKUP" also works; an unknown value does
			// nothing.
			switch(act.Trim().ToLower())
			{
				case "backup":
					Backup_Database();
					break;
				case "restore":
					Restore_Database();
					break;
				case "compact":
					Compact_Database();
					break;
			}
		}

		/// <summary>压缩数据库</summary>
		private void Compact_Database()
		{
			// The compacted copy goes to a sibling file found by replacing dat.mdb with tmp.mdb,
			// so the path must contain dat.mdb for the two names to differ.
			string tempFileName = AccDatabase.ABSOLUTE_MDB_PATH.Replace("dat.mdb", "tmp.mdb");
			try
			{
				JRO.JetEngine jetEngine = new JRO.JetEngine();
				// Jet writes the compacted database to a new file. That file is then copied over
				// the source with overwrite and deleted.
				jetEngine.CompactDatabase("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + SourceFileName,
				                          "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + tempFileName);
				File.Copy(tempFileName, SourceFileName, true);
				File.Delete(tempFileName);
				if (File.Exists(SourceFileName)) MessageUtil.Terminator("1");
				else MessageUtil.Terminator("0");
			}
			catch (System.Threading.ThreadAbortException)
			{
				//do nothing
			}
			catch (Exception er)
			{
				// Any other exception is reported with its full text; ThreadAbortException is
				// caught earlier, so it never reaches this handler.
				MessageUtil.Terminator(er.ToString());
			}
		}

		/// <summary>从备份中恢复数据库</summary>
		private void Restore_Database()
		{
			// A missing backup is reported before the copy is tried.
			if (!File.Exists(DestFileName)) MessageUtil.Terminator("备份数据库不存在");
			try
			{
				// The backup overwrites the live file; Backup_Database performs the reverse copy.
				File.Copy(DestFileName, SourceFileName, true);
				if (File.Exists(SourceFileName)) MessageUtil.Terminator("1");
				else MessageUtil.Terminator("0");
			}
			catch (System.Threading.ThreadAbortException)
			{
				//do nothing
			}
			catch (Exception er)
			{
				MessageUtil.Terminator(er.ToString());
			}
		}

		/// <summary>备份数据库</summary>
		private void Backup_Database()
		{
			try
			{
				File.Copy(SourceFileName, DestFileName, true);
				if (File.Exists(DestFileName)) MessageUtil.Terminator("1");
				else MessageUtil.Terminator("0");
			}
			catch (System.Threading.ThreadAbortException)
			{
				//do nothing
			}
			catch (Exception er)
			{
				MessageUtil.Terminator(er.ToString());
			}
		}
	}
}
