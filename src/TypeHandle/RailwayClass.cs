/*
 * Builds request links for a direct route or a route through a transfer station, and turns the
 * server's response text into a flat list of strings. The parse methods split '|'-delimited text,
 * each in its own way, and each replaces railInfo with a new list, so RailInfo shows only the
 * result of the latest parse call. The two HTML methods instead return a string: the contents
 * between the first tbody tags with whitespace and some tags removed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace PhoneApp5.TypeHandle
{
    public class RailwayClass
    {
        /// <summary>
        /// Null until one of the four parse methods runs; each run assigns a fresh list rather than
        /// clearing the old one.
        /// </summary>
        private IList<string> railInfo;

        public Uri GetLink(string start, string end)//查余票兵可买票地址
        {
            start = start.Trim();
            end = end.Trim();
            // Station names are trimmed and URL-encoded, so spaces or reserved characters in a
            // name cannot break the query string.
            return new Uri("http://railway.example/RailwayTicket.aspx?start=" + HttpUtility.UrlEncode(start) + "&end=" + HttpUtility.UrlEncode(end));
        }

        /// <summary>
        /// Three-station variant for a route with a transfer station; the same trimming and
        /// encoding apply to every part.
        /// </summary>
        public Uri GetLink(string start, string zhong, string end)
        {
            start = start.Trim();
            zhong = zhong.Trim();
            end = end.Trim();
            return new Uri("http://railway.example/ZhongZhuanDetail.aspx?start=" + HttpUtility.UrlEncode(start) + "&zhong=" + HttpUtility.UrlEncode(zhong) + "&end=" + HttpUtility.UrlEncode(end));
        }

        public string strSelect(string str)//解析火车票信息字符串
        {
            int start = str.IndexOf("<tbody>");
            int last = str.IndexOf("</tbody>");
            string subString = "";
            // start + 7 skips the seven characters of the opening tag. Example:
            // "x<tbody>AB</tbody>" gives start 1 and last 10, so i runs 8 to 9 and yields "AB".
            for (int i = start + 7; i < last; i++)
            {
                subString += str[i];
            }
            subString = subString.Replace("\n", null);
            subString = subString.Replace("\r", null);
            subString = subString.Replace("\t", null);
            // Line-break tags become '\n' before spaces are removed; in the other order "<br />"
            // would already be "<br/>" and would not match.
            subString = subString.Replace("<br />", "\n");
            subString = subString.Replace(" ", null);
            // The fixed marker text is replaced with "remove" for whatever reads this string
            // later.
            subString = subString.Replace("查余票并买票", "remove");

            // Strips tr, img, span and a tags and the opening strong tag; other markup is left in
            // the string.
            subString = Regex.Replace(subString, @"</?tr[^>]*>", "", RegexOptions.IgnoreCase);
            subString = Regex.Replace(subString, @"<img.*?src=(['""]?)(?<url>[^'"" ]+)(?=\1)[^>]*>", "", RegexOptions.IgnoreCase);
            subString = subString.Replace("<strong>", null);
            subString = Regex.Replace(subString, @"</?span[^>]*>", "", RegexOptions.IgnoreCase);
            subString = Regex.Replace(subString, @"</?a[^>]*>", "", RegexOptions.IgnoreCase);

            return subString;
        }

        /// <summary>
        /// Same tbody cut as strSelect, but line-break tags are not converted and only tr and a
        /// tags are stripped.
        /// </summary>
        public string ZstrSelect(string str)//解析中转火车票信息字符串
        {
            int start = str.IndexOf("<tbody>");
            int last = str.IndexOf("</tbody>");
            string subString = "";
            for (int i = start + 7; i < last; i++)
            {
                subString += str[i];
            }
            subString = subString.Replace("\n", null);
            subString = subString.Replace("\r", null);
            subString = subString.Replace("\t", null);
            subString = subString.Replace(" ", null);

            subString = Regex.Replace(subString, @"</?tr[^>]*>", "", RegexOptions.IgnoreCase);
            subString = Regex.Replace(subString, @"</?a[^>]*>", "", RegexOptions.IgnoreCase);

            return subString;
        }

        /// <summary>
        /// True when the marker text appears anywhere in str.
        /// </summary>
        public bool ZhongZhuan(string str)
        {
            int i = str.IndexOf("没有可以直接到达的车次");
            bool result = false;
            if (i != -1)
                result = true;
            return result;
        }

        public bool TicketInfo(string str)//显示解析后的火车票信息
        {
            bool result = false;
            railInfo = new List<string>();
            if (str.IndexOf("@") == -1)
            {
                result = true; //若返回值为空，返回错误信息
            }
            else
            {
                string railString = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (str[i] == '|')
                    {
                        if (railString != "")
                        {
                            railInfo.Add(railString);
                            railString = "";
                        }
                        else
                        {
                            railInfo.Add("暂无信息");
                        }
                    }
                    else if (str[i] != '@')
                    {
                        railString += str[i];
                    }
                    else
                    {
                        i++;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same splitting as TicketInfo, but at each '@' two entries are appended: a label and a
        /// zDetail page link built from the entries five, four and three places back. Example: with
        /// fields f0..f4 before '@', the link uses f0, f1 and f2. At least five entries must
        /// precede the first '@'. i += 2 plus the loop step skips '@' and the next two characters.
        /// </summary>
        public bool zTicketInfo(string str)//中转显示解析后的火车票信息
        {
            bool result = false;
            railInfo = new List<string>();
            int index = str.IndexOf("@");
            if (index == -1)
            {
                result = true;
            }
            else
            {
                string railString = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (str[i] == '|')
                    {
                        if (railString != "")
                        {
                            railInfo.Add(railString);
                            railString = "";
                        }
                        else
                        {
                            railInfo.Add("暂无信息");
                        }
                    }
                    else if (str[i] != '@')
                    {
                        railString += str[i];
                    }
                    else
                    {
                        int count = railInfo.Count;
                        railInfo.Add("查看详细");
                        railInfo.Add("zDetail.xaml?start=" + railInfo[count - 5] + "&zhong=" + railInfo[count - 4] + "&end=" + railInfo[count - 3]);

                        i += 2;
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Text before the first '!'. Empty when there is no '!' or it is the first character.
        /// Example: "A|B|!C|" gives "A|B|".
        /// </summary>
        public string StartToZhong(string str)
        {
            int index = str.IndexOf("!");
            string result = "";
            if (index > 0)
            {
                result = str.Substring(0, index);
            }
            return result;
        }

        /// <summary>
        /// Removes all spaces, then each '|' closes a field, so empty fields are kept as "".
        /// Example: "K1|x||" gives "K1", "x", "". Text after the last '|' is dropped, and an empty
        /// string gives an empty list.
        /// </summary>
        public void ZhongZhuanDetailBind(string str)//解析中转火车票详情的字符串
        {
            string subString = "";
            str = str.Replace(" ", null);
            railInfo = new List<string>();
            while (str != "")
            {
                if (str[0] == '|')
                {
                    railInfo.Add(subString);
                    str = str.Remove(0, 1);
                    subString = "";
                }
                else
                {
                    subString += str[0];
                    str = str.Remove(0, 1);
                }
            }
        }

        public void CheCiDetail(string str)//解析车次详情的火车票信息
        {
            // These replacements act on every matching lowercase letter anywhere in the text, not
            // only on the code letters.
            str = str.Replace("s", "始发");
            str = str.Replace("z", "终点");
            str = str.Replace("h", "小时");
            str = str.Replace("m", "分");
            str = str.Replace("g", "公里");
            // Each '@' turns into a word followed by '|', so it becomes a field of its own in the
            // split below.
            str = str.Replace("@", "无|");
            string subString = "";
            railInfo = new List<string>();

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '|')
                {
                    railInfo.Add(subString);
                    subString = "";
                }
                else
                {
                    subString += str[i];
                }
            }
        }

        /// <summary>
        /// Returns the live list from the latest parse, not a copy.
        /// </summary>
        public IList<string> RailInfo
        {
            get { return this.railInfo; }
        }
    }
}
