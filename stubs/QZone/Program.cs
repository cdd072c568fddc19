// 替身 (stand-in) for QQ's QZone OAuth 1.0 sign-in service (a sign-in service is not rebuilt here).
// It answers the four calls the site's /OAuth/QZone pages make, at the URLs of the Qzone.OAuth.* appSettings:
//   request token -> oauth_token & oauth_token_secret; authorize -> a page asking the QQ account, then a redirect
//   to the callback as that account (the same account always has the same openid and nickname);
//   access token -> the user's token, secret and openid; user info -> XML.
// Usage: QZone <port>
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;

var tokens = new ConcurrentDictionary<string, string>();   // oauth_token -> openid (empty until authorized)
var accounts = new ConcurrentDictionary<string, string>(); // openid -> QQ account
var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
listener.Start();
Console.WriteLine("QZone OAuth stand-in on 127.0.0.1:" + args[0]);
string NewId() => Guid.NewGuid().ToString("N").ToUpperInvariant();
while (true)
{
    var context = listener.GetContext();
    var q = context.Request.QueryString;
    string path = context.Request.Url.AbsolutePath.ToLowerInvariant();
    string body = "error_code=3001";
    string token = q["oauth_token"];
    if (path.EndsWith("/qzoneoauth_request_token"))
    {
        token = NewId();
        tokens[token] = "";
        body = "oauth_token=" + token + "&oauth_token_secret=" + NewId();
    }
    else if (path.EndsWith("/qzoneoauth_authorize") && token != null && tokens.ContainsKey(token) && string.IsNullOrEmpty(q["account"]))
    {
        body = "<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>QQ登录</title></head><body><form method=\"get\">"
            + "<input type=\"hidden\" name=\"oauth_token\" value=\"" + WebUtility.HtmlEncode(token) + "\" />"
            + "<input type=\"hidden\" name=\"oauth_callback\" value=\"" + WebUtility.HtmlEncode(q["oauth_callback"]) + "\" />"
            + "QQ号码：<input type=\"text\" name=\"account\" /> <input type=\"submit\" value=\"授权并登录\" /></form></body></html>";
        context.Response.ContentType = "text/html; charset=utf-8";
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
        context.Response.Close();
        continue;
    }
    else if (path.EndsWith("/qzoneoauth_authorize") && token != null && tokens.ContainsKey(token))
    {
        string openid = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(q["account"])));
        accounts[openid] = q["account"];
        tokens[token] = openid;
        long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        context.Response.Redirect(q["oauth_callback"] + "?oauth_token=" + token + "&openid=" + openid
            + "&oauth_signature=" + NewId() + "&oauth_vericode=" + NewId().Substring(0, 8) + "&timestamp=" + timestamp);
        context.Response.Close();
        continue;
    }
    else if (path.EndsWith("/qzoneoauth_access_token") && token != null && tokens.TryRemove(token, out var openid) && openid != "")
    {
        string access = NewId();
        tokens[access] = openid;
        body = "oauth_token=" + access + "&oauth_token_secret=" + NewId() + "&openid=" + openid
            + "&timestamp=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "&oauth_signature=" + NewId();
    }
    else if (path.EndsWith("/get_user_info") && token != null && tokens.TryGetValue(token, out var user) && user == q["openid"])
    {
        body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><data><ret>0</ret><msg></msg><nickname>QQ用户" + accounts[user]
            + "</nickname><figureurl>http://127.0.0.1:" + args[0] + "/figure/" + user + ".png</figureurl><gender>男</gender></data>";
    }
    byte[] bytes = Encoding.UTF8.GetBytes(body);
    context.Response.ContentType = body.StartsWith("<") ? "text/xml; charset=utf-8" : "text/plain; charset=utf-8";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
