/*
 * Checks RailwayClass's parsers on sample replies in the services' text and HTML formats, without
 * any network. Each parser call leaves its fields, in order, in the RailInfo list, which the test
 * then reads. The booleans shown are false when a reply lists trains or routes. They are true for
 * the empty and "!" replies.
 */
using System.Linq;
using PhoneApp5.TypeHandle;
using Xunit;

namespace PhoneApp5.Tests
{
    // RailwayClass's parsers, on replies in the services' formats.
    public class RailwayClassTests
    {
        private readonly RailwayClass railway = new RailwayClass();

        [Fact]
        public void TicketInfoSplitsTrainsAndMarksEmptyFields()
        {
            // Fields are split on "|" and each train ends with "@". The empty departure field
            // becomes 暂无信息, and the line breaks inside a field are kept, giving five fields per
            // train.
            Assert.False(railway.TicketInfo("T1\n空调特快|北京\n上海||19:30|硬座:87.8元|@\nK51\n空调快速|北京\n上海|21:00|12:40|硬座:87.8元|@\n"));
            Assert.Equal(new[] { "T1\n空调特快", "北京\n上海", "暂无信息", "19:30", "硬座:87.8元", "K51\n空调快速", "北京\n上海", "21:00", "12:40", "硬座:87.8元" }, railway.RailInfo);

            Assert.True(railway.TicketInfo(""));
            Assert.Empty(railway.RailInfo);
        }

        [Fact]
        public void ZTicketInfoAddsTheDetailLinkFromTheRouteStations()
        {
            // Each route gives its six fields, plus the 查看详细 label and a link built from its
            // start, transfer and end stations. That makes 8 items per route, so two routes give
            // 16, and item 15 is the second route's link.
            Assert.False(railway.zTicketInfo("1|天津|济南|南京|1016公里|9小时2分|@\r\n2|天津|徐州|南京|1023公里|7小时15分|@\r\n"));
            Assert.Equal(16, railway.RailInfo.Count);
            Assert.Equal(new[] { "1", "天津", "济南", "南京", "1016公里", "9小时2分", "查看详细", "zDetail.xaml?start=天津&zhong=济南&end=南京", "2" },
                railway.RailInfo.Take(9));
            Assert.Equal("zDetail.xaml?start=天津&zhong=徐州&end=南京", railway.RailInfo[15]);

            Assert.True(railway.zTicketInfo("!"));
        }

        [Fact]
        public void TransferDetailSplitsTheLegsAtTheFirstMark()
        {
            // The first leg is the text before the first "!". It is empty both when the reply
            // starts with "!" and when there is no "!" at all.
            Assert.Equal("T1|空调特快|", railway.StartToZhong("T1|空调特快|!K51|"));
            Assert.Equal("", railway.StartToZhong("!K51|"));
            Assert.Equal("", railway.StartToZhong("T1|"));

            // Spaces inside a field are removed ("空调 快速" becomes "空调快速"), and the trailing "cut"
            // piece is not kept, leaving three items.
            railway.ZhongZhuanDetailBind("K51|空调 快速|02:38|cut");
            Assert.Equal(new[] { "K51", "空调快速", "02:38" }, railway.RailInfo);
        }

        [Fact]
        public void CheCiDetailExpandsTheShortCodesAndMissingValues()
        {
            // s becomes 始发 and z becomes 终点. h, m and g become 小时, 分 and 公里. A value lost after an
            // "@" marker shows as 无, as in the 蚌埠 row, whose arrival and distance are both 无.
            railway.CheCiDetail("K51|北京|s|21:00|0m|0g|K51|蚌埠|@06:10|9h10m|@K51|上海|12:40|z|15h40m|1463g|");
            Assert.Equal(new[] { "K51", "北京", "始发", "21:00", "0分", "0公里", "K51", "蚌埠", "无", "06:10", "9小时10分", "无", "K51", "上海", "12:40", "终点", "15小时40分", "1463公里" },
                railway.RailInfo);
        }

        [Fact]
        public void GetLinkTrimsAndEncodesTheStations()
        {
            // Stations are trimmed, including the trailing newline, then percent-encoded as UTF-8,
            // with an inner space becoming "+".
            Assert.Equal("http://railway.example/RailwayTicket.aspx?start=%E5%8C%97%E4%BA%AC&end=a+b", railway.GetLink(" 北京 ", "a b\n").AbsoluteUri);
            Assert.Equal("http://railway.example/ZhongZhuanDetail.aspx?start=%E5%A4%A9%E6%B4%A5&zhong=%E6%B5%8E%E5%8D%97&end=%E5%8D%97%E4%BA%AC",
                railway.GetLink("天津 ", " 济南", "南京").AbsoluteUri);
        }

        [Fact]
        public void TicketTablesTurnToText()
        {
            string html = "<table><tbody>\n<tr>\t<td><span>T1</span><br /><strong>空调 特快</td><td><img src='a.png'/><a href='buy'>查余票并买票</a></td></tr>\r\n</tbody></table>";
            // strSelect keeps only the td cells, drops the inline tags, joins the lines of a cell
            // with "\n", and turns the cell holding the 查余票并买票 link into "remove". ZstrSelect
            // instead removes every whitespace character, even inside tags, and strips only the
            // anchor tags.
            Assert.Equal("<td>T1\n空调特快</td><td>remove</td>", railway.strSelect(html));
            Assert.Equal("<td><span>T1</span><br/><strong>空调特快</td><td><imgsrc='a.png'/>查余票并买票</td>", railway.ZstrSelect(html));

            Assert.True(railway.ZhongZhuan("<p>没有可以直接到达的车次</p>"));
            Assert.False(railway.ZhongZhuan("<p>T1</p>"));
        }
    }
}
