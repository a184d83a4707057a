/*
 * Drives the whole app through a Phone host, as a user would, and checks the console text it
 * prints for each input. ServiceFixture is shared by every test in the class through
 * IClassFixture. It starts the railway service once, on a loopback port, and puts that address in
 * the http_proxy environment variable. xUnit builds a new PhoneTests instance for each test, so
 * each test gets a fresh Phone. It feeds that Phone commands such as tap, type, press, leave and
 * back, which name controls by the bracketed numbers the screen prints.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using PhoneHost;
using RailwayService;
using Xunit;

namespace PhoneApp5.Tests
{
    // The railway services stand-in on a loopback port, the app's proxy pointed at it.
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, so runs don't clash. The real address is only
        /// known once the server has started, which is why the proxy is read from Urls after
        /// StartAsync rather than here.
        /// </summary>
        private readonly WebApplication service = RailwayServer.Create(new[] { "--urls", "http://127.0.0.1:0" });

        public ServiceFixture()
        {
            service.StartAsync().GetAwaiter().GetResult();
            // Only one URL was passed in, so First is the bound address, with its actual port.
            Environment.SetEnvironmentVariable("http_proxy", service.Urls.First());
        }

        public void Dispose()
        {
            service.StopAsync().GetAwaiter().GetResult();
        }
    }

    // The jobs, through the phone as a user drives it.
    public class PhoneTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// A field initialiser, so each test's new instance starts from an unstarted Phone with no
        /// pages in its history.
        /// </summary>
        private readonly Phone phone = new Phone();

        // What the phone prints for one input; null starts the app.
        private string Do(string command)
        {
            // Console.Out is replaced by a fresh writer on every call, so the returned text holds
            // only what this one command printed, not the output of earlier steps.
            var screen = new StringWriter();
            Console.SetOut(screen);
            if (command == null)
                phone.Start();
            else
                phone.Do(command);
            return screen.ToString();
        }

        /// <summary>
        /// Starts the app, taps [1] on the home page to open the search page, and fills boxes [1]
        /// and [2]. It then taps [3], the submit button, as numbered on the search screen checked
        /// below. Only the output of that last tap is returned.
        /// </summary>
        private string Search(string start, string end)
        {
            Do(null);
            Do("tap 1");
            Do("type 1 " + start);
            Do("type 2 " + end);
            return Do("tap 3");
        }

        private static int Count(string screen, string text)
        {
            return screen.Split(text).Length - 1;
        }

        [Fact]
        public void StartOpensTheHomePageInTheRootFrame()
        {
            string screen = Do(null);
            Assert.IsType<MainPage>(phone.App.RootFrame.Content);
            Assert.Same(phone.App.RootFrame, phone.App.RootVisual);
            Assert.Equal("== /MainPage.xaml\n[1] picture RailwayTicket: /PhoneApp5;component/Image/RailwayTicket1.jpg\n", screen);
        }

        [Fact]
        public void HomePictureOpensTheSearchOnlyWhenReleasedOnIt()
        {
            Do(null);
            // Pressing swaps in the pressed picture without navigating. Leaving restores the first
            // picture and stays on the home page. Only a tap, which is a release on the picture,
            // opens the search page.
            Assert.Contains("picture RailwayTicket: /PhoneApp5;component/Image/RailwayTicket.jpg", Do("press 1"));
            Assert.Equal("== /MainPage.xaml\n[1] picture RailwayTicket: /PhoneApp5;component/Image/RailwayTicket1.jpg\n", Do("leave 1"));
            Assert.Equal("== /RailwayTicket.xaml\n[1] box startPoint:  | [2] box endPoint:  | [3] button submit: 查询\n", Do("tap 1"));
        }

        [Fact]
        public void BackShowsThePageBeforeAndClosesTheAppOnTheHomePage()
        {
            Do(null);
            Do("tap 1");
            Assert.StartsWith("== /MainPage.xaml\n", Do("back"));
            Assert.False(phone.Closed);
            Do("back");
            Assert.True(phone.Closed);
        }

        [Fact]
        public void DirectSearchListsEachTrainWithItsLinkTimesStationsAndFares()
        {
            // The stations carry leading and trailing spaces, yet the listed trains show them
            // bare, so the input must be trimmed before the query. Link numbers start at [4]
            // because [1] to [3] are the form controls.
            string screen = Search(" 北京", "上海 ");
            Assert.Contains("车次/车型 | 始/发 | 发/到 | 参考票价\n"
                + "[4] link T1 / 空调特快 -> /NumDetail.xaml?Num=T1 | 08:00 / 19:30 | 北京 / 上海 | 硬座:87.8元 / 硬卧:160.9元 / 软卧:248.7元\n"
                + "[5] link K51 / 空调快速 -> /NumDetail.xaml?Num=K51 | 21:00 / 12:40 | 北京 / 上海 | 硬座:87.8元 / 硬卧:160.9元 / 软卧:248.7元\n", screen);
        }

        [Fact]
        public void BlankStationIsRefusedWithoutARequest()
        {
            // A station made only of spaces counts as empty. The missing 正在查询 progress text is how
            // the test sees that no query was started.
            string screen = Search("北京", " ");
            Assert.StartsWith("MessageBox: 错误提示： 出发站点和到达站点不能为空,请重新填写！\n", screen);
            Assert.DoesNotContain("正在查询", screen);
        }

        [Fact]
        public void TransferSearchWarnsThenListsTheRoutes()
        {
            string screen = Search("天津", "南京");
            Assert.Contains("MessageBox: 温馨提示： 您的旅途线路的列车可能需要中转,点击按钮[确定]显示可以的中转方案\n", screen);
            Assert.Contains("方案 | 总里程 | 总用时 | \t详细时刻\n"
                + "天津 / 济南 / 南京 | 1016公里 | 9小时2分 | [4] link 查看详细 -> /zDetail.xaml?start=天津&zhong=济南&end=南京\n"
                + "天津 / 徐州 / 南京 | 1023公里 | 7小时15分 | [5] link 查看详细 -> /zDetail.xaml?start=天津&zhong=徐州&end=南京\n", screen);
        }

        [Fact]
        public void SearchWithNoTrainSaysSo()
        {
            Assert.Contains("抱歉,没有查询到 上海 至 北京 之间的列车", Search("上海", "北京"));
        }

        [Fact]
        public void UnreachableServiceShowsTheError()
        {
            // Opening and stopping a listener yields a loopback port that is very likely closed,
            // so a request through a proxy there fails to connect.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            // The default proxy is process-wide. The finally block puts the old one back, so later
            // tests still reach the fixture's service.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            try
            {
                Assert.Contains("MessageBox: 此操作出现错误！", Search("北京", "上海"));
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void TransferDetailShowsBothLegsOnceAfterAReturn()
        {
            Search("天津", "南京");
            string expected = "== /zDetail.xaml?start=天津&zhong=济南&end=南京\n"
                + "天津 到 济南 如下:\n[1] link T1 -> /NumDetail.xaml?Num=T1 | 空调特快 | 08:40 / 11:10 | 2小时30分 | 360公里\n"
                + "济南 到 南京 如下:\n[2] link K51 -> /NumDetail.xaml?Num=K51 | 空调快速 | 02:38 / 09:10 | 6小时32分 | 656公里\n";
            // Opening train [1] from the detail page and coming back must redraw the same text.
            // Each leg appears exactly once, rather than being added a second time on return.
            Assert.Equal(expected, Do("tap 4"));
            Assert.StartsWith("== /NumDetail.xaml?Num=T1\n", Do("tap 1"));
            Assert.Equal(expected, Do("back"));
        }

        [Fact]
        public void TransferDetailWithNoTrainOnTheFirstLegKeepsTheAppOpen()
        {
            Search("天津", "南京");
            // Navigates straight to a route whose first leg has no train. One back still lands on
            // the search page, which shows the app did not close or lose its history.
            phone.App.RootFrame.Navigate(new Uri("/zDetail.xaml?start=上海&zhong=北京&end=济南", UriKind.Relative));
            Assert.StartsWith("== /RailwayTicket.xaml\n", Do("back"));
        }

        [Fact]
        public void TrainDetailListsItsStopsWithTheCodesExpanded()
        {
            Search("北京", "上海");
            string screen = Do("tap 5");
            Assert.Equal("== /NumDetail.xaml?Num=K51\nK51 详细信息\n车次 | 名称 | 到站 | 开车 | 耗时 | 路程\n"
                + "K51 | 北京 | 始发 | 21:00 | 0分 | 0公里\n"
                + "K51 | 济南 | 02:30 | 02:38 | 5小时30分 | 497公里\n"
                + "K51 | 蚌埠 | 无 | 06:10 | 9小时10分 | 无\n"
                + "K51 | 南京 | 09:10 | 09:20 | 12小时10分 | 1153公里\n"
                + "K51 | 上海 | 12:40 | 终点 | 15小时40分 | 1463公里\n", screen);
            Assert.StartsWith("== /RailwayTicket.xaml\n", Do("back"));
        }
    }
}
