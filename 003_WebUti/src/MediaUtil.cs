/*
 * Turns a file path into an HTML fragment chosen by its extension. Images become a linked
 * thumbnail, Word, Excel and archive files become a linked icon, and audio/video or Flash become
 * an embedded object. Patterns are tried in order and the first match wins. A src that matches
 * none, or is null or empty, comes back unchanged. Paths pass through HtmlAttributeEncode before
 * going into an attribute, while w and h are inserted as integers.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;

namespace WebUti 
{
	/// <summary>提供对媒体体支持的函数组</summary>
	public class MediaUtil 
	{
        public static String ParseMediaPlayer(String src, String url, Int32 w, Int32 h, String alt)
		{
			if( !String.IsNullOrEmpty(src) )
			{
				RegexOptions options = RegexOptions.IgnoreCase;
				// The pattern is anchored at the end and ignores case, so "photo.JPG" matches but
				// "photo.jpg?x=1" does not.
				if( Regex.IsMatch( src , @"\.(gif|jpg|png|bmp)$" , options)) 
				{
					// With no url, the image links to its own file.
					if( String.IsNullOrEmpty(url) ) url = src;
					// alt is attribute-encoded like the paths, and the image opens its link in a
					// new window.
					src = "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" target=\"_blank\"><img src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" onload=\"igload(this);\" alt=\"" + HttpUtility.HtmlAttributeEncode(alt) + "\" /></a>";
				}
                else if (Regex.IsMatch(src, @"\.docx?$", options))
                {
                    src = "<a href=\"" + HttpUtility.HtmlAttributeEncode(src) + "\"><img src=\"/ig/ext/doc.jpg\" /></a>";
                }
                else if (Regex.IsMatch(src, @"\.xlsx?$", options))
                {
                    src = "<a href=\"" + HttpUtility.HtmlAttributeEncode(src) + "\"><img src=\"/ig/ext/xls.jpg\" /></a>";
                }
                else if (Regex.IsMatch(src, @"\.(rar|zip)?$", options))
                {
                    src = "<a href=\"" + HttpUtility.HtmlAttributeEncode(src) + "\"><img src=\"/ig/ext/rar.jpg\" /></a>";
                }
                else if (Regex.IsMatch(src, @"\.(wmv|wav|avi|asx|wax|m3u|mp3|mp4|wpl|mid|asf)?$", options))
				{					
					// w and h size the player object, and src becomes its FileName parameter.
					src = MediaUtil.GetMediaPlayer(src,w,h);
				}
				else if(Regex.IsMatch( src , @"\.swf?$" , options))
				{
					// Handled last, so a name matching an earlier pattern never reaches the Flash
					// player.
					src = MediaUtil.GetFlashPlayer(src,w,h);
				}
			}
			return src;
		}		
		
		public static String GetMediaPlayer(String value,Int32 w,Int32 h)
		{
		    // Builds an object tag that loads the Windows Media Player control by class id, with
		    // AutoRewind on. The width and height carry no unit, so they are read as pixels.
		    return "<object width=\"" + w + "\" height=\"" + h + "\" classid=\"CLSID:22d6f312-b0f6-11d0-94ab-0080c74c7e95\" "
		        + "codebase=\"http://activex.microsoft.com/activex/controls/mplayer/en/nsmp2inf.cab#Version=6,4,5,715\" "
		        + "standby=\"Loading Microsoft Windows Media Player components...\" type=\"application/x-oleobject\" "
				+ "hspace=\"5\" style=\"border:3px solid #000;\">"
				+ "<param name=\"AutoRewind\" value=\"1\" />"
		        + "<param name=\"FileName\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" />"
		        + "</object>";
		}

		public static String GetFlashPlayer(String src,Int32 w,Int32 h)
		{
			// Nests an embed inside the object, so the movie is given both as the object's movie
			// param and as the embed src, each with the same size and high quality.
			return "<object classid=\"clsid:D27CDB6E-AE6D-11cf-96B8-444553540000\" "
                + "codebase=\"http://download.macromedia.com/pub/shockwave/cabs/flash/swflash.cab#version=6,0,29,0\" width=\"" + w + "\" height=\"" + h + "\">"
				+ "<param name=\"movie\" value=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" />"
                + "<param name=\"quality\" value=\"high\" />"
				+ "<embed src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" quality=\"high\" pluginspage=\"http://www.macromedia.com/go/getflashplayer\" "
                + "type=\"application/x-shockwave-flash\" width=\"" + w + "\" height=\"" + h + "\"></embed>"
				+ "</object>";
		}
	}
}
