// Stand-in for the body-scanning web service: accounts (check, e-mail and phone registration with
// an SMS code that is printed instead of sent, password and SNS sign-in, access tokens, profile),
// the WeChat OAuth stand-in, the update check and the feedback upload.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ScanService
{
    public partial class Server
    {
        public const int TokenSeconds = 3600;
        static readonly Regex s_phone = new Regex(@"^\+86\d{11}$");

        Reply Users_(Request q, string action)
        {
            lock (Sync)
            {
                switch (action)
                {
                    case "check_account": return CheckAccount(q);
                    case "register_email": return RegisterEmail(q);
                    case "req_confirmation_token": return ReqCode(q);
                    case "confirm_phone": return ConfirmPhone(q);
                    case "register_phone": return RegisterPhone(q);
                    case "signin": return SignIn(q);
                    case "signin_sns": return SignInSns(q);
                    case "auth": return Auth(q);
                    case "profile": return q.Method == "GET" ? ProfileGet(q) : ProfilePost(q);
                }
                return Error(404, 40400, "no such path");
            }
        }

        Reply CheckAccount(Request q)
        {
            string name = q.Str("username");
            if (string.IsNullOrEmpty(name)) return Error(400, 40000, "username is required");
            if (!name.Contains('@') && !s_phone.IsMatch(name)) return Error(400, 40001, "The phone number is not supported");
            bool free = !Users.ContainsKey(name);
            return Json(new JsonObject { ["username"] = name, ["available"] = free }, name + (free ? " is free" : " is taken"));
        }

        Reply RegisterEmail(Request q)
        {
            string email = q.Str("email"), pw = q.Str("password");
            if (string.IsNullOrEmpty(email) || !email.Contains('@') || string.IsNullOrEmpty(pw)) return Error(400, 40000, "email and password are required");
            if (Users.ContainsKey(email)) return Error(409, 40900, "account already exists");
            Users[email] = new User { Username = email, Password = pw, Email = email };
            return Json(new JsonObject { ["username"] = email, ["email"] = email }, "registered " + email);
        }

        Reply ReqCode(Request q)
        {
            string phone = q.Str("mobile_phone");
            if (phone == null || !s_phone.IsMatch(phone)) return Error(400, 40001, "The phone number is not supported");
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            SmsCodes[phone] = new SmsCode { Phone = phone, Code = code };
            Log("SMS to " + phone + ": code " + code);
            return Json(new JsonObject { ["mobile_phone"] = phone, ["sent"] = true }, "code sent to " + phone);
        }

        Reply ConfirmPhone(Request q)
        {
            string phone = q.Str("mobile_phone"), code = q.Str("confirm_token");
            if (phone == null || !SmsCodes.TryGetValue(phone, out var c) || c.Code != code) return Error(400, 40002, "wrong confirmation code");
            c.Confirmed = true;
            return Json(new JsonObject { ["mobile_phone"] = phone, ["confirmed"] = true }, phone + " confirmed");
        }

        Reply RegisterPhone(Request q)
        {
            string phone = q.Str("mobile_phone"), code = q.Str("confirm_token"), pw = q.Str("password");
            if (phone == null || !SmsCodes.TryGetValue(phone, out var c) || c.Code != code || !c.Confirmed) return Error(400, 40002, "phone not confirmed");
            if (string.IsNullOrEmpty(pw)) return Error(400, 40000, "password is required");
            if (Users.ContainsKey(phone)) return Error(409, 40900, "account already exists");
            Users[phone] = new User { Username = phone, Password = pw, MobilePhone = phone };
            SmsCodes.Remove(phone);
            return Json(new JsonObject { ["username"] = phone, ["mobile_phone"] = phone }, "registered " + phone);
        }

        Reply SignedIn(User u, string note)
        {
            u.AuthToken ??= NewToken();
            return Json(new JsonObject { ["auth_token"] = u.AuthToken, ["provider"] = u.Provider, ["username"] = u.Username }, note);
        }

        Reply SignIn(Request q)
        {
            string name = q.Str("username"), pw = q.Str("password");
            if (name == null || !Users.TryGetValue(name, out var u) || u.Provider != 0 || u.Password != pw)
                return Error(401, 40100, "wrong username or password");
            return SignedIn(u, "signed in " + name);
        }

        /// <summary>Facebook (provider 1) or WeChat (provider 3, with uid): any non-empty token is accepted.</summary>
        Reply SignInSns(Request q)
        {
            string token = q.Str("token"), provider = q.Str("provider"), uid = q.Str("uid");
            if (string.IsNullOrEmpty(token) || token == "null") return Error(401, 40103, "invalid sns token");
            string name;
            if (provider == "1") name = "fb_" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(token))).Substring(0, 12).ToLowerInvariant();
            else if (provider == "3" && !string.IsNullOrEmpty(uid) && uid != "null") name = "wx_" + uid;
            else return Error(400, 40000, "unsupported provider or missing uid");
            bool isNew = !Users.TryGetValue(name, out var u);
            if (isNew) Users[name] = u = new User { Username = name, Provider = int.Parse(provider) };
            return SignedIn(u, (isNew ? "created and signed in " : "signed in ") + name);
        }

        Reply Auth(Request q)
        {
            string name = q.Str("username"), provider = q.Str("provider"), auth = q.Str("auth_token");
            if (name == null || !Users.TryGetValue(name, out var u) || u.AuthToken == null || u.AuthToken != auth || u.Provider.ToString() != provider)
                return Error(401, 40102, "invalid auth token");
            var t = new AccessToken { Token = NewToken(), Username = name, Expires = DateTime.UtcNow.AddSeconds(TokenSeconds) };
            AccessTokens[t.Token] = t;
            return Json(new JsonObject { ["access_token"] = t.Token, ["expired_in"] = TokenSeconds }, "access token for " + name);
        }

        static JsonObject Profile(User u) => new JsonObject
        {
            ["username"] = u.Username,
            ["email"] = u.Email,
            ["nick_name"] = u.NickName,
            ["gender"] = u.Gender,
            ["birthday"] = u.Birthday,
            ["height"] = u.Height,
            ["weight"] = u.Weight,
            ["telephone"] = u.Telephone,
            ["mobile_phone"] = u.MobilePhone,
            ["address"] = u.Address,
            // The app loads any avatar_url that is not "" as a picture, and this service keeps none.
            ["avatar_url"] = "",
        };

        Reply ProfileGet(Request q)
        {
            var u = TokenUser(q);
            if (u == null) return BadToken();
            return Json(Profile(u), "profile of " + u.Username + (u.Height == null ? " (height unset)" : ""));
        }

        Reply ProfilePost(Request q)
        {
            var u = TokenUser(q);
            if (u == null) return BadToken();
            // Only fields that are sent change; "" and the text "null" (the app's echo of an unset field) are ignored.
            string Get(string k) { string s = q.Str(k); return string.IsNullOrEmpty(s) || s == "null" ? null : s; }
            double? Num(string k) => double.TryParse(Get(k), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d > 0 ? d : null;
            u.NickName = Get("nick_name") ?? u.NickName;
            if (int.TryParse(Get("gender"), out int g)) u.Gender = g;
            if (DateTime.TryParse(Get("birthday"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var b)) u.Birthday = b.ToString("yyyy-MM-dd");
            u.Height = Num("height") ?? u.Height;
            u.Weight = Num("weight") ?? u.Weight;
            u.Telephone = Get("telephone") ?? u.Telephone;
            u.MobilePhone = Get("mobile_phone") ?? u.MobilePhone;
            u.Address = Get("address") ?? u.Address;
            u.Email = Get("email") ?? u.Email;
            return Json(Profile(u), "profile of " + u.Username + " saved (height " + (u.Height?.ToString() ?? "unset") + ", weight " + (u.Weight?.ToString() ?? "unset") + ")");
        }

        /// <summary>api.weixin.qq.com/sns/oauth2/access_token: the openid follows from the code.</summary>
        Reply WeChatOAuth(Request q)
        {
            string code = q.Query["code"];
            if (string.IsNullOrEmpty(code)) return Json(new JsonObject { ["errcode"] = 40029, ["errmsg"] = "invalid code" }, "WeChat: empty code");
            // The WeChat service rejects codes it did not issue and ties the openid to the user
            // and the app. Here any non-empty code is accepted, and the openid is a hash of the
            // code, so the same code always yields the same openid. The unionid is that openid
            // with "u" in place of its leading "o".
            string openid = "o" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(code))).Substring(0, 16).ToLowerInvariant();
            return Json(new JsonObject
            {
                ["access_token"] = "wx" + NewToken(),
                ["expires_in"] = 7200,
                ["refresh_token"] = "wxr" + NewToken(),
                ["openid"] = openid,
                ["scope"] = "snsapi_userinfo",
                ["unionid"] = "u" + openid.Substring(1),
            }, "WeChat: code " + code + " -> openid " + openid);
        }

        /// <summary>ver_code is the latest build when set, else the build the app sent (no update).</summary>
        Reply UpdateCheck(Request q)
        {
            string app = q.Query["app"] ?? "", ver = q.Query["ver"] ?? "0";
            string latest = Options.LatestBuild > 0 ? Options.LatestBuild.ToString() : ver;
            bool newer = int.TryParse(ver, out int v) && int.TryParse(latest, out int l) && l > v;
            return Json(new JsonObject
            {
                ["app"] = app,
                ["severity"] = newer ? "optional" : "none",
                ["ver_code"] = latest,
                ["ver_name"] = "build " + latest,
                ["min_ver"] = "0",
                ["url"] = "market://details?id=com.example.mtm",
                ["comment"] = newer ? "build " + latest + " is available" : "",
            }, app + " build " + ver + ": latest " + latest + (newer ? " (update)" : " (up to date)"));
        }

        /// <summary>multipart/form-data with the parts app, comments and logs (a zip).</summary>
        Reply FeedbackPost(Request q)
        {
            var m = Regex.Match(q.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!m.Success) return Error(400, 40000, "multipart form expected");
            var fb = new Feedback { At = DateTime.UtcNow };
            byte[] delim = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
            byte[] b = q.Body;
            int pos = IndexOf(b, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 2 <= b.Length && b[start] == '-' && b[start + 1] == '-') break;   // closing delimiter
                int next = IndexOf(b, delim, start);
                if (next < 0) break;
                int headEnd = IndexOf(b, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0 || headEnd > next) break;
                string head = Encoding.UTF8.GetString(b, start, headEnd - start);
                int cStart = headEnd + 4, cEnd = next - 2;                                        // CRLF before the delimiter
                byte[] content = b.Skip(cStart).Take(Math.Max(0, cEnd - cStart)).ToArray();
                string name = Regex.Match(head, "name=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value;
                var file = Regex.Match(head, "filename=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (name == "app") fb.App = Encoding.UTF8.GetString(content);
                else if (name == "comments") fb.Comments = Encoding.UTF8.GetString(content);
                else if (file.Success) { fb.FileName = file.Groups[1].Value; fb.Zip = content; }
                pos = next;
            }
            string entries = "";
            if (fb.Zip != null)
            {
                try
                {
                    using var zip = new ZipArchive(new MemoryStream(fb.Zip));
                    entries = string.Join(", ", zip.Entries.Select(e => e.FullName + " " + e.Length + " bytes"));
                }
                catch (InvalidDataException) { entries = "not a zip"; }
            }
            lock (Sync)
            {
                fb.Username = TokenUser(q)?.Username;
                Feedbacks.Add(fb);
            }
            Log("feedback from " + (fb.Username ?? "(not signed in)") + ": app=" + fb.App + " comments=\"" + fb.Comments + "\" "
                + (fb.FileName ?? "no file") + " " + (fb.Zip?.Length ?? 0) + " bytes [" + entries + "]");
            return Json(new JsonObject { ["app"] = fb.App, ["comments"] = fb.Comments, ["logs"] = fb.Zip?.Length ?? 0 }, "feedback stored");
        }

        static int IndexOf(byte[] hay, byte[] needle, int from)
        {
            for (int i = from; i + needle.Length <= hay.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && hay[i + j] == needle[j]) j++;
                if (j == needle.Length) return i;
            }
            return -1;
        }
    }
}
