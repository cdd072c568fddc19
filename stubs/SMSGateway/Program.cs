// 替身 (stand-in) for an outside SMS gateway (a paid service that can't be had here). The site's relay
// /Tools/SMSReceiver/Default.aspx posts (or, when called by GET, gets) username, password, mobiles, content,
// targetdate, xmlmode to the URL its caller gives in posturl; point posturl at this program.
// It sends nothing: it writes each message to its log and answers "0" (sent) with the mobiles and content,
// or refuses a message with no mobiles ("1") or no content ("2"); as XML when xmlmode is not empty.
// Usage: SMSGateway <port>
using System.Net;
using System.Security;
using System.Text;
using System.Web;

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
listener.Start();
Console.WriteLine("SMS gateway stand-in on 127.0.0.1:" + args[0]);
while (true)
{
    var context = listener.GetContext();
    string data = context.Request.Url.Query.TrimStart('?');
    if (context.Request.HttpMethod == "POST")
    {
        using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
        data = reader.ReadToEnd();
    }
    var f = HttpUtility.ParseQueryString(data, Encoding.UTF8);
    Console.WriteLine(DateTime.Now + " " + context.Request.HttpMethod + " user=" + f["username"] + " to=" + f["mobiles"]
        + " at=" + f["targetdate"] + ": " + f["content"]);
    string code = string.IsNullOrWhiteSpace(f["mobiles"]) ? "1" : string.IsNullOrWhiteSpace(f["content"]) ? "2" : "0";
    string message = code == "1" ? "手机号码为空" : code == "2" ? "短信内容为空" : "发送成功";
    string body = string.IsNullOrEmpty(f["xmlmode"])
        ? code + " " + message + " " + f["mobiles"] + " " + f["content"]
        : "<?xml version=\"1.0\" encoding=\"utf-8\"?><result><code>" + code + "</code><mobiles>" + SecurityElement.Escape(f["mobiles"])
            + "</mobiles><content>" + SecurityElement.Escape(f["content"]) + "</content></result>";
    byte[] bytes = Encoding.UTF8.GetBytes(body);
    context.Response.ContentType = "text/plain; charset=utf-8";
    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    context.Response.Close();
}
